namespace PrintScanHub
{
    /// <summary>
    /// Log lines of the views: the home page's actions, the management page and its tools.
    /// </summary>
    public static partial class LogMessage
    {
        #region Action

        /// <summary>
        /// Fixed texts like this one are logged as they are, with no values.
        /// </summary>
        public const string SCAN_BUTTON_CLICK = "Click button Scan";
        public const string START_CHECK_REMOVE_DRIVER = "Check whether the driver was removed: start";
        /// <summary>
        /// Takes one value, the result of the check.
        /// </summary>
        public const string END_CHECK_REMOVE_DRIVER = "Check whether the driver was removed: end ({0})";
        public const string ACTION_CHECK_REOPEN_SCAN = "Unfinished scan found: {0}";
        public const string CLICK_BUTTON_MANAGEMENT = "Click button Management";
        public const string ENABLE_MAIN = "Enable the main window";

        #endregion

        #region Device list and management

        public const string CLICK_BUTTON_REFRESH = "Click button Refresh (update the device information)";

        #endregion

        #region Tool

        /// <summary>
        /// Has no placeholder; InitializeTool_2 is the one that takes the port type.
        /// </summary>
        public const string InitializeTool = "Tool: no device is selected.";
        public const string InitializeTool_2 = "Tool: port type {0}";
        public const string btn_SettingDeviceStatus_Click = "Tool: open the device status window.";
        public const string btn_SettingDeviceStatus_Click_1 = "Tool: port {0}";
        /// <summary>
        /// Takes the page address as its single value.
        /// </summary>
        public const string btn_SettingDeviceStatus_Click_2 = "Tool: open the device web page {0}";

        #endregion
    }
}
