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
        None=11
    }
}
