namespace PrintScanHub
{
    /// <summary>
    /// Log lines of the scan area.
    /// </summary>
    public static partial class LogMessage
    {
        #region Scanner

        /// <summary>
        /// A fixed text. The line that carries the count is WIA_GET_NUM_DEVICE_COUNT below.
        /// </summary>
        public const string RESULT_WIA_GET_NUM_DEVICE = "WiaGetNumDevices found no scanner.";
        public const string WIA_GET_NUM_DEVICE_COUNT = "WiaGetNumDevices: {0} scanner(s).";
        public const string RESULT_WIA_ENUMERATE_DEVICE = "EnumerateDevices returned no record.";
        public const string GetScannerProperties = "Scanner record: {0}";
        public const string LOG_DEVICEID_INFO = "Reading the settings of scanner {0}.";
        public const string DEVICEID_STATUS = "Settings read, result {0}.";
        public const string DEVICE_ID_INPUT = "Scan page opened for scanner {0}.";
        /// <summary>
        /// These error texts take no values, so they can be written without formatting.
        /// </summary>
        public const string GET_COLOR_ERROR = "Reading the colour modes failed.";
        public const string GET_RANGE_DOCUMENTSIZE_FEEDER_ERROR = "Reading the feeder size range failed.";
        public const string GET_RANGE_DOCUMENTSIZE_FLATBED_ERROR = "Reading the flatbed size range failed.";
        public const string GET_SOURCE_ERROR = "Reading the sources failed.";
        public const string GET_RESOLUTION_ERROR = "Reading the resolutions failed.";
        public const string GET_BRIGHTNESS_OR_CONTRAST_ERROR = "Reading brightness or contrast failed.";
        public const string SCAN_LIST_COLOR = "Colour modes: {0}";
        public const string SCAN_LIST_SOURCE = "Sources: {0}";
        public const string SCAN_LIST_RESOLUTION = "Resolutions: {0}";
        public const string SCAN_LIST_BRIGHTNESS = "Brightness: {0}";
        public const string SCAN_LIST_CONTRAST = "Contrast: {0}";
        /// <summary>
        /// Each size line takes one value, written as passed with no unit added.
        /// </summary>
        public const string SCAN_HORIZONTAL_MAX_SHEET_FEED_SIZE = "Feeder maximum width: {0}";
        public const string SCAN_HORIZONTAL_MIN_SHEET_FEED_SIZE = "Feeder minimum width: {0}";
        public const string SCAN_VERTICAL_MAX_SHEET_FEED_SIZE = "Feeder maximum height: {0}";
        public const string SCAN_VERTICAL_MIN_SHEET_FEED_SIZE = "Feeder minimum height: {0}";
        public const string SCAN_HORIZONTAL_MAX_BED_SIZE = "Flatbed width: {0}";
        public const string SCAN_VERTICAL_MAX_BED_SIZE = "Flatbed height: {0}";

        #endregion

        #region Scanning

        public const string PATH_IMAGE_SCAN = "Scan folder created.";
        public const string USER_CLICK_BUTTON_SCAN_START = "Scan button ({0}) start.";
        public const string USER_CLICK_BUTTON_SCAN_END = "Scan button ({0}) end.";
        /// <summary>
        /// Takes one value. A SCANERRORCODE passed as is prints its member name, while an unnamed
        /// code such as 100 prints its number.
        /// </summary>
        public const string SCAN_WIA_ERROR_CODE = "WIA code: {0}";
        public const string SCAN_WIA_ERROR_CODE_MESSAGE = "WIA message: {0}";
        public const string ON_GET_IMAGE_PATH = "Page file received.";
        public const string ON_GET_IMAGE_PATH_ERROR_CODE = "Page file received, last WIA code {0}.";
        public const string SCAN_CALL_CONVERT_IMAGE_TO_IMAGEINFO = "Reading the page file.";
        public const string SCAN_CALL_CONVERT_IMAGE_TO_IMAGEINFO_COMPLETE = "Page file read: {0}";
        public const string EVENT_SCAN_COMPLETE_TOTAL_IMAGE = "Scan event, pages: {0}";
        public const string EVENT_SCAN_COMPLETE_ERROR_CODE = "Scan event, code: {0}";
        public const string CANCEL_SCAN_SUCCESS = "Scan cancelled.";
        public const string CANCEL_SCAN_ERROR = "Cancelling the scan failed.";
        public const string CANCEL_SCAN_WHEN_BACK_TO_MAIN = "Scan cancelled on going back.";
        public const string REQUEST_CLOSE_APP_START = "Scan page closing start.";
        public const string REQUEST_CLOSE_APP_END = "Scan page closing end.";
        public const string EVENT_ACTION_BACK_START = "Back from the scan page start.";
        public const string EVENT_ACTION_BACK_END = "Back from the scan page end.";
        public const string CLOUD_SET_MODEL_NAME = "Cloud model name: {0}";

        #endregion

        #region Edit

        /// <summary>
        /// Takes four values in the order x, y, width, height. For example, 10, 20, 300, 400 gives
        /// "Crop x 10, y 20, width 300, height 400."
        /// </summary>
        public const string SCAN_CROP_AREA = "Crop x {0}, y {1}, width {2}, height {3}.";
        /// <summary>
        /// Takes four values: size, crop, x, y.
        /// </summary>
        public const string SCAN_IS_CROP = "Crop check: size {0}, crop {1}, x {2}, y {3}.";
        /// <summary>
        /// Takes five values, {0} to {4}; a call with only four throws FormatException when
        /// formatted.
        /// </summary>
        public const string SCAN_IS_ENABLE_CANCEL_EDIT_BUTTON = "Cancel edit {0}: angle {1}, scale x {2}, scale y {3}, edit file {4}.";

        #endregion

        #region Scan icon and save

        public const string RELOAD_SCAN_ICON_DATA_START = "Reloading the scan icons start.";
        public const string RELOAD_SCAN_ICON_DATA_END = "Reloading the scan icons end.";
        public const string SCAN_ICON_CHANGED = "Scan icon changed to {0}.";
        public const string SCAN_ICON_CHANGE_RESULT = "Scan icon change result: {0}";
        public const string SAVE_IMAGE_SUCCESS = "Scan saved.";
        public const string SAVE_IMAGE_ERROR = "Saving the scan failed.";
        public const string SAVE_IMAGE_ERRORCODE = "Save result: {0}";
        /// <summary>
        /// Takes three values: status, connected, last.
        /// </summary>
        public const string SCAN_RELOAD_LIST_SAVE_TO = "Reloading the save-to list: status {0}, connected {1}, last {2}.";
        public const string SCAN_GET_LIST_SERVICE = "Save-to list: {0} entries, {1}.";
        /// <summary>
        /// Takes two values: the first value, then the number of services.
        /// </summary>
        public const string SCAN_CANCEL_GET_LIST_SERVICE = "Save-to list not loaded: {0}, {1} services.";

        #endregion
    }
}
