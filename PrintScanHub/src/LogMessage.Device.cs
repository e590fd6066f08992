namespace PrintScanHub
{
    /// <summary>
    /// Log lines of the device area.
    /// </summary>
    public static partial class LogMessage
    {
        #region Network printer

        /// <summary>
        /// Takes two values; the second is shown in parentheses.
        /// </summary>
        public const string SetTargerPrinter = "SetTargerPrinter: {0} ({1})";
        public const string SetTargerPrinter_1 = "SetTargerPrinter: the device did not answer.";
        public const string SetTargerPrinter_3 = "SetTargerPrinter: the device has no address.";
        public const string SetTargerPrinter_4 = "SetTargerPrinter: the community is empty.";
        /// <summary>
        /// Has no placeholder, so the community value itself is never written by this text.
        /// </summary>
        public const string COMMUNITY_VALUE = "SetTargerPrinter: community read.";

        #endregion

        #region Printer list

        public const string EnumDevices = "EnumDevices: {0}";
        public const string IS_SHARED_PRINTER = "Printer {0} is shared: {1}";
        public const string CheckAddressPrinter = "CheckAddressPrinter: port {0}";
        /// <summary>
        /// The text says getIpAddress rather than the constant's name, so log searches must use the
        /// text.
        /// </summary>
        public const string CheckAddressPrinter_1 = "getIpAddress: {0}, {1}";
        public const string UNC_SHARENAME_INPUT_ADDRESSO = "Addresso input share name: {0}";
        public const string PORT_STRING_INPUT_ADDRESSO = "Addresso input: {0}";
        public const string PORT_STRING_OUTPUT_ADDRESSO = "Addresso output: {0}";
        public const string CheckIpAddress = "CheckIpAddress: {0}";
        public const string GetIconSaved = "GetIconSaved: the saved icon is used.";
        public const string EnumDeviceInterface = "EnumDeviceInterface: {0}";
        public const string EnumDeviceInterface_1 = "EnumDeviceInterface: the icon file is used.";
        /// <summary>
        /// Takes three values, in the order the placeholders appear.
        /// </summary>
        public const string FuncDiscovery = "FuncDiscovery: {0}, {1}, {2}";

        #endregion

        #region USB printer status

        public const string GetStatus = "GetStatus: {0}";
        public const string GetTonner_1 = "GetTonner color: {0}";
        public const string GetTonner_2 = "GetTonner remaining: {0}";
        public const string GetTonner_3 = "GetTonner supply_status: {0}";
        /// <summary>
        /// Takes three values, separated by commas in the log line.
        /// </summary>
        public const string GetTrayStatus = "GetTrayStatus: {0}, {1}, {2}";

        #endregion

        #region Push scan

        /// <summary>
        /// The constant names keep the AGRUMENT spelling, and code refers to them by it.
        /// </summary>
        public const string PUSH_SCAN_AGRUMENT = "Push scan argument: {0}";
        public const string PUSH_SCAN_GET_SETTINGS = "Push scan open action: {0}";
        public const string PUSH_SCAN_AGRUMENT_RESULT = "Push scan result: {0}";

        #endregion
    }
}
