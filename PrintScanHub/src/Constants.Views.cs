namespace PrintScanHub
{
    /// <summary>
    /// Values of the views.
    /// </summary>
    public static partial class Constants
    {
        #region Device web page

        /// <summary>
        /// Schemes put before the device's address to open its web page (Settings
        /// DeviceConnectionMethod "1" chooses HTTPS).
        /// </summary>
        public const string HTTP = "http://";
        public const string HTTPS = "https://";

        #endregion
    }
}
