namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// Result of a document download: 0 for success, otherwise an error code and the server's text.
    /// </summary>
    public class DownloadDocumentError
    {
        public int ErrorCode { get; set; }

        public string ErrorContent { get; set; }
    }
}
