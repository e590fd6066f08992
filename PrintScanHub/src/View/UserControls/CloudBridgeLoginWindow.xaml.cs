/*
 * A modal login window that runs a cloud authorization flow in an embedded web browser and records
 * the outcome on DIInstance.CloudAccess. The constructor ends the WinINet browser session,
 * installs the cryptography adapter, fills the view model and starts navigation to the
 * authorization URL. Each navigation passes through the Navigating handler, which can end the
 * login on a settings error or hide the browser. The Navigated handler asks the view model for an
 * access token, validates it and closes the window. The IsCancel flag tells the Closing handler
 * whether the user dismissed the window or the flow finished.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Runtime.ExceptionServices;

using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;
using PrintScanHub.Controller.CloudAccess;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.ViewModel.CloudAccess;
using PrintScanHub.View.UserControls;

namespace PrintScanHub.View.UserControls
{
    public partial class CloudBridgeLoginWindow
    {
        const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

        /// <summary>
        /// True from the end of the constructor until CloseWindow clears it, so any close not
        /// started by CloseWindow counts as a user cancel.
        /// </summary>
        private bool IsCancel
        {
            get;
            set;
        }

        /// <summary>
        /// The view model that the XAML declares as the resource "viewmodel" (a resource's x:Name
        /// makes no field).
        /// </summary>
        private CloudBridgeLoginViewModel viewmodel
        {
            get { return (CloudBridgeLoginViewModel)Resources["viewmodel"]; }
        }

        public CloudBridgeLoginWindow()
        {
            InitializeComponent();

            if (Constants.IsSupportRTL == true)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            Owner = SwitchPages.MWindow;

            // Subscribed before navigation starts, so the browser is disposed on every path by
            // which the window closes.
            Closing += CloudBridgeLogin_Closing;
            // Runs before the first navigation, so that navigation follows the call to
            // InternetSetOption with INTERNET_OPTION_END_BROWSER_SESSION.
            ClearSession();
            CryptographyAdapter.cryptographyadapter = new PrintScanHub.Common.Cryptography();
            SetupViewModel();
            NavigateWebToAuthorizationURL();
            IsCancel = true;//For cancel processing
            WindowTransitionsEnabled = false;
        }

        /// <summary>
        /// On .NET Framework this attribute is what lets the catch below receive an
        /// AccessViolationException from the native call; without it the process would end.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ClearSession()
        {
            try
            {
                NativeMethods.InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
            }
            catch (System.AccessViolationException ex)
            {
                Logger.WriteError(ex);
            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        void CloudBridgeLogin_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (IsCancel == true)//If click cancel button
                {
                    DIInstance.CloudAccess.LogOut();//Whether Keep lOgin state or not, LogOut once
                    DIInstance.CloudAccess.LoginErrorCode = LoginErrorCode.LIEA_CANCEL;//Set CANCEL state
                    SwitchPages.CloseWindowDialog(this);
                    
                }
                else
                {
                    SaveSettings();
                }
                // The finally block still runs after this return.
                return;
            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                // Disposed whether closing cancelled, saved or threw.
                embeddedWebBrowser.Dispose();
            }
        }

        /// <summary>
        /// Clearing IsCancel first makes the Closing handler save settings instead of logging out
        /// and recording a cancel.
        /// </summary>
        private void CloseWindow()
        {
            IsCancel = false;
            SwitchPages.CloseWindowDialog(this);
        }

        private void SetupViewModel()
        {
            viewmodel.SignUpNewURL = URLFactory.MakeURLInfo(URLFactory.URLKIND.SignUpNew);
            viewmodel.PasswordResetURL = URLFactory.MakeURLInfo(URLFactory.URLKIND.PasswordReset);
            viewmodel.KeepLoggedInDisplayString = PrintScanHub.Properties.Resources.UID_KEEP_ME_LOGGED_IN;
            viewmodel.KeepLoggedIn = PrintScanHub.Properties.Settings.Default.KeepMeLoggedIn;
        }

        private void NavigateWebToAuthorizationURL()
        {
            embeddedWebBrowser.Navigate(
                      viewmodel.NavigateWebToAuthorizationURL(
                                OEM.OEMString.URL_CLOUD_CERTIFICATION,
                                Constants.AUTHENTICATE_CLIENT_ID,
                                OEM.OEMString.AUTHENTICATE_REDIRECT_URI,
                                Constants.AUTHENTICATE_SCOPE,
                                Constants.AUTHENTICATE_REQUEST_URL_FOR_AUTHORIZE,
                                Constants.AUTHENTICATE_REQUEST_URL_FOR_ACCESSTOKEN));
        }

        /// <summary>
        /// The handler is async void, so the try block must cover the awaited call; an exception
        /// escaping it would not reach any caller.
        /// </summary>
        private async void embeddedWebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                var accesstoken = await viewmodel.Navigated(
                                                Constants.AUTHENTICATE_GET_ACCESSTOKEN_HEADER,
                                                Constants.AUTHENTICATE_CLIENT_ASSERTION_TYPE);

                // An empty token means this navigation did not finish the flow, and the window
                // stays open. A null token would throw here and only be logged.
                if (accesstoken.Length > 0)
                {

                    var result = Enum.LIEA_LOGIN_ERROR_CODE.SUCCESS;
                    var authResult = new AuthResult(accesstoken);
                    result = authResult.ValidateAccessToken();
                    // Maps validation results onto login codes: SUCCESS logs on; settings, network
                    // and other errors give LIEA_UNAVAILABLE; a changed authentication method or
                    // an authentication error gives LIEA_ERROR_AUTH; any other value gives
                    // LIEA_ERROR. Every failure logs out first.
                    switch (result)
                    {
                        case Enum.LIEA_LOGIN_ERROR_CODE.SUCCESS:
                            CloudTokenInfo info = authResult.GetToken();
                            DIInstance.CloudAccess.LogOn(info);
                            DIInstance.CloudAccess.LoginErrorCode = LoginErrorCode.LIEA_SUCCESS;
                            break;
                        case Enum.LIEA_LOGIN_ERROR_CODE.SETTINGS_ERROR:
                        case Enum.LIEA_LOGIN_ERROR_CODE.NETWORK_ERROR:
                        case Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR:
                            DIInstance.CloudAccess.LogOut();
                            DIInstance.CloudAccess.LoginErrorCode = LoginErrorCode.LIEA_UNAVAILABLE;
                            break;
                        case Enum.LIEA_LOGIN_ERROR_CODE.LOGIN_AUTHEN_METHOD_CHANGED:
                        case Enum.LIEA_LOGIN_ERROR_CODE.AUTHEN_ERROR:
                            DIInstance.CloudAccess.LogOut();
                            DIInstance.CloudAccess.LoginErrorCode = LoginErrorCode.LIEA_ERROR_AUTH;
                            break;
                        default:
                            DIInstance.CloudAccess.LogOut();
                            DIInstance.CloudAccess.LoginErrorCode = LoginErrorCode.LIEA_ERROR;
                            break;

                    }

                    // Reached for every validation result, failures included, so SaveSettings runs
                    // in all these cases.
                    CloseWindow();
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Copies the checkbox state into the user setting and asks CloudBridgeAccess to persist
        /// the login status. Settings.Save is not called here.
        /// </summary>
        private void SaveSettings()
        {
            PrintScanHub.Properties.Settings.Default.KeepMeLoggedIn = viewmodel.KeepLoggedIn;
            DIInstance.CloudAccess.CloudBridgeAccess.SaveLoginStatus();
        }

        private void embeddedWebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            try
            {
                // GetLeftPart(UriPartial.Path) keeps only scheme, host and path, so the query
                // string is not written to the log.
                Logger.WriteInfo(e.Uri.GetLeftPart(UriPartial.Path));

                // Get returns null when the URI has no error parameter, which the IsNullOrEmpty
                // check handles.
                var error = HttpUtility.ParseQueryString(e.Uri.Query).Get(@"error");
                if (string.IsNullOrEmpty(error) == false && error.Equals(Constants.VALUE_ERROR_SETTINGS) == true)
                {
                    DIInstance.CloudAccess.LogOut();
                    DIInstance.CloudAccess.LoginErrorCode = LoginErrorCode.LIEA_UNAVAILABLE;
                    CloseWindow();
                    return;
                }
                // When the view model reports true for this URI, the browser is collapsed.
                if (viewmodel.Navigating(e.Uri.AbsoluteUri))
                {
                    embeddedWebBrowser.Visibility = System.Windows.Visibility.Collapsed;
                    UpdateLayout();//For refresh(When RequestNavigate)
                }

            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        private void hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // UseShellExecute opens the link in the system's default handler outside this window.
            // Setting Handled stops WPF from navigating the hyperlink itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
