namespace PrintScanHub.Controller.DataObject
{
    /// <summary>
    /// The WIA property ids of a scanner item that GetProperty of WIA.dll reads (wiadef.h).
    /// </summary>
    public class ScannerProperty
    {
        public string WIA_CURRENT_INTENT = "6146";
        public string WIA_IPS_XRES = "6147";
        public string WIA_HORIZONTAL_MAX_BED_SIZE = "3074";
        public string WIA_VERTICAL_MAX_BED_SIZE = "3075";
        public string WIA_HORIZONTAL_MAX_SHEET_FEED_SIZE = "3076";
        public string WIA_VERTICAL_MAX_SHEET_FEED_SIZE = "3077";
        public string WIA_HORIZONTAL_MIN_SHEET_FEED_SIZE = "3104";
        public string WIA_VERTICAL_MIN_SHEET_FEED_SIZE = "3105";
        public PropertyItem WIA_SCAN_BRIGHTNESS_PERCENTS = new PropertyItem("6154");
        public PropertyItem WIA_SCAN_CONTRAST_PERCENTS = new PropertyItem("6155");
    }
}
