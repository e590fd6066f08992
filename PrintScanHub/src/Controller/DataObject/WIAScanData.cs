using System.Runtime.InteropServices;

namespace PrintScanHub.Controller.DataObject
{
    /// <summary>
    /// What ScanDocument_V2 of WIA.dll scans: source, area and extents in pixels, brightness,
    /// contrast, colour intent and resolution, the scanner and the folder the pages go to. The
    /// fields are in the order WIA.dll reads them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class WIAScanData
    {
        public int iModeInputSource;
        public int lXpos;
        public int lYpos;
        public int lOrientation;
        public int lPageSize;
        public int lXextent;
        public int lYextent;
        public int lBrightness;
        public int lContrast;
        public int lColor;
        public int lXres;
        public int lYres;
        public int lPageWidth;
        public int lPageHeight;
        public int lXresMin;
        public int lYresMin;
        public int lDocumentSize;
        public bool iSSegmentation;
        public bool iSSegmentationAgain;
        public string DeviceID;
        public string OutPutPath;
        public bool iSScanAnother;
        public int lScanAnotherIndex;
    }
}
