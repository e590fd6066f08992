namespace DocumentDevicePortalLibrary.Model.Device
{
    public enum AccessDeviceType
    {
        /// <summary>
        /// Explicit numbers: Unknown is zero, so an unset field defaults to Unknown; FX follows as
        /// 2.
        /// </summary>
        CYDANIX = 1,
        FX,
        Unknown = 0
    }
}
