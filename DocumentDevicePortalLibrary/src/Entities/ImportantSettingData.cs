using System.Collections.Generic;
using DocumentDevicePortalLibrary.Model.ImportantNotice;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The stored notices of one product code.
    /// </summary>
    public class ImportantSettingData
    {
        public string ProductionCode { get; set; }

        public List<ImportantNoticeInfo> NoticeInfo { get; set; } = new List<ImportantNoticeInfo>();
    }
}
