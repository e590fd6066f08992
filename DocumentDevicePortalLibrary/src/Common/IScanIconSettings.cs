/*
 * Declares a store of ScanIconSettingData keyed by physical device ID, with list and lookup reads,
 * a default setter and a save reporting success.
 */
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Common
{
    public interface IScanIconSettings
    {
        List<ScanIconSettingData> GetListScanIconData();

        ScanIconSettingData GetScanIconByPhysicalDeviceID(string physicalDeviceID);

        void SetDefaultScanIconData(string physicalDeviceID, string deviceId);

        bool SaveScanIconData();
        
    }
}
