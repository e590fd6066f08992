using System;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.ViewModel.CloudAccess;

namespace DocumentDevicePortalLibrary.ViewModel.CloudService
{
    using CloudAccess = DocumentDevicePortalLibrary.Model.CloudService.CloudAccess;

    /// <summary>
    /// View model of the sign-in panel of the main window: the user's name, the sign-in or
    /// sign-out link and its icon, and the account links.
    /// </summary>
    public class LoginInfoViewModel : PropertyChangedBase
    {
        #region Constructor

        /// <summary>
        /// The given CloudAccess is stored without a null check, so a null value is kept as is.
        /// </summary>
        public LoginInfoViewModel(CloudAccess cloudAccess)
        {
            this.CloudAccess = cloudAccess;
        }

        #endregion

        #region Property

        /// <summary>
        /// This is set only here, and the private setter raises no PropertyChanged, so views read
        /// it once.
        /// </summary>
        public CloudAccess CloudAccess { get; private set; }

        public CloudURLInfo SetupCloudURL
        {
            get { return this._setupCloudURL; }
            set
            {
                this._setupCloudURL = value;
                // Each setter assigns and notifies without comparing to the old value, so setting
                // the same value still raises PropertyChanged. The string must match the property
                // name, so renaming one means renaming both.
                this.OnPropertyChanged("SetupCloudURL");
            }
        }
        private CloudURLInfo _setupCloudURL;

        public CloudURLInfo SignUpURL
        {
            get { return this._signUpURL; }
            set
            {
                this._signUpURL = value;
                this.OnPropertyChanged("SignUpURL");
            }
        }
        private CloudURLInfo _signUpURL;

        /// <summary>
        /// Name shown for the signed-in user.
        /// </summary>
        public string UserId
        {
            get { return this._userId; }
            set
            {
                this._userId = value;
                this.OnPropertyChanged("UserId");
            }
        }
        /// <summary>
        /// This starts as an empty string rather than null, but the setter accepts null.
        /// </summary>
        private string _userId = string.Empty;

        /// <summary>
        /// Text of the sign-in or sign-out link.
        /// </summary>
        public string Action
        {
            get { return this._action; }
            set
            {
                this._action = value;
                this.OnPropertyChanged("Action");
            }
        }
        private string _action = string.Empty;

        /// <summary>
        /// Icon of the sign-in state.
        /// </summary>
        public Uri ImageSource
        {
            get { return this._imageSource; }
            set
            {
                this._imageSource = value;
                this.OnPropertyChanged("ImageSource");
            }
        }
        /// <summary>
        /// This stays null until a caller sets it.
        /// </summary>
        private Uri _imageSource;

        public Visibility VisibilityNext
        {
            get { return this._visibilityNext; }
            set
            {
                this._visibilityNext = value;
                this.OnPropertyChanged("VisibilityNext");
            }
        }
        /// <summary>
        /// These start as Collapsed for VisibilityNext, true for IsEnableMain and false for
        /// IsLoadingDevice.
        /// </summary>
        private Visibility _visibilityNext = Visibility.Collapsed;

        public bool IsEnableMain
        {
            get { return this._isEnableMain; }
            set
            {
                this._isEnableMain = value;
                this.OnPropertyChanged("IsEnableMain");
            }
        }
        private bool _isEnableMain = true;

        public bool IsLoadingDevice
        {
            get { return this._isLoadingDevice; }
            set
            {
                this._isLoadingDevice = value;
                this.OnPropertyChanged("IsLoadingDevice");
            }
        }
        private bool _isLoadingDevice;

        #endregion
    }
}
