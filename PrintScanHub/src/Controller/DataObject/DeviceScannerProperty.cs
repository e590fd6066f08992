namespace PrintScanHub.Controller.DataObject
{
    /// <summary>
    /// The WIA property id of the scanner device that GetProperty of WIA.dll reads (wiadef.h).
    /// </summary>
    public class DeviceScannerProperty
    {
        public PropertyItem WIA_SCAN_DOCUMENT_HANDLING_CAPABILITES = new PropertyItem("3086");
    }
}
