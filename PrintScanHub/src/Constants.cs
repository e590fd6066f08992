namespace PrintScanHub
{
    /// <summary>
    /// Values shared by the whole program. This part holds the common ones (window, log file,
    /// app.config keys); each area keeps its own in Constants.&lt;Area&gt;.cs.
    /// </summary>
    public static partial class Constants
    {
        #region Window

        /// <summary>
        /// Lays the windows out right to left. The shipped texts are English, so it is off.
        /// </summary>
        public static readonly bool IsSupportRTL = false;

        /// <summary>
        /// Title bar foreground of the compact title layout (pages other than the main page).
        /// </summary>
        public const string BG_COLOR_WHITE = "#FFFFFF";

        /// <summary>
        /// Title bar foreground of the main page.
        /// </summary>
        public const string BG_COLOR_BUTTON_ORIGINAL = "#333333";

        /// <summary>
        /// The Readme opened from the About menu, beside the program.
        /// </summary>
        public const string STR_PATH_README = "Readme.txt";

        #endregion

        #region Log

        /// <summary>
        /// Boot line: assembly name, its version, the CLR version.
        /// </summary>
        public const string LOG_FORMAT_BOOT_VERSION = "{0} Version {1} (CLR {2})";

        /// <summary>
        /// Boot line: OS version, service pack, the CLR version.
        /// </summary>
        public const string LOG_FORMAT_OS_VERSION = "OS {0} {1} (CLR {2})";

        /// <summary>
        /// The message column of Log.csv.
        /// </summary>
        public const string LOG_FORMAT_MSG = "\"{0}\"";

        /// <summary>
        /// The method column of Log.csv: type, method, line.
        /// </summary>
        public const string LOG_FORMAT_METHOD = "{0}.{1}:{2}";

        public const string LOG_BOOT = "BOOT";

        /// <summary>
        /// Column separator of Log.csv.
        /// </summary>
        public const string LOG_SPACE = ",";

        /// <summary>
        /// Appended to the log file name for its one backup.
        /// </summary>
        public const string LOG_BAK = ".bak";

        /// <summary>
        /// Attribute names of the trace listener entry in app.config.
        /// </summary>
        public const string LOG_MAX_SIZE = "maxSize";
        public const string LOG_ENCODING = "encoding";

        /// <summary>
        /// Stands in a log path of app.config for AppDataPath.GetBasePath("").
        /// </summary>
        public const string KEY_APPDATA_FOLDER = "{APPDATA_FOLDER}";

        public const string FORMAT_OUTPUT_DATETIME = "yyyy/MM/dd HH:mm:ss.fff";

        /// <summary>
        /// The trace switch of app.config and its level when app.config names none.
        /// </summary>
        public const string TRACE_SWITCH_NAME = "PrintScanHubTraceSwitch";
        public const string TRACE_SWITCH_DESCRIPTION = "Level of the messages written to the log file";
        public const string DEFAULT_TRACE_TYPE = "Info";

        #endregion

        #region app.config keys

        /// <summary>
        /// Minutes between two important-notice checks.
        /// </summary>
        public const string MONITORING_INTERVAL_TIME = "MONITORING_INTERVAL_TIME";

        /// <summary>
        /// Upper bound in minutes of the random delay before the first important-notice check.
        /// </summary>
        public const string MONITORING_INITIAL_PERIOD = "MONITORING_INITIAL_PERIOD";

        #endregion
    }
}
