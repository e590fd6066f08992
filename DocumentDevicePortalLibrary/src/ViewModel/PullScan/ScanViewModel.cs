/*
 * Holds the bindable state of a pull-scan screen: page-number and status text, the expander
 * selection and its enable flag, the preview and original images, the chosen logical device, the
 * scan settings, edit and save objects, the image collections, the cloud access and a nested
 * ScanIconViewModel. Properties with written-out setters raise change notifications, most of them
 * only when the value differs. The settings objects, collections and child view model are plain
 * auto properties created once in the constructor. IsScanning also writes a static flag that every
 * instance shares.
 */
using System.Collections.ObjectModel;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.Model.PullScan;

namespace DocumentDevicePortalLibrary.ViewModel.PullScan
{
    using CloudAccess = DocumentDevicePortalLibrary.Model.CloudService.CloudAccess;

    public class ScanViewModel : PropertyChangedBase
    {
        #region Constructor

        /// <summary>
        /// Each member object starts as a fresh, empty instance, so none of them is null after
        /// construction; cloudAccess is stored as given.
        /// </summary>
        public ScanViewModel(CloudAccess cloudAccess)
        {
            this.capability = new ScanSettings();
            this.scanEdit = new ScanEdit();
            this.scanSaveOption = new ScanSaveOption();
            this.ListImage = new ObservableCollection<ImageInfo>();
            this.RotateList = new ObservableCollection<ImageInfo>();
            this.CloudManager = cloudAccess;
            this.ScanIcon = new ScanIconViewModel();
        }

        #endregion

        #region Property

        public string ScanningPageNumber
        {
            get { return this._scanningPageNumber; }
            set
            {
                if (value != this._scanningPageNumber)
                {
                    this._scanningPageNumber = value;
                    this.OnPropertyChanged("ScanningPageNumber");
                }
            }
        }
        /// <summary>
        /// Starts as null, as does SelectedExpander, while Scanning starts as an empty string.
        /// </summary>
        private string _scanningPageNumber;

        public string SelectedExpander
        {
            get { return this._selectedExpander; }
            set
            {
                if (value != this._selectedExpander)
                {
                    this._selectedExpander = value;
                    this.OnPropertyChanged("SelectedExpander");
                }
            }
        }
        private string _selectedExpander;

        public bool ExpanderEnable
        {
            get { return this._expanderEnable; }
            set
            {
                if (value != this._expanderEnable)
                {
                    this._expanderEnable = value;
                    this.OnPropertyChanged("ExpanderEnable");
                }
            }
        }
        /// <summary>
        /// Public backing field: writing it directly skips the ExpanderEnable notification.
        /// </summary>
        public bool _expanderEnable;

        public bool IsScanning
        {
            get { return this._isScanning; }
            set
            {
                if (value != this._isScanning)
                {
                    this._isScanning = value;
                    // Copies the new value into the static m_ReqCancelScanning, so every instance
                    // sees the value from whichever instance last changed IsScanning.
                    m_ReqCancelScanning = this._isScanning;
                    this.OnPropertyChanged("IsScanning");
                }
            }
        }

        /// <summary>
        /// Starts as true to match m_ReqCancelScanning, so assigning true to a new instance changes
        /// neither flag and raises nothing.
        /// </summary>
        bool _isScanning = true;

        public string Scanning
        {
            get { return this._scanning; }
            set
            {
                if (value != this._scanning)
                {
                    this._scanning = value;
                    this.OnPropertyChanged("Scanning");
                }
            }
        }
        string _scanning = string.Empty;

        /// <summary>
        /// The first priority  preview uri of scanned image to display UI
        /// It'll be displayed when runs scan 
        /// </summary>
        public ImageInfo ImagePreviewUri
        {
            get
            {
                return this._imagePreviewUri;
            }
            // There is no equality check, so reassigning the same ImageInfo still raises a
            // notification; ImageOriginalUri below behaves the same way.
            set
            {
                this._imagePreviewUri = value;
                this.OnPropertyChanged("ImagePreviewUri");
            }
        }
        private ImageInfo _imagePreviewUri;


        /// <summary>
        /// Priority  original uri of scanned image to display UI
        /// It'll be displayed after preview uri
        /// </summary>
        public ImageInfo ImageOriginalUri
        {
            get
            {
                return this._imageOriginalUri;
            }
            set
            {
                this._imageOriginalUri = value;
                this.OnPropertyChanged("ImageOriginalUri");
            }
        }
        private ImageInfo _imageOriginalUri;

        public LogicalDevice DeviceLogic
        {
            get { return this._deviceLogic; }
            set
            {
                if (value != this._deviceLogic)
                {
                    this._deviceLogic = value;
                    this.OnPropertyChanged("DeviceLogic");
                }
            }
        }
        private LogicalDevice _deviceLogic;

        /// <summary>
        /// The capability  of the scanner device. 
        /// This data should not be changed by the user.
        /// </summary>
        public ScanSettings capability { get; set; }

        /// <summary>
        /// Response apply & cancel with scan edit ui
        /// </summary>
        public ScanEdit scanEdit { get; set; }

        /// <summary>
        /// Save to cloud service
        /// </summary>
        public CloudAccess CloudManager { get; set; }

        /// <summary>
        /// Save to local device
        /// </summary>
        public ScanSaveOption scanSaveOption { get; set; }

        /// <summary>
        /// All scanned images
        /// </summary>
        public ObservableCollection<ImageInfo> ListImage { get; set; }

        /// <summary>
        /// Created empty in the constructor alongside ListImage; replacing either collection raises
        /// no notification, since both are auto properties.
        /// </summary>
        public ObservableCollection<ImageInfo> RotateList { get; set; }

        /// <summary>
        /// Static and public, so all ScanViewModel instances share it and any code can set it. It
        /// starts as true and follows IsScanning whenever that property changes.
        /// </summary>
        public static bool m_ReqCancelScanning = true;

        /// <summary>
        /// Created in the constructor; its icon list is filled by its own LoadListScanIcon or
        /// ReloadListScanIcon, not by this class.
        /// </summary>
        public ScanIconViewModel ScanIcon { get; set; }

        #endregion
    }
}
