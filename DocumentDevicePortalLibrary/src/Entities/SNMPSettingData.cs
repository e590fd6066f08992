namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The stored SNMP community of one logical device.
    /// </summary>
    public class SNMPSettingData
    {
        public string LogicalDeviceName { get; set; }

        public string LogicalDeviceCategory { get; set; }

        public string CommunityName { get; set; }

        public bool IsNeedCommunity { get; set; }

        /// <summary>
        /// Leaves all strings null and IsNeedCommunity false.
        /// </summary>
        public SNMPSettingData()
        {
        }

        public SNMPSettingData(string logicalDeviceName, string logicalDeviceCategory, string communityName, bool isNeedCommunity)
        {
            // Values are stored as given; none are checked.
            this.LogicalDeviceName = logicalDeviceName;
            this.LogicalDeviceCategory = logicalDeviceCategory;
            this.CommunityName = communityName;
            this.IsNeedCommunity = isNeedCommunity;
        }
    }
}
