/*
 * Plain holder for the scan options currently selected for a pull-scan device, with public fields
 * and no behaviour of its own.
 */
namespace PrintScanHub.Controller.PullScan
{
    public class ScanSettingsCurrent
    {
        public string DisplayName;
        public string PhysicalDeviceID;
        public int BrightnessCurrent;
        public string ColorNameCurrent;
        public int ContrastCurrent;
        public string PageNameCurrent;
        public string ResolutionNameCurrent;
        public string SourceNameCurrent;
        public string DisplayFileTypeCurrent;
        public string DisplayPathCurrent;
        public string DisplaySaveToCurrent;
        public string FileNameCurrent;
        public bool IsSaveSinglePageCurrent;

        /// <summary>
        /// Every string starts as empty rather than null, both ints start at zero, and single-page
        /// saving starts off. Readers can use the strings before anything is assigned to them.
        /// </summary>
        public ScanSettingsCurrent()
        {
            DisplayName = "";
            PhysicalDeviceID = "";
            BrightnessCurrent = 0;
            ColorNameCurrent = "";
            ContrastCurrent = 0;
            PageNameCurrent = "";
            ResolutionNameCurrent = "";
            SourceNameCurrent = "";
            DisplayFileTypeCurrent = "";
            DisplayPathCurrent = "";
            DisplaySaveToCurrent = "";
            FileNameCurrent = "";
            IsSaveSinglePageCurrent = false;
        }
    }
}
