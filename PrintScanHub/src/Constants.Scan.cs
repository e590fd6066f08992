namespace PrintScanHub
{
    /// <summary>
    /// Values of the scan area: the records of WIA.dll, the scan folder and the save options.
    /// </summary>
    public static partial class Constants
    {
        #region WIA.dll

        /// <summary>
        /// Separates the scanner records that EnumerateDevices writes.
        /// </summary>
        public const char starSplit = '*';

        /// <summary>
        /// Separates the fields of one scanner record.
        /// </summary>
        public const char endSplit = '|';

        /// <summary>
        /// The colour modes that WIA.dll lists for WIA_IPS_CUR_INTENT.
        /// </summary>
        public const string DEFAULT_SCAN_PROPER_STRING_COLOR = "COLOR";
        public const string DEFAULT_SCAN_PROPER_STRING_GRAYSCALE = "GRAYSCALE";
        public const string DEFAULT_SCAN_PROPER_STRING_MONOCHROME = "MONOCHROME";

        #endregion

        #region Scan page

        /// <summary>
        /// The characters of a device id that cannot be in a folder name (a regular expression).
        /// </summary>
        public const string SPECIAL_CHARACTER = @"[\\/:*?""<>|]";

        /// <summary>
        /// The paper size entry that keeps the page as scanned.
        /// </summary>
        public const string ORIGINAL = "Original";

        /// <summary>
        /// SaveTo.SaveToDes of the local destination (this PC or a network folder).
        /// </summary>
        public const string LOCAL_NETWORK = "LOCAL_NETWORK";

        /// <summary>
        /// The longest path Windows takes (MAX_PATH).
        /// </summary>
        public const int MAX_PATH = 260;

        #endregion
    }
}
