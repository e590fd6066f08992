using System.ComponentModel;
using DocumentDevicePortalLibrary.Model.CloudService;

namespace DocumentDevicePortalLibrary.ViewModel.CloudAccess
{
    /// <summary>
    /// View model of the sign-in window: the sign-in steps of CloudAuthenticationInfo, the
    /// account links and the keep-me-logged-in choice.
    /// </summary>
    public class CloudBridgeLoginViewModel : CloudAuthenticationInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// This class raises its own change notices through this event rather than through
        /// PropertyChangedBase, so only the properties declared here report changes through it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Property

        public CloudURLInfo SignUpNewURL
        {
            get { return this._signUpNewURL; }
            set
            {
                this._signUpNewURL = value;
                this.OnPropertyChanged("SignUpNewURL");
            }
        }
        private CloudURLInfo _signUpNewURL;

        public CloudURLInfo PasswordResetURL
        {
            get { return this._passwordResetURL; }
            set
            {
                this._passwordResetURL = value;
                this.OnPropertyChanged("PasswordResetURL");
            }
        }
        private CloudURLInfo _passwordResetURL;

        public string KeepLoggedInDisplayString
        {
            get { return this._keepLoggedInDisplayString; }
            set
            {
                this._keepLoggedInDisplayString = value;
                this.OnPropertyChanged("KeepLoggedInDisplayString");
            }
        }
        private string _keepLoggedInDisplayString = string.Empty;

        public bool KeepLoggedIn
        {
            get { return this._keepLoggedIn; }
            set
            {
                this._keepLoggedIn = value;
                this.OnPropertyChanged("KeepLoggedIn");
            }
        }
        private bool _keepLoggedIn;

        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
