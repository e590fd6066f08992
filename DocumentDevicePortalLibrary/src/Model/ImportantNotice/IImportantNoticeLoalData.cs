namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    using System.Collections.Generic;
    using DocumentDevicePortalLibrary.Entities;
    /// <summary>
    /// Local store of important notice data keyed by product code; Save reports success as a bool,
    /// while Delete reports nothing.
    /// </summary>
    public interface IImportantNoticeLoalData
    {
        /// <summary>
        /// save file
        /// </summary>
        bool Save();

        /// <summary>
        /// remove file
        /// </summary>
        void Delete();

        /// <summary>
        /// get Important Notice Data
        /// </summary>
        /// <returns>List of important setting data</returns>
        List<ImportantSettingData> GetImportantNoticeData();

        /// <summary>
        /// get by productcode
        /// </summary>
        /// <param name="pCode">ProductCode</param>
        /// <returns>Important setting data of the product</returns>
        ImportantSettingData GetByProductCode(string pCode);

        /// <summary>
        /// set List<ImportantNoticeInfo> by productcode
        /// </summary>
        /// <param name="pCode">ProductCode</param>
        /// <param name="NoticeInfo">List<ImportantNoticeInfo></param>
        void SetImportantNotice(string pCode, List<ImportantNoticeInfo> NoticeInfo);

        /// <summary>
        /// set Dictionary<string, List<ImportantNoticeInfo>>
        /// </summary>
        /// <param name="NoticeDictionary">Dictionary<string, List<ImportantNoticeInfo>></param>
        void SetNoticeDictionary(Dictionary<string, List<ImportantNoticeInfo>> NoticeDictionary);
    }
}
