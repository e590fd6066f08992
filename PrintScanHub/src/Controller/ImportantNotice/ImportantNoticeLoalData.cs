using System;
using System.Collections.Generic;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.ImportantNotice;

namespace PrintScanHub.Controller.ImportantNotice
{
    /// <summary>
    /// Keeps the important notices per product code in user settings (ImportantNoticeSettings).
    /// The list is static: PortableSettingsProviderEx fills it when the settings are read and
    /// writes it when they are saved.
    /// </summary>
    public class ImportantNoticeLoalData : IImportantNoticeLoalData
    {
        public static List<ImportantSettingData> m_ListImportantNoticeData = new List<ImportantSettingData>();

        #region Method
        /// <summary>
        /// Saves the user settings, and with them the list. Any failure is logged and returns
        /// false.
        /// </summary>
        public bool Save()
        {
            try
            {
                Properties.Settings.Default.Save();
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes every stored notice and saves.
        /// </summary>
        public void Delete()
        {
            m_ListImportantNoticeData.Clear();
            Save();
        }

        /// <summary>
        /// Returns the live list.
        /// </summary>
        public List<ImportantSettingData> GetImportantNoticeData()
        {
            return m_ListImportantNoticeData;
        }

        /// <summary>
        /// The entry of the product code, or null.
        /// </summary>
        public ImportantSettingData GetByProductCode(string pCode)
        {
            return m_ListImportantNoticeData.Find(x => x.ProductionCode == pCode);
        }

        /// <summary>
        /// Sets the notices of one product code, adding its entry if needed. Nothing is saved
        /// until Save is called.
        /// </summary>
        public void SetImportantNotice(string pCode, List<ImportantNoticeInfo> NoticeInfo)
        {
            ImportantSettingData entity = GetByProductCode(pCode);
            if (null == entity)
            {
                entity = new ImportantSettingData() { ProductionCode = pCode };
                m_ListImportantNoticeData.Add(entity);
            }
            entity.NoticeInfo = NoticeInfo;
        }

        /// <summary>
        /// Replaces the whole list with the notices of the dictionary. Nothing is saved until
        /// Save is called.
        /// </summary>
        public void SetNoticeDictionary(Dictionary<string, List<ImportantNoticeInfo>> NoticeDictionary)
        {
            m_ListImportantNoticeData.Clear();
            foreach (KeyValuePair<string, List<ImportantNoticeInfo>> pair in NoticeDictionary)
            {
                SetImportantNotice(pair.Key, pair.Value);
            }
        }
        #endregion Method
    }
}
