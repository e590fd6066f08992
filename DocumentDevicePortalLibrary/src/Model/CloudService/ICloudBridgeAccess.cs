namespace DocumentDevicePortalLibrary.Model.CloudService
{
    using DocumentDevicePortalLibrary.Entities;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Contract for cloud document storage access; every network call takes a
    /// CancellationTokenSource so a caller can abandon a pending server reply.
    /// </summary>
    public interface ICloudBridgeAccess
    {
        /// <summary>
        /// Check to see if you have a token.
        /// </summary>
        /// <returns>If you login has token = true<br/> not login or exprired token = false</returns>
        bool HasToken();

        /// <summary>
        /// Save login information to use at the end of client.
        /// </summary>
        void SaveLoginStatus();

        /// <summary>
        /// Delete information you have saved tokens
        /// </summary>
        void Clear();

        /// <summary>
        /// Set token information
        /// </summary>
        /// <param name="cti">Cloudservice self-authenticating information</param>
        void SetTokenInfo(CloudTokenInfo cti);

        /// <summary>
        /// Get token information
        /// </summary>
        /// <returns>Cloudservice self-authenticating information</returns>
        CloudTokenInfo GetTokenInfo();

        /// <summary>
        /// Set connect proxy when app is running in virtual machine
        /// </summary>
        /// <param name="proxyUser">Proxy's username</param>
        /// <param name="proxyPass">Proxy's password</param>
        void SetProxyInfo(string proxyUser, string proxyPass);

        /// <summary>
        /// Get Cloud service have list of apps available for Cloudbridge
        /// </summary>
        /// <param name="tokenSource">Token to cancel while waiting result from server</param>
        /// <returns>List of apps available on Cloudbridge and CloudServer infomation</returns>
        Task<CloudResult<ListService>> GetServicesAsync(CancellationTokenSource tokenSource);
        /// <summary>
        /// Starts a login against the given url; the result carries no payload, so callers check
        /// the CloudResult status rather than a value.
        /// </summary>
        Task<CloudResult<object>> LoginAsync(string url, CancellationTokenSource tokenSource);

        /// <summary>
        /// Get user name when login CloudService success
        /// </summary>
        /// <param name="tokenSource">Token to cancel while waiting result from server</param>
        /// <returns>User infomation include User name</returns>
        Task<CloudResult<UserInfo>> GetDislayUserName(CancellationTokenSource tokenSource);

        /// <summary>
        /// Get the list of containers inside a container of a cloud service.
        /// </summary>
        /// <param name="serviceID"> Service ID</param>
        /// <param name="containerID"> Container ID</param>
        /// <param name="tokenSource">Token to cancel while waiting result from server</param>
        /// <returns>A list of containers if successful , error if failed.</returns>
        Task<CloudResult<ListContainer>> GetContainers(string serviceID, string containerID, CancellationTokenSource tokenSource);
        /// <summary>
        /// Lists documents inside one container of one service; serviceID and containerID identify
        /// the location as in GetContainers.
        /// </summary>
        Task<CloudResult<ListDocumentResult>> GetDocuments(string serviceID, string containerID, CancellationTokenSource tokenSource);
        /// <summary>
        /// Searches by key within a container of a service and returns matches as a SearchResult.
        /// </summary>
        Task<CloudResult<SearchResult>> SearchDocuments(string serviceID, string containerID,
                                      string key, CancellationTokenSource tokenSource);
        /// <summary>
        /// Uploads a local file under imageName with extra form fields in postData; the returned
        /// Task carries no result, so failures surface only through the task itself.
        /// </summary>
        Task UploadImage(string serviceId, string containerID, Dictionary<string, string> postData,
                      string imageName, string filePath, string subject, CancellationTokenSource tokenSource);

        /// <summary>
        /// Saves a document to fileName under path and reports the outcome as a
        /// DownloadDocumentError instead of throwing.
        /// </summary>
        Task<DownloadDocumentError> DownloadDocumentAsync(string serviceID, string documentID, string fileName, string path,
                            CancellationTokenSource tokenSource);
    } // end interface
}
