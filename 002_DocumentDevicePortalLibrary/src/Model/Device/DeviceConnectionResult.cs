namespace DocumentDevicePortalLibrary.Model.Device
{
    public enum DEVICECONNECTIONRESULT
    {
        /// <summary>
        /// Numbers are fixed explicitly, so stored or exchanged values keep their meaning.
        /// </summary>
        OK = 0,
        NOSUPPORT = 1,
        FAIL = 2
    }
}
