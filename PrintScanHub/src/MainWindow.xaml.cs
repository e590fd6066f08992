/*
 * Hosts the application's main shell and drives its start-up and shut-down. The constructor first
 * clears scan data left from an earlier run. It then publishes the window and its view model
 * through the static `SwitchPages` members and navigates the frame to the main page. The closing
 * handler can veto the close while a scan or save is running. Otherwise it unhooks the current
 * page, deletes temporary scan files, persists scan-icon and device data, and shuts the
 * application down only when print-job monitoring is off. `SourceInitialized` merges a normal or
 * high-contrast style and hooks `WndProc`, so the style is merged again whenever the system
 * setting changes. The important-notice menu shows a cancellable progress dialog, awaits the
 * update and reports the device statuses; `IsCancelUpdateImportance` and the static dialog field
 * link these steps.
 */
using DocumentDevicePortalLibrary.ViewModel;
using DocumentDevicePortalLibrary.ViewModel.PullScan;
using Hardcodet.Wpf.TaskbarNotification;
using MahApps.Metro.Controls;
using PrintScanHub.Common;
using PrintScanHub.Controller.ImportantNotice;
using PrintScanHub.Controller.PullScan;
using PrintScanHub.OEM;
using PrintScanHub.Properties;
using PrintScanHub.View;
using PrintScanHub.View.MessageBox;
using PrintScanHub.View.Popup;
using PrintScanHub.View.UserControls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Resources;
using FlowDirection = System.Windows.FlowDirection;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Logger = DocumentDevicePortalLibrary.Common.Logger;
using BackupUtilities = DocumentDevicePortalLibrary.Common.BackupUtilities;
using Scan = PrintScanHub.View.Scan;

