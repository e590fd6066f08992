namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Fetches important notices from a server; UpdateInfoProvider sets server address, keys,
    /// service, version, region and language before Get is called.
    /// </summary>
    public interface IImportantNoticeProvider
    {
        /// <summary>
        /// update info provider
        /// </summary>
        void UpdateInfoProvider(string ServerURL,string xApiKey, string xFxClientKey, string ServiceID, 
                                string Version, string Region, string Language);

        /// <summary>
        /// Get List<ImportantNoticeInfo> for each ProductCode into NoticeDictionary
        /// </summary>
        /// <param name="ProductionCodeList">ProductCode list</param>
        /// <param name="NoticeDictionary">Dictionary of List<ImportantNoticeInfo> by ProductCode</param>
        /// <param name="CancellationToken">CancellationToken</param>
        bool Get(List<string> ProductionCodeList, Dictionary<string, List<ImportantNoticeInfo>> NoticeDictionary, 
        CancellationToken CancellationToken);
    }
}
