using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrintScanHub.Common
{
    /// <summary>
    /// The scanner chosen for each physical device. The list is the one that
    /// PortableSettingsProviderEx reads from and writes to the DefaultScanIcon setting.
    /// </summary>
    public class ScanIconSettingUtils : IScanIconSettings
    {
        public List<ScanIconSettingData> GetListScanIconData()
        {
            return Utilities.m_ProviderListScanIconSettingData;
        }

        public ScanIconSettingData GetScanIconByPhysicalDeviceID(string physicalDeviceID)
        {
            return Utilities.m_ProviderListScanIconSettingData.FirstOrDefault(x => x.PhysicalDevice == physicalDeviceID);
        }

        /// <summary>
        /// Changes the device's entry, or adds one; SaveScanIconData writes it to user.config.
        /// </summary>
        public void SetDefaultScanIconData(string physicalDeviceID, string deviceId)
        {
            ScanIconSettingData scanIcon = GetScanIconByPhysicalDeviceID(physicalDeviceID);
            if (scanIcon == null)
            {
                scanIcon = new ScanIconSettingData() { PhysicalDevice = physicalDeviceID };
                Utilities.m_ProviderListScanIconSettingData.Add(scanIcon);
            }
            scanIcon.ScanDeviceId = deviceId;
        }

        public bool SaveScanIconData()
        {
            try
            {
                Settings.Default.Save();
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }
    }
}
