namespace DocumentDevicePortalLibrary.Model.PullScan
{
    /// <summary>
    /// A file type a scan can be saved as.
    /// </summary>
    public class FileType
    {
        public FileType(string saveAsFileType, string displayNameFileType, bool mIsOnlyPdf, bool mIsEnabled)
        {
            this.SaveAsFileType = saveAsFileType;
            this.DisplayNameFileType = displayNameFileType;
            this.IsEnabled = mIsEnabled;
        }

        /// <summary>
        /// Extension of the saved file, e.g. ".pdf".
        /// </summary>
        public string SaveAsFileType { get; private set; }

        /// <summary>
        /// Name shown for the type, e.g. "PDF".
        /// </summary>
        public string DisplayNameFileType { get; private set; }

        public bool IsEnabled { get; private set; }
    }
}
