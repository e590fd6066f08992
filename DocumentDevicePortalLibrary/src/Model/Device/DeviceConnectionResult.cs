namespace DocumentDevicePortalLibrary.Model.Device
{
    public enum DEVICECONNECTIONRESULT
    {
        /// <summary>
        /// Numbers are fixed explicitly, so stored or exchanged values keep their meaning.
        /// </summary>
        OK = 0,
        NOSUPPORT = 1,
        FAIL = 2,

        // Names the application uses: every success is OK and every error is FAIL.
        Success = OK,
        SUCCESSFUL = OK,
        Argument_Null = FAIL,
        Error_MIB = FAIL,
        Errors = FAIL,
        NOK_CONNECTION = FAIL,
        ERROR_INVALID_IDENTIFICATIONINFORMATION = FAIL
    }
}
