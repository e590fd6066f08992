namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The stored identification of one logical device.
    /// </summary>
    public class IdentificationSettingData
    {
        public string LogicalDeviceName { get; set; }

        public string LogicalDeviceCategory { get; set; }

        public string ProductCode { get; set; }

        public string SerialNumber { get; set; }

        public string FirmwareVersion { get; set; }

        /// <summary>
        /// An empty object for filling property by property.
        /// </summary>
        public IdentificationSettingData()
        {
        }

        /// <summary>
        /// Arguments are stored as given. Unlike IdentificationInfo, nulls stay null.
        /// </summary>
        public IdentificationSettingData(string logicalDeviceName, string logicalDeviceCategory, string productCode, string serialNumber, string firmwareVersion)
        {
            this.LogicalDeviceName = logicalDeviceName;
            this.LogicalDeviceCategory = logicalDeviceCategory;
            this.ProductCode = productCode;
            this.SerialNumber = serialNumber;
            this.FirmwareVersion = firmwareVersion;
        }
    }
}
