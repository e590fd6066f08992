namespace DocumentDevicePortalLibrary.Common
{
    /// <summary>
    /// The scanner chosen for one physical device.
    /// </summary>
    public class ScanIconSettingData
    {
        public string PhysicalDevice { get; set; }

        public string ScanDeviceId { get; set; }
    }
}
