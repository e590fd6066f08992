/*
 * Shows the user's cloud sign-in state in a WPF user control and runs the login and logout flows
 * behind its links. The shared state lives in DIInstance.CloudAccess: AccessStatus, UserID,
 * TimeCloudConnected and the cloud service list. The view model reads it, and DisplayUI turns it
 * into the action text and icon. On first load, a kept LOGON status is refreshed through
 * LoginWhenKeepMe. A click on the logout link either logs out and saves that, or runs Login. Login
 * checks the network and proxy, tries a token login, falls back to a login dialog, then calls
 * GetUserInfo. Every path re-enables navigation and ends with DisplayUI, so the view matches the
 * final AccessStatus.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;


using Enum = PrintScanHub.Enum;

namespace PrintScanHub.View.UserControls

{
    using Logger = DocumentDevicePortalLibrary.Common.Logger;
    using Model = DocumentDevicePortalLibrary.Model;

    #region LoginInformation

    public partial class LoginInfomation

    {

        #region Fields

        /// <summary>
        /// Lets EventLoaded do its start-up work only on the first Loaded event, because WPF raises
        /// Loaded again each time the control re-enters the visual tree.
        /// </summary>
        private bool m_IsLoading = true;
        #endregion

        #region Constructors

        public LoginInfomation()

        {

            InitializeComponent();

            if (Constants.IsSupportRTL)

            {

                this.FlowDirection = FlowDirection.RightToLeft;

            }

            // The view model is handed the shared DIInstance.CloudAccess object, whose status and
            // user id DisplayUI later reads through ViewModel.CloudAccess.
            ViewModel = new DocumentDevicePortalLibrary.ViewModel.CloudService.LoginInfoViewModel(DIInstance.CloudAccess);

            ViewModel.SetupCloudURL = Controller.CloudAccess.URLFactory.MakeURLInfo(Controller.CloudAccess.URLFactory.URLKIND.SetupCloud);

            // SignUpURL is read later by ShowMessageError, which opens it when a SETTINGS_ERROR
            // message is confirmed with OK.
            ViewModel.SignUpURL = Controller.CloudAccess.URLFactory.MakeURLInfo(Controller.CloudAccess.URLFactory.URLKIND.SignUp);

            // tb_Logout acts as the master switch: the two-argument SetEnableMain changes its
            // IsEnabled, and this handler copies that value onto both hyperlinks.
            this.tb_Logout.IsEnabledChanged += Tb_Logout_IsEnabledChanged;

            // Assigned after both URLs are set, so the first binding pass already sees them.
            this.DataContext = ViewModel;

            Loaded += EventLoaded;

        }

        #endregion

        #region Properties

        private DocumentDevicePortalLibrary.ViewModel.CloudService.LoginInfoViewModel ViewModel { get; set; }

        /// <summary>
        /// Handles IsEnable of tb_Logout changed
        /// </summary>
        /// <param name="sender">default</param>
        /// <param name="e">default</param>
        private void Tb_Logout_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)

        {

            // BeginInvoke queues the update on the control's dispatcher instead of running it
            // inside the property-change notification.
            try

            {

                //Set enable hyperlink

                Dispatcher.BeginInvoke(new ThreadStart(() =>

                {

                    this.hyp_SetupCloud.IsEnabled = this.tb_Logout.IsEnabled;

                    this.hyp_Logout.IsEnabled = this.tb_Logout.IsEnabled;

                }));

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

            }

        }

        /// <summary>
        /// Enable or Disable main navigation and Display icon loading device
        /// </summary>
        /// <param name="isEnable">Status of main navigation</param>
        /// <param name="isLoadingListDevice">Status of device progress</param>

        public void SetEnableMain(bool isEnable, bool isLoadingListDevice)

        {

            // This overload also drives the device-loading indicator, and it reaches the
            // hyperlinks only indirectly through tb_Logout and Tb_Logout_IsEnabledChanged.
            try

            {

                ViewModel.IsLoadingDevice = isLoadingListDevice;

                ViewModel.IsEnableMain = isEnable;

                Dispatcher.BeginInvoke(new ThreadStart(() =>

                {

                    tb_Logout.IsEnabled = isEnable;

                }));

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

            }

        }

        /// <summary>
        /// Enable or Disable main navigation
        /// </summary>
        /// <param name="isEnable">Status of main navigation</param>
        public void SetEnableMain(bool isEnable)

        {

            // This overload toggles only hyp_Logout; tb_Logout and hyp_SetupCloud keep their
            // state. Login and LoginWhenKeepMe use it to block the logout link while they run.
            try

            {

                ViewModel.IsEnableMain = isEnable;

                Dispatcher.BeginInvoke(new ThreadStart(() =>

                {

                    hyp_Logout.IsEnabled = isEnable;

                }));

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

            }

        }

        /// <summary>
        /// Display UI when status of keepme logged in is Log Off
        /// </summary>

        private void DisplayUIWhenLogOffStatus()

        {

            // Besides its use by DisplayUI, EventLoaded also calls this while the status is still
            // LOGON, so the login presentation shows during the background refresh.
            ViewModel.VisibilityNext = DocumentDevicePortalLibrary.Common.Visibility.Visible;

            ViewModel.Action = Properties.Resources.UID_LOGIN;

            ViewModel.ImageSource = new Uri(OEM.OEMString.ICON_LOGIN_1);

        }

        /// <summary>
        /// Display UI when status of keepme logged in is Log On
        /// </summary>

        private void DisplayUIWhenLogOnStatus()

        {

            ViewModel.VisibilityNext = DocumentDevicePortalLibrary.Common.Visibility.Collapsed;

            ViewModel.Action = Properties.Resources.UID_LOGOUT;

            ViewModel.ImageSource = new Uri(OEM.OEMString.ICON_OUT_1);

        }

        /// <summary>
        /// Display UI
        /// </summary>
        private void DisplayUI()

        {

            // Every status other than LOGOFF, including INITERROR, gets the logout presentation,
            // so a failed refresh still offers a logout action.
            ViewModel.UserId = ViewModel.CloudAccess.UserID;

            if (ViewModel.CloudAccess.AccessStatus == Model.CloudService.CloudAccess.ACCESS_STATUS.LOGOFF)

            {

                DisplayUIWhenLogOffStatus();

            }

            else

            {

                DisplayUIWhenLogOnStatus();

            }

        }

        #endregion

        #region Login

        /// <summary>
        /// Handing Loging to Cloud Server
        /// </summary>
        /// <returns>Login page info</returns>
        public async Task<bool> Login()

        {

            // The close button stays disabled for the whole login. The finally block turns it back
            // on only when the device list has reached DeviceList_Status.End.
            Common.SwitchPages.MWindow.IsCloseButtonEnabled = false;

            var proxyStt = default(Model.Device.SERVERSTATUS);

            // Starting at CANCEL means a path that never assigns a code ends without any message
            // box. A proxy status other than OK or PROXY_AUTHO_FAIL is one such path.
            var errorCode = Enum.LIEA_LOGIN_ERROR_CODE.CANCEL;

            string errorMessage = string.Empty;

            var isRelogin = false;

            bool isSuccess = false;

            try

            {

                SetEnableMain(false);

                SetEnableButtonBack(false);

                if (NetworkInterface.GetIsNetworkAvailable())

                {

                    proxyStt = await new Controller.CloudAccess.ProxyUtility().CheckProxyFromServer(OEM.OEMString.URL_CLOUD);

                    Logger.WriteInfo(LogMessage.RESULT_CHECK_PROXY_LEIA, proxyStt);

                    // PROXY_AUTHO_FAIL is accepted here as well as OK, unlike LoginWhenKeepMe,
                    // which accepts only OK.
                    if (proxyStt == Model.Device.SERVERSTATUS.OK || proxyStt == Model.Device.SERVERSTATUS.PROXY_AUTHO_FAIL)

                    {

                        // Stored proxy credentials are handed to the bridge only when both the
                        // user name and the password are non-empty.
                        if (!String.IsNullOrEmpty(DocumentDevicePortalLibrary.Entities.Proxy.Instance.UserName) && !String.IsNullOrEmpty(DocumentDevicePortalLibrary.Entities.Proxy.Instance.PassWord))

                        {

                            DIInstance.CloudAccess.CloudBridgeAccess.SetProxyInfo(DocumentDevicePortalLibrary.Entities.Proxy.Instance.UserName, DocumentDevicePortalLibrary.Entities.Proxy.Instance.PassWord);

                        }

                        Logger.WriteInfo(LogMessage.START_LOGIN, DIInstance.CloudAccess.AccessStatus, DIInstance.CloudAccess.TimeCloudConnected);

                        // When IsLeiaValid is set, an existing token is tried first. A missing
                        // token, or a REFRESH_TOKEN_FAILD result, leads to the login dialog. When
                        // IsLeiaValid is not set, the code goes straight to the relogin attempt
                        // below.
                        if (DIInstance.CloudBridgeSwitcher.IsLeiaValid)

                        {

                            bool hasToken = DIInstance.CloudAccess.CloudBridgeAccess.HasToken();

                            if (hasToken)

                            {

                                try

                                {

                                    var loginResult = await LoginLeia();

                                    errorCode = GetError(loginResult, out errorMessage);

                                    if (errorCode == Enum.LIEA_LOGIN_ERROR_CODE.SUCCESS)

                                    {

                                        // HasKeepData is set only when the token login succeeds;
                                        // the dialog path below clears it.
                                        DIInstance.CloudAccess.HasKeepData = true;

                                    }

                                    Logger.WriteInfo(LogMessage.ACCESS_LEIA, errorCode);

                                }

                                catch (WebException ex)

                                {

                                    Logger.WriteError(ex);

                                    errorCode = Enum.LIEA_LOGIN_ERROR_CODE.AUTHEN_ERROR;

                                }

                                catch (Controller.CloudAccess.LeiaException ex)

                                {

                                    Logger.WriteError(ex);

                                    // The service code is mapped first, but if the network has
                                    // dropped by then, NETWORK_ERROR wins so the user sees the
                                    // connectivity message.
                                    errorCode = SwitchErrorCode(ex.ErrorCode);

                                    if (NetworkInterface.GetIsNetworkAvailable() == false)

                                    {

                                        errorCode = Enum.LIEA_LOGIN_ERROR_CODE.NETWORK_ERROR;

                                    }

                                }

                                catch (HttpRequestException ex)

                                {

                                    Logger.WriteError(ex);

                                    errorCode = Enum.LIEA_LOGIN_ERROR_CODE.AUTHEN_ERROR;

                                }

                            }

                            // Any other failure from the token attempt, such as NETWORK_ERROR or
                            // AUTHEN_ERROR, skips the dialog and keeps that code for the final
                            // message.
                            if (!hasToken || errorCode == Enum.LIEA_LOGIN_ERROR_CODE.REFRESH_TOKEN_FAILD)

                            {

                                DIInstance.CloudAccess.HasKeepData = false;

                                // The local session is cleared before the dialog opens, so a token
                                // seen after the dialog closes can only come from the dialog.
                                DIInstance.CloudAccess.LogOut();

                                await PrintScanHub.Common.SwitchPages.ShowWindowDialog(new CloudBridgeLoginWindow());

                                if (DIInstance.CloudAccess.CloudBridgeAccess.HasToken())

                                {

                                    isRelogin = true;

                                }

                                else

                                {

                                    // With no token after the dialog, the cloud access object's
                                    // own login error code is cast numerically into
                                    // LIEA_LOGIN_ERROR_CODE and becomes the code reported.
                                    errorCode = (Enum.LIEA_LOGIN_ERROR_CODE)DIInstance.CloudAccess.LoginErrorCode;

                                    Logger.WriteInfo(LogMessage.GET_ACCESS_TOKEN, errorCode);

                                }

                            }

                        }

                        else

                        {

                            isRelogin = true;

                        }

                        if (isRelogin)

                        {

                            try

                            {

                                // Runs after the dialog produced a token, or directly when
                                // IsLeiaValid is false.
                                var relogin = await LoginLeia();

                                errorCode = GetError(relogin, out errorMessage);

                                Logger.WriteInfo(LogMessage.RE_ACCESS_LEIA, errorCode);

                            }

                            catch (WebException ex)

                            {

                                Logger.WriteError(ex);

                                errorCode = Enum.LIEA_LOGIN_ERROR_CODE.AUTHEN_ERROR;

                            }

                            catch (Controller.CloudAccess.LeiaException ex)

                            {

                                Logger.WriteError(ex);

                                // Unlike the first attempt, a LeiaException here is not mapped. It
                                // reaches the outer catch, which reports OTHER_ERROR.
                                throw ex;

                            }

                            catch (HttpRequestException ex)

                            {

                                Logger.WriteError(ex);

                                errorCode = Enum.LIEA_LOGIN_ERROR_CODE.AUTHEN_ERROR;

                            }

                        }

                        // On SUCCESS, GetUserInfo decides between LOGON and INITERROR. On a real
                        // failure, a status still left at LOGON is downgraded to INITERROR. CANCEL
                        // leaves the status alone.
                        if (errorCode == Enum.LIEA_LOGIN_ERROR_CODE.SUCCESS)

                        {

                            await GetUserInfo();

                        }

                        else if (errorCode != Enum.LIEA_LOGIN_ERROR_CODE.CANCEL && DIInstance.CloudAccess.AccessStatus == Model.CloudService.CloudAccess.ACCESS_STATUS.LOGON)

                        {

                            SetUserIdWhenInitErrorStatus();

                        }

                        // The result comes from the final AccessStatus, not from errorCode. For
                        // example, SUCCESS followed by a failing GetUserInfo leaves INITERROR, so
                        // false is returned.
                        if (DIInstance.CloudAccess.AccessStatus == Model.CloudService.CloudAccess.ACCESS_STATUS.LOGON)

                        {

                            isSuccess = true;

                        }

                    }

                }

                else

                {

                    errorCode = Enum.LIEA_LOGIN_ERROR_CODE.NETWORK_ERROR;

                }

                // The finally block still runs before the caller sees this value, so the UI is
                // restored whichever branch returns.
                return isSuccess;

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

                // Setting OTHER_ERROR makes the finally block show the unexpected-error message
                // for any exception not handled above.
                errorCode = Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR;

                return isSuccess;

            }

            finally

            {

                Logger.WriteInfo(LogMessage.OPEN_CLOUD, isSuccess, errorCode);

                // Every code except CANCEL goes to ShowMessageError. SUCCESS produces no box there
                // because it has no message text, unless the network is down at that moment.
                if (errorCode != Enum.LIEA_LOGIN_ERROR_CODE.CANCEL)

                {

                    ShowMessageError(errorCode);

                }

                SetEnableMain(true);

                SetEnableButtonBack(true);

                if (Common.SwitchPages.MWindow != null)

                {

                    var MainPageViewModel = App.MainPageViewModel;

                    if (MainPageViewModel != null && MainPageViewModel.DeviceListVM != null)

                    {

                        Common.SwitchPages.MWindow.IsCloseButtonEnabled = (MainPageViewModel.DeviceListVM.Status == Model.Device.DeviceList_Status.End);

                    }

                }

                // Runs last, so the action text, icon and user id match the status left by the
                // steps above.
                DisplayUI();

            }

        }

        /// <summary>
        /// Guards against PreviousButton.ButtonBack being null, which happens when no back button
        /// has been assigned.
        /// </summary>
        private void SetEnableButtonBack(bool flag)

        {

            if (PreviousButton.ButtonBack != null)

            {

                PreviousButton.ButtonBack.IsEnabled = flag;

            }

        }

        /// <summary>
        /// A successful result gives SUCCESS. Otherwise Common.Utilities.GetLeiaErrorCode extracts
        /// the service error code and SwitchErrorCode maps it. The out message is set to empty
        /// here.
        /// </summary>
        private Enum.LIEA_LOGIN_ERROR_CODE GetError(Model.CloudService.CloudResult<object> resultLogin, out string errorMesssage)

        {

            Enum.LIEA_LOGIN_ERROR_CODE errorCode = Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR;

            errorMesssage = string.Empty;

            if (resultLogin.IsSuccess)

            {

                errorCode = Enum.LIEA_LOGIN_ERROR_CODE.SUCCESS;

            }

            else

            {

                string message = string.Empty;

                Enum.LIEA_ERROR_CODE leiaErrorCode = Common.Utilities.GetLeiaErrorCode(resultLogin, out message);

                errorCode = SwitchErrorCode(leiaErrorCode);

            }

            return errorCode;

        }

        /// <summary>
        /// Only three service codes keep their meaning; everything else becomes OTHER_ERROR. For
        /// example, REFRESH_TOKEN_FAILD maps to the login code of the same name, which is what
        /// makes Login fall back to the login dialog.
        /// </summary>
        private Enum.LIEA_LOGIN_ERROR_CODE SwitchErrorCode(Enum.LIEA_ERROR_CODE leiaErrorCode)

        {

            Enum.LIEA_LOGIN_ERROR_CODE errorCode = Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR;

            switch (leiaErrorCode)

            {

                case Enum.LIEA_ERROR_CODE.NETWORK_ERROR:

                    errorCode = Enum.LIEA_LOGIN_ERROR_CODE.NETWORK_ERROR;

                    break;

                case Enum.LIEA_ERROR_CODE.ERRORS_FROM_SERVICE:

                    errorCode = Enum.LIEA_LOGIN_ERROR_CODE.ERRORS_FROM_SERVICE;

                    break;

                case Enum.LIEA_ERROR_CODE.REFRESH_TOKEN_FAILD:

                    errorCode = Enum.LIEA_LOGIN_ERROR_CODE.REFRESH_TOKEN_FAILD;

                    break;

                default:

                    errorCode = Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR;

                    break;

            }

            return errorCode;

        }

        /// <summary>
        /// Refreshes a kept LOGON session at start-up without calling LoginAsync; it only re-reads
        /// the user name and services. Main-window data stays locked until the finally block. Every
        /// failure, whether no network, a non-OK proxy or an exception, ends in INITERROR through
        /// SetUserIdWhenInitErrorStatus, and no message box is shown.
        /// </summary>
        public async Task LoginWhenKeepMe()

        {

            var proxyStt = default(Model.Device.SERVERSTATUS);

            try

            {

                if (Common.SwitchPages.MWindow != null)

                {

                    Common.SwitchPages.MWindow.LockDataWhenLogin(true);

                }

                SetEnableMain(false);

                if (NetworkInterface.GetIsNetworkAvailable())

                {

                    proxyStt = await new Controller.CloudAccess.ProxyUtility().CheckProxyFromServer(OEM.OEMString.URL_CLOUD);

                    Logger.WriteInfo(LogMessage.RESULT_CHECK_PROXY_LEIA, proxyStt);

                    // Only OK continues here. PROXY_AUTHO_FAIL, which Login accepts, falls to the
                    // INITERROR branch.
                    if (proxyStt == Model.Device.SERVERSTATUS.OK)

                    {

                        if (!String.IsNullOrEmpty(DocumentDevicePortalLibrary.Entities.Proxy.Instance.UserName) && !String.IsNullOrEmpty(DocumentDevicePortalLibrary.Entities.Proxy.Instance.PassWord))

                        {

                            DIInstance.CloudAccess.CloudBridgeAccess.SetProxyInfo(DocumentDevicePortalLibrary.Entities.Proxy.Instance.UserName, DocumentDevicePortalLibrary.Entities.Proxy.Instance.PassWord);

                        }

                        Logger.WriteInfo(LogMessage.START_LOGIN, DIInstance.CloudAccess.AccessStatus, DIInstance.CloudAccess.TimeCloudConnected);

                        await GetUserInfo();

                    }

                    else

                    {

                        SetUserIdWhenInitErrorStatus();

                    }

                }

                else

                {

                    SetUserIdWhenInitErrorStatus();

                }

            }

            catch (Controller.CloudAccess.LeiaException ex)

            {

                Logger.WriteError(ex);

                SetUserIdWhenInitErrorStatus(); ;

            }

            catch (WebException ex)

            {

                Logger.WriteError(ex);

                SetUserIdWhenInitErrorStatus();

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

                SetUserIdWhenInitErrorStatus();

            }

            finally

            {

                if (Common.SwitchPages.MWindow != null)

                {

                    Common.SwitchPages.MWindow.LockDataWhenLogin(false);

                }

                // The one-argument SetEnableMain re-enables the logout link. DisplayUI then shows
                // the logout presentation for both LOGON and INITERROR.
                SetEnableMain(true);

                DisplayUI();

            }

        }

        /// <summary>
        /// Marks the session as failed: UserID gets the placeholder resource text, the status
        /// becomes INITERROR and the connection time is cleared. DisplayUI therefore shows the
        /// logout action, not login.
        /// </summary>
        private void SetUserIdWhenInitErrorStatus()

        {

            Logger.WriteInfo(LogMessage.SET_USERID);

            ViewModel.CloudAccess.UserID = Properties.Resources.UID_LOGGIN_IN;

            DIInstance.CloudAccess.AccessStatus = Model.CloudService.CloudAccess.ACCESS_STATUS.INITERROR;

            DIInstance.CloudAccess.TimeCloudConnected = null;

        }

        /// <summary>
        /// LOGON and the connection time are written only after the display name and the services
        /// have both been read. If the services call throws, the catch replaces the display name
        /// already stored with the INITERROR placeholder.
        /// </summary>
        private async Task GetUserInfo()

        {

            try

            {

                // A fresh token source is made for each call; nothing here ever cancels it.
                var cancellationToken = new CancellationTokenSource();

                var resulttUserInfo = await DIInstance.CloudBridgeSwitcher.CloudBridgeAccess.GetDislayUserName(cancellationToken);

                if (resulttUserInfo.IsSuccess)

                {

                    ViewModel.CloudAccess.UserID = (await resulttUserInfo.ReadObject()).DisplayName;

                    Logger.WriteInfo(LogMessage.GET_USERID, true, ViewModel.CloudAccess.UserID);

                    var resultCloudServices = await DIInstance.CloudAccess.CloudBridgeAccess.GetServicesAsync(cancellationToken);

                    Model.CloudService.CloudContext.Current.Services = await resultCloudServices.ReadObject();

                    // The list is cleared before refilling, so repeated logins never accumulate
                    // duplicate service entries.
                    DIInstance.CloudAccess.ListCloudService.Clear();

                    // A null service collection leaves the list empty, but the login still counts
                    // as LOGON.
                    if (Model.CloudService.CloudContext.Current.Services.Services != null)

                    {

                        foreach (var service in Model.CloudService.CloudContext.Current.Services.Services)

                        {

                            DIInstance.CloudAccess.ListCloudService.Add(new DocumentDevicePortalLibrary.Entities.CloudService(service.Clone()));

                        }

                    }

                    DIInstance.CloudAccess.TimeCloudConnected = DateTime.Now;

                    DIInstance.CloudAccess.AccessStatus = Model.CloudService.CloudAccess.ACCESS_STATUS.LOGON;

                }

                else

                {

                    Logger.WriteInfo(LogMessage.GET_USERID, false, string.Empty);

                    ViewModel.CloudAccess.UserID = Properties.Resources.UID_LOGGIN_IN;

                    DIInstance.CloudAccess.AccessStatus = Model.CloudService.CloudAccess.ACCESS_STATUS.INITERROR;

                    DIInstance.CloudAccess.TimeCloudConnected = null;

                }

            }

            catch (WebException ex)

            {

                Logger.WriteError(ex);

                SetUserIdWhenInitErrorStatus();

            }

            catch (HttpRequestException ex)

            {

                Logger.WriteError(ex);

                SetUserIdWhenInitErrorStatus();

            }

            catch (Controller.CloudAccess.LeiaException ex)

            {

                Logger.WriteError(ex);

                SetUserIdWhenInitErrorStatus();

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

                SetUserIdWhenInitErrorStatus();

            }

        }

        /// <summary>
        /// Exceptions from LoginAsync are not caught here. Each caller has its own WebException,
        /// LeiaException and HttpRequestException handling.
        /// </summary>
        private async Task<Model.CloudService.CloudResult<object>> LoginLeia()

        {

            var cancellationToken = new CancellationTokenSource();

            var resultLogin = await DIInstance.CloudAccess.CloudBridgeAccess.LoginAsync(Model.CloudService.CloudContext.Current.Settings.BaseClouldPath, cancellationToken);

            return resultLogin;

        }

        private void ShowMessageError(Enum.LIEA_LOGIN_ERROR_CODE errorCode, string errorMessage = "")

        {

            try

            {

                string content = string.Empty;

                // Loss of network overrides whatever code was passed in, so the user always sees
                // the network message in that case.
                if (NetworkInterface.GetIsNetworkAvailable() == false)

                {

                    Logger.WriteInfo(LogMessage.CLOUD_IS_NETWORK_AVAILABLE, false);

                    errorCode = Enum.LIEA_LOGIN_ERROR_CODE.NETWORK_ERROR;

                }

                // SUCCESS, CANCEL, REFRESH_TOKEN_FAILD and any other code without a case leave
                // content empty, and the check below then shows nothing.
                switch (errorCode)

                {

                    case Enum.LIEA_LOGIN_ERROR_CODE.AUTHEN_ERROR:

                        content = Properties.Resources.UID_LOGIN_USER_PASS_FAILD;

                        break;

                    case Enum.LIEA_LOGIN_ERROR_CODE.NETWORK_ERROR:

                        content = Properties.Resources.UID_NETWORK_ERROR;

                        break;

                    case Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR:

                        content = Properties.Resources.MSG_UNEXPECTED_ERROR;

                        break;

                    case Enum.LIEA_LOGIN_ERROR_CODE.ERRORS_FROM_SERVICE:

                        {

                            if (!string.IsNullOrEmpty(errorMessage))

                            {

                                content = errorMessage;

                            }

                            else

                            {

                                content = Properties.Resources.MSG_UNEXPECTED_ERROR;

                            }

                        }

                        break;

                    case Enum.LIEA_LOGIN_ERROR_CODE.SETTINGS_ERROR:

                        content = Properties.Resources.UID_LOGIN_ACCOUNT_NOT_REG_CLOUD;

                        break;

                    case Enum.LIEA_LOGIN_ERROR_CODE.LOGIN_AUTHEN_METHOD_CHANGED:

                        content = Properties.Resources.UID_LOGIN_AUTHEN_METHOD_CHANGED;

                        break;

                }

                if (!string.IsNullOrEmpty(content))

                {

                    Common.Utilities.RunInUiThreadSync(() =>

                    {

                        try

                        {

                            // SETTINGS_ERROR gets OK and Cancel buttons, while every other message
                            // has only OK.
                            var resultMsg = Common.MessageUtils.ShowMessage(new Common.MessageBoxSettings()

                            {

                                MessageType = (errorCode == Enum.LIEA_LOGIN_ERROR_CODE.SETTINGS_ERROR) ? Enum.MSG_TYPE.OK_Cancel : Enum.MSG_TYPE.OK,

                                MessageHeader = Enum.MSG_HEADER.WARNING,

                                MessageContent = content,

                                ShowProcessing = Visibility.Collapsed,

                                ShowIconSource = Visibility.Visible,

                                ParentWindow = Common.SwitchPages.MWindow

                            });

                            if (errorCode == Enum.LIEA_LOGIN_ERROR_CODE.SETTINGS_ERROR && resultMsg == Enum.MSG_RESULT.OK)

                            {

                                // UseShellExecute opens the sign-up URL in the system's default
                                // handler instead of treating it as an executable path.
                                Process.Start(new ProcessStartInfo(ViewModel.SignUpURL.URL) { UseShellExecute = true });

                            }

                        }

                        catch (Exception ex)

                        {

                            Logger.WriteError(ex);

                        }

                    });

                }

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

            }

        }

        /// <summary>
        /// async void because it is an event handler. An exception escaping LoginWhenKeepMe would
        /// go unobserved, but that method catches its own errors.
        /// </summary>
        private async void EventLoaded(object sender, RoutedEventArgs e)

        {

            if (m_IsLoading)

            {

                m_IsLoading = false;

                // A kept LOGON status is not trusted as-is. The login presentation is shown while
                // LoginWhenKeepMe re-validates, and its closing DisplayUI settles the final view.
                if (ViewModel.CloudAccess.AccessStatus == Model.CloudService.CloudAccess.ACCESS_STATUS.LOGON)

                {

                    DisplayUIWhenLogOffStatus();

                    await LoginWhenKeepMe();

                }

                else

                {

                    DisplayUI();

                }

            }

        }

        /// <summary>
        /// One link does both jobs according to the current status. Any status that is not LOGOFF,
        /// INITERROR included, means log out; LOGOFF means log in.
        /// </summary>
        private async void tb_Logout_MouseDown(object sender, RequestNavigateEventArgs e)

        {

            try

            {

                // Ignores clicks while the link is disabled, for example during Login, and when no
                // main window exists to lock or reload.
                if (this.hyp_Logout.IsEnabled == false || Common.SwitchPages.MWindow == null)

                {

                    return;

                }

                // Disabled before any await to block a second click while the work runs; the
                // finally block enables it again on every path.
                this.hyp_Logout.IsEnabled = false;

                if (ViewModel.CloudAccess.AccessStatus != Model.CloudService.CloudAccess.ACCESS_STATUS.LOGOFF)

                {

                    DIInstance.CloudAccess.HasKeepData = false;

                    ViewModel.CloudAccess.LogOut();

                    // Turning off KeepMeLoggedIn and saving the login status stops the next
                    // start-up from treating the session as kept.
                    Properties.Settings.Default.KeepMeLoggedIn = false;

                    DIInstance.CloudAccess.CloudBridgeAccess.SaveLoginStatus();

                    DisplayUI();

                }

                else

                {

                    // Main-window data stays locked only for the length of Login, then is reloaded
                    // below in both the logout and login cases.
                    Common.SwitchPages.MWindow.LockDataWhenLogin(true);

                    await Login();

                    Common.SwitchPages.MWindow.LockDataWhenLogin(false);

                }

                await Common.SwitchPages.MWindow.ReloadDataWhenLogin();

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

            }

            finally

            {

                this.hyp_Logout.IsEnabled = true;

            }

        }

        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)

        {

            try

            {

                // Opens the hyperlink target through the shell. Setting Handled stops WPF from
                // also trying to navigate the control itself.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });

                e.Handled = true;

            }

            catch (Exception ex)

            {

                Logger.WriteError(ex);

            }

        }

        #endregion Login

    }

    #endregion

}
