namespace PrintScanHub
{
    /// <summary>
    /// Log lines of the cloud access: sign-in, services, browse, upload and download.
    /// </summary>
    public static partial class LogMessage
    {
        #region Sign-in
        /// <summary>
        /// Placeholders are filled by index. A call needs as many values as the highest placeholder
        /// plus one, or string.Format throws FormatException.
        /// </summary>
        public const string RESULT_CHECK_PROXY_LEIA = "Proxy check for the cloud: {0}";
        /// <summary>
        /// Status comes first, then the last connection.
        /// </summary>
        public const string START_LOGIN = "Sign-in start: status {0}, last connected {1}.";
        public const string ACCESS_LEIA = "Sign-in with the kept token: {0}";
        public const string RE_ACCESS_LEIA = "Sign-in after the sign-in window: {0}";
        public const string GET_ACCESS_TOKEN = "Sign-in window closed without a token: {0}";
        /// <summary>
        /// Takes the success flag first, then the code.
        /// </summary>
        public const string OPEN_CLOUD = "Sign-in end: success {0}, code {1}.";
        public const string GET_USERID = "User name read: {0}, {1}";
        public const string SET_USERID = "User data not read; the account is shown as signing in.";
        public const string CLOUD_IS_NETWORK_AVAILABLE = "Network available: {0}";
        #endregion

        #region Cloud calls
        public const string CLOUD_CONNECT_TO_SERVICE = "Service {0} answered {1}.";
        public const string CLOUD_GET_DOCUMENTS_RESULT = "Service {0}, container {1}: {2}";
        /// <summary>
        /// Takes four values, in the order service, container, key, result.
        /// </summary>
        public const string CLOUD_SEARCH_DOCUMENTS_RESULT = "Search in service {0}, container {1}, key {2}: {3}";
        public const string CLOUD_CANCEL_DISPLAY_MESSAGE = "No message shown for {0}.";
        public const string CALL_DOWNLOAD_FILE = "Download, type {0}.";
        #endregion
    }
}
