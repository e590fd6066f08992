/*
 * Keeps the bindable state of a cloud folder browser: the service name, a backslash-separated path
 * string, enable flags for the go-up, select and main controls, a progress visibility, the
 * directory in view and a collection of directories. The path is rebuilt from the chain that
 * starts at Cloud.CurrentDirectory and follows each node's CurrentDirectory link until it reaches
 * null. Setting CurrentDirectoryOnCloud adds that directory's name to the end of the path. Cloud
 * must be set before CurrentDirectoryOnCloud or ReloadDisplayPath is used, since both read it.
 */
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using System.Collections.ObjectModel;
using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.ViewModel.CloudService
{
    using CloudAccess = DocumentDevicePortalLibrary.Model.CloudService.CloudAccess;

    /// <summary>
    /// Each wrapped property below raises OnPropertyChanged only when the new value differs from
    /// the stored one, so assigning the same value again sends no notification.
    /// </summary>
    public class BrowseCloudViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Plain auto properties, so replacing CloudAccess or Cloud raises no change notification
        /// and does not rebuild DisplayPath.
        /// </summary>
        public CloudAccess CloudAccess { get; set; }

        public DocumentDevicePortalLibrary.Entities.CloudService Cloud { get; set; }

        public string ServiceName
        {
            get
            {
                return _serviceName;
            }

            set
            {
                if (value != this._serviceName)
                {
                    this._serviceName = value;
                    this.OnPropertyChanged("ServiceName");
                }
            }
        }
        /// <summary>
        /// Public backing field: writing it directly skips the notification that the ServiceName
        /// setter raises, and the same holds for the other public underscore fields in this class.
        /// </summary>
        public string _serviceName = string.Empty;

        public string DisplayPath
        {
            get
            {
                return _displayPath;
            }

            set
            {
                if (value != this._displayPath)
                {
                    this._displayPath = value;
                    this.OnPropertyChanged("DisplayPath");
                }
            }
        }
        public string _displayPath = string.Empty;

        public bool IsEnableGoUpButton
        {
            get
            {
                return _isEnableGoUpButton;
            }

            set
            {
                if (value != this._isEnableGoUpButton)
                {
                    this._isEnableGoUpButton = value;
                    this.OnPropertyChanged("IsEnableGoUpButton");
                }
            }
        }
        public bool _isEnableGoUpButton;

        public bool IsEnableSelectButton
        {
            get
            {
                return _isEnableSelectButton;
            }

            set
            {
                if (value != this._isEnableSelectButton)
                {
                    this._isEnableSelectButton = value;
                    this.OnPropertyChanged("IsEnableSelectButton");
                }
            }
        }
        public bool _isEnableSelectButton;

        public bool IsEnableMainUI
        {
            get
            {
                return _isEnableMainUI;
            }

            set
            {
                if (value != this._isEnableMainUI)
                {
                    this._isEnableMainUI = value;
                    this.OnPropertyChanged("IsEnableMainUI");
                }
            }
        }
        public bool _isEnableMainUI;

        public Visibility DisplayProgress
        {
            get
            {
                return _displayProgress;
            }

            set
            {
                if (value != this._displayProgress)
                {
                    this._displayProgress = value;
                    this.OnPropertyChanged("DisplayProgress");
                }
            }
        }

        /// <summary>
        /// Starts as Visible, so the progress indicator shows until something assigns another
        /// value.
        /// </summary>
        Visibility _displayProgress = Visibility.Visible;

        /// <summary>
        /// Plain field, so assigning it raises no change notification.
        /// </summary>
        public DirectoryOnCloud SelectDirectoryOnCloud;

        public DirectoryOnCloud CurrentDirectoryOnCloud
        {
            get
            {
                return _currentDirectoryOnCloud;
            }

            set 
            {
                if (value != this._currentDirectoryOnCloud)
                {
                    this._currentDirectoryOnCloud = value;

                    // Example: if Cloud.CurrentDirectory is A and A's CurrentDirectory is B, the
                    // base is \A\B and a new directory C gives \A\B\C. With no
                    // Cloud.CurrentDirectory the base is a lone \, so the else branch replaces it
                    // with \C rather than appending to give \\C.
                    string displayPathStr = this.CreateDisplayPath();
                    // A null value leaves the base path as it is, for example \A\B, or just \ at
                    // the root.
                    if (_currentDirectoryOnCloud != null)
                    {
                        if (this.Cloud.CurrentDirectory != null)
                        {
                            displayPathStr += ("\\" + _currentDirectoryOnCloud.Name);
                        }
                        else
                        {
                            displayPathStr = "\\" + _currentDirectoryOnCloud.Name;
                        }
                    }
                    // DisplayPath is updated, with its own notification, before
                    // CurrentDirectoryOnCloud is announced.
                    this.DisplayPath = displayPathStr;
                    this.OnPropertyChanged("CurrentDirectoryOnCloud");
                }
            }
        }
        private DirectoryOnCloud _currentDirectoryOnCloud;

        public ObservableCollection<DirectoryOnCloud> ListDirectory { get; set; }

        /// <summary>
        /// cloud and its ServiceInfo are dereferenced here, so both must be non-null; ListDirectory
        /// starts empty.
        /// </summary>
        public BrowseCloudViewModel(CloudAccess cloudAccess, DocumentDevicePortalLibrary.Entities.CloudService cloud)
        {
            this.CloudAccess = cloudAccess;
            this.Cloud = cloud;
            this.ServiceName = cloud.ServiceInfo.Name;
            this.ListDirectory = new ObservableCollection<DirectoryOnCloud>();
        }

        /// <summary>
        /// Rebuilds the path from Cloud's directory chain alone, so the result does not include the
        /// CurrentDirectoryOnCloud name that the setter appends.
        /// </summary>
        public void ReloadDisplayPath()
        {
            this.DisplayPath = CreateDisplayPath();
        }

        private string CreateDisplayPath()
        {
            // The leading backslash stands for the root; with no current directory the result is
            // just \.
            string displayPathStr = "\\";
            if (this.Cloud.CurrentDirectory != null)
            {
                displayPathStr += this.CreateDirectoryName(this.Cloud.CurrentDirectory);
            }
            return displayPathStr;
        }

        /// <summary>
        /// Recursive walk down the CurrentDirectory links that joins names with backslashes. It
        /// stops at the first node whose CurrentDirectory is null, so the chain must end there.
        /// Example: A, then B, then null gives A\B.
        /// </summary>
        private string CreateDirectoryName(DirectoryOnCloud directoryOnCloud)
        {
            string directName = directoryOnCloud.Name;
            if (directoryOnCloud.CurrentDirectory != null)
            {
                directName += ("\\" + this.CreateDirectoryName(directoryOnCloud.CurrentDirectory));
            }
            return directName;
        }
    }
}
