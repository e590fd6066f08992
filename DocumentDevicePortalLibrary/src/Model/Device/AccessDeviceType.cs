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
        Unknown = 0,

        // Names the application uses: NbDevice and OBDevice are the native numbers 1 and 2.
        NbDevice = CYDANIX,
        cydanix = CYDANIX,
        MIB = CYDANIX,
        NetworkDevice = CYDANIX,
        OBDevice = FX,
        NetworkDeviceIpv4 = FX,
        NONE = Unknown,
        USB = 3,
        SQ02 = 4
    }
}
