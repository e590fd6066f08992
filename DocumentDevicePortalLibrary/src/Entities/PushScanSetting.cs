using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The folder that pushed scans are saved in and whether the folder opens after a scan.
    /// </summary>
    public class PushScanSetting : PropertyChangedBase
    {
        private string m_DefaultScanFolder;
        private bool m_ActionAfterScan;

        public string DefaultScanFolder
        {
            get { return m_DefaultScanFolder; }
            set
            {
                m_DefaultScanFolder = value;
                OnPropertyChanged("DefaultScanFolder");
            }
        }

        public bool ActionAfterScan
        {
            get { return m_ActionAfterScan; }
            set
            {
                m_ActionAfterScan = value;
                OnPropertyChanged("ActionAfterScan");
            }
        }

        /// <summary>
        /// An action of 1 means true.
        /// </summary>
        public PushScanSetting(string defaultScanFolder, int actionAfterScan)
        {
            this.DefaultScanFolder = defaultScanFolder;
            this.ActionAfterScan = (actionAfterScan == 1);
        }
    }
}
