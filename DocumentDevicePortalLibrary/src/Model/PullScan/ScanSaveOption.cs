using System.Collections.ObjectModel;
using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.Model.PullScan
{
    /// <summary>
    /// The save choices of the scan page: file type, destination, file name and whether a PDF is
    /// saved one file a page.
    /// </summary>
    public class ScanSaveOption : PropertyChangedBase
    {
        #region Property

        public ObservableCollection<FileType> ListFileType { get; private set; } = new ObservableCollection<FileType>();

        public ObservableCollection<SaveTo> ListSaveTo { get; private set; } = new ObservableCollection<SaveTo>();

        public FileType FileTypeCurrent
        {
            get { return this._fileTypeCurrent; }
            set
            {
                this._fileTypeCurrent = value;
                this.OnPropertyChanged("FileTypeCurrent");
            }
        }
        private FileType _fileTypeCurrent;

        /// <summary>
        /// Name of the chosen file type ("PDF", "PNG", "JPG").
        /// </summary>
        public string DisplayFileTypeCurrent
        {
            get { return this._displayFileTypeCurrent; }
            set
            {
                this._displayFileTypeCurrent = value;
                this.OnPropertyChanged("DisplayFileTypeCurrent");
                this.SetDisplaySaveSinglePage();
            }
        }
        private string _displayFileTypeCurrent = string.Empty;

        public SaveTo SaveToCurrent
        {
            get { return this._saveToCurrent; }
            set
            {
                this._saveToCurrent = value;
                this.OnPropertyChanged("SaveToCurrent");
                this.ReCreateDisplayPath();
            }
        }
        private SaveTo _saveToCurrent;

        /// <summary>
        /// SaveToDes of the chosen destination.
        /// </summary>
        public string DisplaySaveToCurrent
        {
            get { return this._displaySaveToCurrent; }
            set
            {
                this._displaySaveToCurrent = value;
                this.OnPropertyChanged("DisplaySaveToCurrent");
            }
        }
        private string _displaySaveToCurrent = string.Empty;

        /// <summary>
        /// Where the scan is saved, as shown on the page.
        /// </summary>
        public string DisplayPath
        {
            get { return this._displayPath; }
            set
            {
                this._displayPath = value;
                this.OnPropertyChanged("DisplayPath");
            }
        }
        private string _displayPath = string.Empty;

        public string HelpSaveTo
        {
            get { return this._helpSaveTo; }
            set
            {
                this._helpSaveTo = value;
                this.OnPropertyChanged("HelpSaveTo");
            }
        }
        private string _helpSaveTo = string.Empty;

        /// <summary>
        /// Name the user gave the file; empty for the default name.
        /// </summary>
        public string FileName
        {
            get { return this._fileName; }
            set
            {
                this._fileName = value;
                this.OnPropertyChanged("FileName");
            }
        }
        private string _fileName = string.Empty;

        /// <summary>
        /// True to save a PDF of several pages as one file a page.
        /// </summary>
        public bool IsSaveSinglePage
        {
            get { return this._isSaveSinglePage; }
            set
            {
                this._isSaveSinglePage = value;
                this.OnPropertyChanged("IsSaveSinglePage");
            }
        }
        private bool _isSaveSinglePage;

        public Visibility DisplaySaveSinglePage
        {
            get { return this._displaySaveSinglePage; }
            set
            {
                this._displaySaveSinglePage = value;
                this.OnPropertyChanged("DisplaySaveSinglePage");
            }
        }
        private Visibility _displaySaveSinglePage = Visibility.Collapsed;

        /// <summary>
        /// Number of scanned pages.
        /// </summary>
        public int TotalImage
        {
            get { return this._totalImage; }
            set
            {
                this._totalImage = value;
                this.OnPropertyChanged("TotalImage");
            }
        }
        private int _totalImage;

        #endregion

        #region Method

        /// <summary>
        /// Shows the chosen destination: the folder for this computer, or the service name and
        /// the chosen folder chain for a cloud service.
        /// </summary>
        public void ReCreateDisplayPath()
        {
            if (this.SaveToCurrent == null)
            {
                return;
            }
            if (this.SaveToCurrent.Cloud == null)
            {
                this.DisplayPath = this.SaveToCurrent.PathSaveImage;
                return;
            }
            string path = this.SaveToCurrent.Cloud.ServiceInfo.Name;
            DocumentDevicePortalLibrary.Entities.DirectoryOnCloud directory = this.SaveToCurrent.Cloud.CurrentDirectory;
            while (directory != null)
            {
                path += "\\" + directory.Name;
                directory = directory.CurrentDirectory;
            }
            this.DisplayPath = path;
        }

        /// <summary>
        /// The one-file-a-page choice is offered only for a PDF of more than one page.
        /// </summary>
        private void SetDisplaySaveSinglePage()
        {
            this.DisplaySaveSinglePage = (this.TotalImage > 1 && "PDF".Equals(this.DisplayFileTypeCurrent)) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
