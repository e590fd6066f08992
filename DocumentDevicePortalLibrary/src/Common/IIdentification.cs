/*
 * Declares a store of IdentificationSettingData keyed by logical name and device category, with
 * list and lookup reads, a default setter and a save that reports success.
 */
using DocumentDevicePortalLibrary.Entities;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Common
{
    public interface IIdentification
    {
        bool SaveIdentificationData();

        List<IdentificationSettingData> GettIdentificationData();

        IdentificationSettingData GetIdentificationById(string logicalName, string deviceCategory);

        void SetDefaultIdentificationData(string logicalName, string deviceCategory, IdentificationInfo identification);
    }
}