namespace PrintScanHub
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Holds the dictionary merged most recently. Each merge creates a new instance and adds it
        /// to `Application.Current.Resources.MergedDictionaries` without removing earlier ones, so
        /// the one added last takes precedence in resource lookups.
        /// </summary>
        private ResourceDictionary myResourceDictionary;
		/// <summary>
		/// Shared scan-data holder: its list is emptied and its image folder deleted both at
		/// start-up and on close.
		/// </summary>
		private Controller.DataObject.ScanDataOriginal scanDataOriginal = Controller.DataObject.ScanDataOriginal.CreateInstance();
        /// <summary>
        /// Also published as `SwitchPages.mainWindowViewModel`, so other classes and
        /// `LockDataWhenLogin` reach this same instance.
        /// </summary>
        public MainWindowViewModel MWindowViewModel;

        /// <summary>
        /// Set to false when the progress dialog opens and to true by its Cancel action; checked
        /// after the update returns or throws, so no result message appears once the user has
        /// cancelled.
        /// </summary>
        private bool IsCancelUpdateImportance = false;

        #region for config bw mode
        private const int RF_TESTMESSAGE = 0xA123;

        /// <summary>
        /// Filled in `MainPage_SourceInitialized`; the hook added through `hsource` stays attached
        /// for the window's lifetime.
        /// </summary>
        private IntPtr hwnd;
        private HwndSource hsource;

        #endregion

        /// <summary>
        /// Static, so the Cancel action and the close helper share one dialog; it is null whenever
        /// no check is running.
        /// </summary>
        public static MessageBoxEx ImportantNoticeProgressBar;
        public MainWindow(MainPageViewModel mainPageViewModel)
        {
            InitializeComponent();

            // The window and both context menus get right-to-left layout; each menu's
            // `FlowDirection` is set explicitly as well.
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = FlowDirection.RightToLeft;

                Ctm_Settings.FlowDirection = FlowDirection.RightToLeft;
                Ctm_About.FlowDirection = FlowDirection.RightToLeft;
            }

            // Removes scan data and files left behind by an earlier session before any page can
            // add new ones; the close handler repeats these three steps.
            scanDataOriginal.ListStoreScanData.Clear();

            Common.Utilities.DeletePDFFileInLeia(AppDataPath.APPDATA_FOLDER_DOC_HUB);
            Common.Utilities.DeleteAllFolder(scanDataOriginal.PathSaveImageWhenScan);

            if (DummyMethod.IsSupportDummyDevice())
            {
                DummyMethod.CreateInstance();
            }

            // Must run before `MainPage` is built, because the `MainPage` constructor reads
            // `SwitchPages.MWindow` to disable the close button while devices load.
            // `TryFindResource` returns null for a missing key, so the casts then store null.
            Common.SwitchPages.MWindow = this;
            Common.SwitchPages.Template = (ControlTemplate)TryFindResource("PrintScanHubWindowTemplateKey");
            Common.SwitchPages.TitleTemplate = (DataTemplate)TryFindResource("PrintScanHubTempleteTitle");

            MWindowViewModel = new MainWindowViewModel(Utilities.GetAssemblyAttribute<AssemblyProductAttribute>(attribute => attribute.Product), DocumentDevicePortalLibrary.Common.Visibility.Visible);
            MWindowViewModel.IsEnableImportantNotice = App.FuncManager.bValidImportantNotice;

            // The login panel is shown only when the variable point equals
            // `Convert.ToString(true)`, which is "True". The comparison is case-sensitive, so
            // "true", an empty string or a missing value all collapse the panel.
            string strLoginValue = string.Empty;
            Common.VariablePointForPackage.GetValue("VP_CloudServiceHubFeature", ref strLoginValue, null);
            if (strLoginValue == Convert.ToString(true))
            {
                UCtr_LoginInfo.Visibility = Visibility.Visible;
            }
            else
            {
                UCtr_LoginInfo.Visibility = Visibility.Collapsed;
            }

            //Register object singleton and then use it at another class
            Common.SwitchPages.mainWindowViewModel = MWindowViewModel;
            MWindowViewModel.Foreground = Constants.BG_COLOR_BUTTON_ORIGINAL;
            // Binding context is set before navigation, so the main page starts with the shell
            // view model in place.
            this.DataContext = MWindowViewModel;
            MWindowViewModel.mainPageVM = mainPageViewModel;
            MainFrame.Navigate(new MainPage(mainPageViewModel));
            this.LocationChanged += MainWindow_LocationChanged;

            this.Closing += MainWindow_Closing;
            // The window icon is loaded from the OEM-specific URI.
            Icon = BitmapFrame.Create(new Uri(OEMString.App_icon));  
        }
        /// <summary>
        /// Re-measures the layout and reapplies the default style every time the window moves.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            this.UpdateLayout();
            this.UpdateDefaultStyle();
        }
        /// <summary>
        /// The guards run in a fixed order: a disabled close button, then an active scan, then an
        /// active save. Each guard can set `e.Cancel` and return before any cleanup runs.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                #region check status cancel in main page
                // The close button is disabled while `MainPage` loads devices and during a cancel
                // or login, so closing is refused silently until it is enabled again.
                if (!Common.SwitchPages.MWindow.IsCloseButtonEnabled)
                {
                    e.Cancel = true; //prevent close app when is cancel scan or login
                    return;
                }
                #endregion

                #region check scaning
                // A false value here means a scan is in progress. Answering No keeps the window
                // open. Answering Yes flags the cancel, tells the Scan page to stop and then
                // continues to the save check instead of returning.
                if (!ScanViewModel.m_ReqCancelScanning)
                {
                    // Attention when press scanning mean when press scanning, user have to wait see result and can't go back another page
                    Utilities.ShowWindowTopmost();
                    var result = MessageUtils.ShowMessage(new MessageBoxSettings()
                    {
                        MessageType = Enum.MSG_TYPE.YES_NO,
                        MessageHeader = Enum.MSG_HEADER.WARNING,
                        MessageContent = Properties.Resources.MSG_SCAN_EXIT_APP_WHILE_SCANING,
                        ShowProcessing = Visibility.Collapsed,
                        ShowIconSource = Visibility.Visible,
                        ParentWindow = Common.SwitchPages.MWindow
                    });

                    if (result == Enum.MSG_RESULT.NO)
                    {
                        e.Cancel = true; //prevent close app when is cancel scan or login
                        return;
                    }
                    //if return result is 'Yes' change status cancel while scanning then navigate Home screen
                    ScanViewModel.m_ReqCancelScanning = true;
                    // The `as` cast yields null when the frame shows a page other than `Scan`, and
                    // `RequestCloseApp` is then skipped.
                    Scan scanView = Common.SwitchPages.MWindow.MainFrame.Content as Scan;
                    if (scanView != null)
                    {
                        scanView.RequestCloseApp();
                    }
                }
                #endregion
                #region check saving
                // While a save runs, the user only gets an OK message and the close is always
                // cancelled; closing succeeds only on a later attempt after the save has finished.
                if (SaveCtrl.IsSaving)
                {
                    Utilities.ShowWindowTopmost();
                    Logger.WriteError("Show message progress when close app when is saving");
                    Boolean isEnableButtonCancel = Utilities.progressDialog.btnRight.IsEnabled;

                    var result = MessageUtils.ShowMessage(new MessageBoxSettings()
                    {
                        MessageType = Enum.MSG_TYPE.OK,
                        MessageHeader = Enum.MSG_HEADER.WARNING,
                        MessageContent = Properties.Resources.UID_SHUTDOWN_APP_WHILE_SAVING,
                        ShowProcessing = Visibility.Collapsed,
                        ShowIconSource = Visibility.Visible,
                        ParentWindow = Common.SwitchPages.MWindow
                    });

                    e.Cancel = true;  //prevent close app when is cancel scanimg or login
                    return;
                }
                #endregion
                #region check is scaning
                // Whichever of the Scan or Management pages is shown has its back-action events
                // detached before the window goes away.
                Scan scan = Common.SwitchPages.MWindow.MainFrame.Content as Scan;
                if (scan != null && scan.uCtr_Scan != null)
                {
                    scan.uCtr_Scan.UnRegisEventActionBack();
                }
                #endregion
                #region check is management
                ManagementWindow managementWindow = Common.SwitchPages.MWindow.MainFrame.Content as ManagementWindow;
                if (managementWindow != null)
                {
                    managementWindow.UnRegisEventActionBack();
                }
                #endregion

                #region delete temporary scan data
                // The same cleanup as at start-up, so no scanned images or PDFs survive the
                // session.
                scanDataOriginal.ListStoreScanData.Clear();

                Utilities.DeletePDFFileInLeia(AppDataPath.APPDATA_FOLDER_DOC_HUB);
                Utilities.DeleteAllFolder(scanDataOriginal.PathSaveImageWhenScan);
                Logger.WriteInfo(LogMessage.PATH_DELETE_FOLDER_IMAGE);
                #endregion

                // Scan-icon data is always saved. Device backups need the whole chain from
                // `App.MainPageViewModel` to `DeviceList` to be non-null; otherwise they are
                // skipped.
                DIInstance.ScanIconSettings.SaveScanIconData();
                if (App.MainPageViewModel != null && App.MainPageViewModel.DeviceListVM != null && App.MainPageViewModel.DeviceListVM.DeviceList != null)
                {
                    BackupUtilities.BackupPhysicalDevice(App.MainPageViewModel.DeviceListVM.DeviceList.Devices);
                    BackupUtilities.BackupDeviceNotifyInfo(App.MainPageViewModel.DeviceListVM.DeviceList.Devices);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the cleanup is only logged; `e.Cancel` stays unset, so the
                // close and the release steps below still go ahead.
                Logger.WriteError(ex);
            }

            #region release main window
            // Clearing the static reference makes `ReloadDataWhenLogin`, `LockDataWhenLogin` and
            // `SetEnableMain` return early from now on.
            Common.SwitchPages.MWindow = null;

            ManagementWindow.IsShowWindow = false;
            #endregion

            #region Terminate only when "Monitor print jobs" is turned off
            // The process ends only when the setting string is exactly "Off" (case-sensitive);
            // with any other value, the window closes but the application keeps running.
            if (Settings.Default.IsMonitorPrintJob.Equals("Off"))
            {
                Application.Current.Shutdown();
            }

            #endregion
        }
        /// <summary>
        /// Keeps keyboard focus on the content frame after a resize or a move.
        /// </summary>
        private void MetroWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MainFrame.Focus();
        }

        private void MetroWindow_LocationChanged(object sender, EventArgs e)
        {
            MainFrame.Focus();
        }

        /// <summary>
        /// Each settings menu item opens its dialog through `SwitchPages.ShowWindowDialog` and
        /// awaits it.
        /// </summary>
        private async void MCI_DeviceMonitoringSettings_OnClick(object sender, RoutedEventArgs e)
        {
            await Common.SwitchPages.ShowWindowDialog(new AppSettings());
        }
        private async void MCI_ImportantNoticeSettings_OnClick(object sender, RoutedEventArgs e)
        {
            await Common.SwitchPages.ShowWindowDialog(new ImportantNoticeSettingsWindow());
        }

        private async void MCI_DDSConnectionMethodSettings_OnClick(object sender, RoutedEventArgs e)
        {
            await Common.SwitchPages.ShowWindowDialog(new DDSConnectionMethod());
        }

        private async void MCI_Version_Click(object sender, RoutedEventArgs e)
        {
            await Common.SwitchPages.ShowWindowDialog(new VersionInfo());
        }

        private void MCI_Readme_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // `UseShellExecute` lets the shell open the readme with the application associated
                // with its file type. A missing file or a missing association throws, and the
                // exception is logged.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Utilities.GetCurrentPathApp(Constants.STR_PATH_README)) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Execute login and return the login status
        /// </summary>
        public async Task<bool> Login()
        {
            // Delegates to the login control and passes its result through unchanged.
            bool isLoginSuccess = await UCtr_LoginInfo.Login();
            return isLoginSuccess;
        }

        /// <summary>
        /// Reload data when login and redirect for referesh
        /// </summary>
        public async Task ReloadDataWhenLogin()
        {
            // The window reference is null once the window has closed; nothing is reloaded then.
            if (Common.SwitchPages.MWindow == null)
            {
                return;
            }

            Scan scanView = Common.SwitchPages.MWindow.MainFrame.Content as Scan;
            if (scanView != null)
            {
                await scanView.ReloadScanData();
            }
        }

        /// <summary>
        /// Lock UI of subpages: Disable operation on subpages
        /// </summary>
        public void LockDataWhenLogin(bool isLock)
        {
            // The view-model flag is updated before the null check, so the main area's enabled
            // state follows `isLock` even after the window has closed.
            Common.SwitchPages.mainWindowViewModel.IsEnableMain = !isLock;
            if (Common.SwitchPages.MWindow == null)
            {
                return;
            }
            Scan scanView = Common.SwitchPages.MWindow.MainFrame.Content as Scan;
            if (scanView != null)
            {
                scanView.LockScanData(isLock);
            }
        }

        /// <summary>
        /// Disable everyting when Login/Signout from Cloud service
        /// </summary>
        public void SetEnableMain(bool isEnable, bool isLoadingListDevice = false)
        {
            try
            {
                if (Common.SwitchPages.MWindow != null)
                {
                    UCtr_LoginInfo.SetEnableMain(isEnable, isLoadingListDevice);
                    // `BeginInvoke` queues the help-icon change on the UI thread and returns at
                    // once, so the icon may change after this method returns. The login control is
                    // updated directly on the calling thread.
                    this.Dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        wp_IconHelp.IsEnabled = isEnable;
                    }));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Opens the About context menu directly below the menu icon image.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Ctm_About.PlacementTarget = img_MenuIcon;
            Ctm_About.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            Ctm_About.IsOpen = true;
        }

        /// <summary>
        /// Opens the Settings context menu directly below the settings icon image.
        /// </summary>
        private void ButtonSetting_Click(object sender, RoutedEventArgs e)
        {
            Ctm_Settings.PlacementTarget = img_MenuSetting;
            Ctm_Settings.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            Ctm_Settings.IsOpen = true;
        }

        #region Events

        /// <summary>
        /// The WndProc.
        /// </summary>
        /// <param name="hwnd">The hwnd<see cref="IntPtr"/>.</param>
        /// <param name="msg">The msg<see cref="int"/>.</param>
        /// <param name="wParam">The wParam<see cref="IntPtr"/>.</param>
        /// <param name="lParam">The lParam<see cref="IntPtr"/>.</param>
        /// <param name="handled">The handled<see cref="bool"/>.</param>
        /// <returns>The <see cref="IntPtr"/>.</returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_SETTINGCHANGE: apply the style that matches the high contrast setting.
            if (0x1A == msg)
            {

                // `handled` is never set, so every message, including this one, still reaches the
                // window's normal handling after the style merge.
                if (SystemParameters.HighContrast)
                {

                    // A fresh dictionary is added on every setting change; because it is the last
                    // one merged, its styles override those merged before it.
                    myResourceDictionary = new ResourceDictionary();

                    myResourceDictionary.Source =
                        new Uri(SwitchResources.HIGHTCONTRAST_STYLE_BLACK, UriKind.Relative);

                    Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary);

                }

                else
                {

                    myResourceDictionary = new ResourceDictionary();

                    myResourceDictionary.Source =
                        new Uri(SwitchResources.NORMAL_STYLE, UriKind.Relative);

                    Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary);

                }

                return IntPtr.Zero;

            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The MainPage_SourceInitialized.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void MainPage_SourceInitialized(object sender, EventArgs e)
        {
            // The window handle exists at this point, so the style is merged before the window
            // first appears and the message hook can be attached.
            try
            {
                // MainWindow before Show Window its resource to set
                if (SystemParameters.HighContrast)
                {

                    myResourceDictionary = new ResourceDictionary();

                    myResourceDictionary.Source =
                        new Uri(SwitchResources.HIGHTCONTRAST_STYLE_BLACK, UriKind.Relative);

                    Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary);

                }
                else
                {

                    myResourceDictionary = new ResourceDictionary();

                    myResourceDictionary.Source =
                        new Uri(SwitchResources.NORMAL_STYLE, UriKind.Relative);

                    Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary);
                }

                // A zero handle is logged and the lines after it still run; any exception they
                // throw is caught and logged below.
                if ((hwnd = new WindowInteropHelper(this).Handle) == IntPtr.Zero)
                {
                    Logger.WriteError("");
                }

                hsource = HwndSource.FromHwnd(hwnd);
                hsource.AddHook(WndProc);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

        }

        /// <summary>
        /// Shows a progress dialog, runs an important-notice update over the current device list
        /// and then reports whether any device needs attention.
        /// </summary>
        async private void MCI_ImportantNotice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This call returns without waiting for the dialog, so the update starts while the
                // dialog is showing.
                ShowCheckImportantNoticeProgressBar();

                await App.FuncManager.importantNoticeMgr.Update(true, App.MainPageViewModel.DeviceListVM.DeviceList);

                // The dialog is closed before the cancel flag is checked, so it disappears whether
                // or not the user cancelled.
                CloseCheckImportantNoticeProgressBar();
                if (IsCancelUpdateImportance) return;

                ObservableCollection<DocumentDevicePortalLibrary.Model.Device.PhysicalDevice> deviceList = App.MainPageViewModel.DeviceListVM.DeviceList.Devices;

                // Any device with status BAD or WARNING selects the "exists" message. With three
                // devices, one of them WARNING, the "exists" message appears; with an empty list,
                // both `Any` calls are false and the "not exist" message appears.
                var isAnyBad = deviceList.Any(x => x.NotifyInfo.NotifyStatus == DocumentDevicePortalLibrary.Model.Device.DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.BAD);
                var isAnyWarning = deviceList.Any(x => x.NotifyInfo.NotifyStatus == DocumentDevicePortalLibrary.Model.Device.DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.WARNING);

                if (isAnyBad || isAnyWarning)
                {
                    MessageUtils.ShowMessage(new MessageBoxSettings()
                    {
                        MessageType = Enum.MSG_TYPE.OK,
                        MessageHeader = Enum.MSG_HEADER.INFO,
                        MessageContent = Properties.Resources.UID_IMPORTANTNOTICE_CHECK_EXIST,
                        ShowProcessing = Visibility.Collapsed,
                        ShowIconSource = Visibility.Visible,
                        ParentWindow = Common.SwitchPages.MWindow
                    });
                }
                else
                {
                    MessageUtils.ShowMessage(new MessageBoxSettings()
                    {
                        MessageType = Enum.MSG_TYPE.OK,
                        MessageHeader = Enum.MSG_HEADER.INFO,
                        MessageContent = Properties.Resources.UID_IMPORTANTNOTICE_CHECK_NOT_EXIST,
                        ShowProcessing = Visibility.Collapsed,
                        ShowIconSource = Visibility.Visible,
                        ParentWindow = Common.SwitchPages.MWindow
                    });
                }
            }
            catch (Exception ex)
            {
                // Closing again is harmless: if the try block already closed the dialog, the field
                // is null and the helper does nothing. No message appears after a user cancel or
                // for a `HandleProxyException`; any other error shows the server-error message.
                CloseCheckImportantNoticeProgressBar();
                Logger.WriteError(Properties.Resources.UID_IMPORTANTNOTICE_CHECK_SERVER_ERROR, ex);
                if (IsCancelUpdateImportance) return;
                if (ex is HandleProxyException)
                {
                    return;
                }
                MessageUtils.ShowMessage(new MessageBoxSettings()
                {
                    MessageType = Enum.MSG_TYPE.OK,
                    MessageHeader = Enum.MSG_HEADER.ERROR,
                    MessageContent = Properties.Resources.UID_IMPORTANTNOTICE_CHECK_SERVER_ERROR,
                    ShowProcessing = Visibility.Collapsed,
                    ShowIconSource = Visibility.Visible,
                    ParentWindow = Common.SwitchPages.MWindow
                });
            }
        }

        /// <summary>
        /// Builds and shows the modal progress dialog whose Cancel button stops the update.
        /// </summary>
        private void ShowCheckImportantNoticeProgressBar()
        {
            // Resets the flag so a cancel from an earlier check does not hide this check's result.
            IsCancelUpdateImportance = false;
            ImportantNoticeProgressBar = new MessageBoxEx(new MessageBoxSettings
            {
                MessageType = Enum.MSG_TYPE.CANCEL,
                MessageHeader = Enum.MSG_HEADER.CUSTOM,
                CustomHeader = Properties.Resources.UID_IMPORTANTNOTICE_CHECK,
                MessageContent = Properties.Resources.UID_IMPORTANTNOTICE_CHECK_GETTING_INFO,
                ShowProcessing = Visibility.Visible,
                ShowIconSource = Visibility.Collapsed,
                ParentWindow = Common.SwitchPages.MWindow,
                isShowProgressBar = true
            });
            // Cancel first changes the dialog text and sets the flag. It asks the manager to
            // cancel only when `CanCancelManulUpdate` allows it; otherwise the update runs to
            // completion and only its result message is suppressed.
            ImportantNoticeProgressBar.actionStop = () =>
            {
                try
                {
                    ImportantNoticeProgressBar.tbMsgContent.Content = Properties.Resources.UID_IMPORTANTNOTICE_CHECK_CANCELING;
                    IsCancelUpdateImportance = true;
                    if (App.FuncManager.importantNoticeMgr.CanCancelManulUpdate)
                    {
                        App.FuncManager.importantNoticeMgr.Cancel();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                }
            };
            ImportantNoticeProgressBar.btnRight.IsEnabled = true;
            // `Task.Run` returns at once, so `ShowDialog`, which blocks until the dialog closes,
            // does not hold up the caller. The dialog itself is still shown on the UI thread.
            Task.Run(() =>
            {
                PrintScanHub.Common.Utilities.RunInUiThreadSync(() =>
                {
                    ImportantNoticeProgressBar.ShowDialog();
                });
            });
        }
        /// <summary>
        /// Closes the dialog on the UI thread and clears the static field, so a second call does
        /// nothing.
        /// </summary>
        private void CloseCheckImportantNoticeProgressBar()
        {
            if (ImportantNoticeProgressBar != null)
            {
                Common.Utilities.RunInUiThreadSync(() =>
                {
                    ImportantNoticeProgressBar.Close();
                    ImportantNoticeProgressBar = null;
                    Logger.WriteInfo("Close dialog progress");
                });
            }
        }

        #endregion
    }
}
