namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// DeviceType of the device define the device definedly.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Explicit numbers keep stored values stable; None is last at 11, not zero, so a default
        /// value is NPDL.
        /// </summary>
        NPDL = 0,
        ARTEX = 1,
        PCL = 2,
        PS = 3,
        HB = 4,
        V4 = 5,
        Scan = 6,
        WSDScan = 7,
        FAX = 8,
        ARTEXFAX = 9,
        MMD2 = 10,
        None=11,

        // Names the application uses; a name meaning an existing type has its value.
        PCL6 = PCL,
        PostScript = PS,
        Scanner = Scan,
        MFP_SCAN = Scan,
        WSDScanner = WSDScan,
        Fax = FAX,
        MultiModel = MMD2,
        NONE = None,
        WS = 12,
        PC_FAX = 13,
        PRINT = 14,
        FaxTransmission = 15,
        Application = 16
    }
}
