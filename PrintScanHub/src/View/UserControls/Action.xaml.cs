/*
 * Main-screen panel whose buttons open scanning, device management, a message dialog and the cloud
 * service hub for the current device. Each button handler first sets `IsEnableMain` false, then
 * runs its checks and sets it true again before returning. The scan handler resumes a scan page
 * saved in the shared `ScanDataOriginal` list when one exists for the current device. Otherwise it
 * checks the scan driver and probes the connection before opening a new `Scan` page. The
 * management handler checks that the printer is still installed before navigating to a
 * `ManagementWindow` and starting its refresh. It can also be triggered through
 * `Device.EventSwitchManagement`.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;
using PrintScanHub.Controller.DataObject;
using PrintScanHub.Enum;
using Visibility = System.Windows.Visibility;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.ViewModel;
using DocumentDevicePortalLibrary.Model.Device;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// Interaction logic for Action.xaml
    /// </summary>
    public partial class Action : UserControl
    {
        /// <summary>
        /// Shared store from `CreateInstance`; the `Scan` page writes its backup entry here when
        /// the user goes back, and this control reads it to resume.
        /// </summary>
        ScanDataOriginal scanDataOriginal = ScanDataOriginal.CreateInstance();
        /// <summary>
        /// The product name; a main-window title that is empty or contains it is taken as the main
        /// screen, and only then are warnings shown.
        /// </summary>
        string TitleMain = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public Action()
        {
            InitializeComponent();
            if (Constants.IsSupportRTL)
            {
                FlowDirection = FlowDirection.RightToLeft;
            }

            TitleMain = Utilities.GetAssemblyAttribute<System.Reflection.AssemblyProductAttribute>(a => a.Product);
            // Subscribes to the static device event only when `IsNeedRegisEventSwitchManagement`
            // reports it is needed.
            if (Device.IsNeedRegisEventSwitchManagement())
            {
                Device.EventSwitchManagement += Device_EventSwitchManagement;
            }
            btn_DisplayMess.Visibility = Visibility.Hidden;

            // Control CloudService visibility
            var temp = string.Empty;
            VariablePointForPackage.GetValue("VP_CloudServiceHubFeature", ref temp, null);
            // The variable point is read as text and compared with `"True"`, the string form of
            // `true`; any other value, or none, hides the button.
            if(temp == Convert.ToString(true))
            {
                btnCloudService.Visibility = Visibility.Visible;
            }
            else
            {
                btnCloudService.Visibility = Visibility.Hidden;
            }
        }
        private void Device_EventSwitchManagement(object sender, EventArgs e)
        {
            // Runs the same flow as a click; the null arguments are not used by that handler.
            btn_Management_Click(null,null);
        }

        /// <summary>
        /// Click to button Scan
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_Scan_Click(object sender, RoutedEventArgs e)
        {
            Logger.WriteInfo(LogMessage.SCAN_BUTTON_CLICK);
            MainPageViewModel SMViewModel = DataContext as MainPageViewModel;

            // Disable main                        
            SwitchPages.mainWindowViewModel.IsEnableMain = false;
            List<StoreScanData> listPage = new List<StoreScanData>();
            var currentDeviceID = Device.m_CurrentDevice.PhysicalDeviceID;

            // A non-empty physical device ID selects entries with that ID. An empty ID selects USB
            // entries whose scanner ID equals the device's `DeviceId`.
            if (!string.IsNullOrEmpty(currentDeviceID)) // CloudService Flow
            {
                listPage = scanDataOriginal.ListStoreScanData.Where(item => item.PhysicalDeviceID.Equals(currentDeviceID)).ToList();
            }
            else // Local Flow: USB
            {
                listPage = scanDataOriginal.ListStoreScanData.Where(item => item.IsScanUSBType && item.CurrentScanSettings.ScannerID.Equals(Device.m_CurrentDevice.DeviceId)).ToList();
            }

            // The driver check runs only when the current device has a target scanner and a
            // non-empty `DeviceId`.
            if (SMViewModel.DeviceListVM.CurrentDevice != null && SMViewModel.DeviceListVM.CurrentDevice.TargetScanner != null && !String.IsNullOrEmpty(SMViewModel.DeviceListVM.CurrentDevice.DeviceId))
            {
                Logger.WriteInfo(LogMessage.START_CHECK_REMOVE_DRIVER);
                bool isScanDriverInstalled = await DIInstance.ScanManager.CheckRemoveDriver(SMViewModel.DeviceListVM.CurrentDevice.TargetScanner.DeviceId);
                Logger.WriteInfo(LogMessage.END_CHECK_REMOVE_DRIVER, isScanDriverInstalled);
                if (!isScanDriverInstalled)
                {
                    if (SwitchPages.MWindow != null)
                    {
                        // The warning appears only while the main screen title is showing; either
                        // way the main window is re-enabled and the handler stops.
                        if (string.IsNullOrEmpty(SwitchPages.MWindow.Title) || SwitchPages.MWindow.Title.Contains(TitleMain))
                        {
                            MessageUtils.ShowMessage(new MessageBoxSettings
                            {
                                MessageType = PrintScanHub.Enum.MSG_TYPE.OK,
                                MessageHeader = MSG_HEADER.WARNING,
                                MessageContent = PrintScanHub.Properties.Resources.MSG_SCAN_WAS_DELETED,
                                ShowProcessing = Visibility.Collapsed,
                                ShowIconSource = Visibility.Visible,
                                ParentWindow = SwitchPages.MWindow,
                            });
                        }
                    }
                    // enable main
                    SwitchPages.mainWindowViewModel.IsEnableMain = true;
                    return;
                }
            }
            

            // The rest runs at background priority on this control's dispatcher; awaiting it waits
            // until the delegate has finished.
            await Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
            {
                //List item contain page is not backup

                if (listPage != null  && listPage.Count() > 0) // Scaning => switchTo Current Scan page
                {
                    
                    // Only the first matching entry is considered, even if several match.
                    StoreScanData pageScan = listPage.FirstOrDefault();
                    Logger.WriteInfo(LogMessage.ACTION_CHECK_REOPEN_SCAN, pageScan);
                    // A matching entry without a saved page falls through to the connection check
                    // and a new `Scan` page.
                    if (SwitchPages.MWindow != null && pageScan != null && pageScan.PageScanBackup != null)
                    {
                        scanDataOriginal.CurrentStoreScanData = pageScan;
                        // navigate to page scanning
                        SwitchPages.NavigatePage(pageScan.PageScanBackup);
                        // Set title of main window
                            var TitleMain1 = Device.m_CurrentDevice == null ? string.Empty : Device.m_CurrentDevice.TargetScanner.Name;
                            // Wraps the scanner name in left-to-right marks so it keeps its order
                            // in a right-to-left title.
                            if (Constants.IsSupportRTL)
                            {
                                TitleMain1 = '\u200E' + TitleMain1 + '\u200E';
                            }
                            SwitchPages.MWindow.Title = Properties.Resources.UID_SCAN + " " + TitleMain1;
                        // enable main
                        SwitchPages.mainWindowViewModel.IsEnableMain = true;
                        return;
                    }
                }
                
                
               // Check connect device
                SCANERRORCODE currentError = Utilities.ConnectDevice(Device.m_CurrentDevice.TargetScanner.DeviceId);
                // The connection is only a probe: it is closed straight away, and just the
                // returned code is kept.
                Utilities.DisconnectDevice();

                // Any code other than `SCANERRORCODE.WIA` shows a communication warning and stops
                // without opening the scan page.
                if (currentError != SCANERRORCODE.WIA)
                {
                    string strError = string.Empty;
                    // A USB port selects the USB message; every other port type selects the
                    // network message.
                    if (Device.m_CurrentDevice.TargetScanner.Portinfo.Porttype.Equals(PortType.USB))
                    {
                        strError = PrintScanHub.Properties.Resources.MSG_SCAN_COMMUNICATE_USB;
                    }
                    else
                    {
                        strError = PrintScanHub.Properties.Resources.MSG_SCAN_COMMUNICATE_NETWORK;
                    }
                    if (!string.IsNullOrEmpty(strError))
                    {
                        // Shows the warning on the UI thread and blocks until it is dismissed,
                        // before the main window is re-enabled.
                        Utilities.RunInUiThreadSync(() =>
                        {
                            MessageUtils.ShowMessage(new MessageBoxSettings
                            {
                                MessageType = PrintScanHub.Enum.MSG_TYPE.OK,
                                MessageHeader = MSG_HEADER.WARNING,
                                MessageContent = strError,
                                ShowProcessing = Visibility.Collapsed,
                                ShowIconSource = Visibility.Visible,
                                ParentWindow = SwitchPages.MWindow,
                            });
                        });
                    }
                    // enable main
                    SwitchPages.mainWindowViewModel.IsEnableMain = true;
                    return;
                }
                // enable main
                SwitchPages.mainWindowViewModel.IsEnableMain = true;
                // Main is re-enabled first, then a fresh `Scan` page is created and navigated to.
                SwitchPages.NavigatePage(new View.Scan());
            }));
        }

        /// <summary>
        /// Click to button Management
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_Management_Click(object sender, RoutedEventArgs e)
        {
            Logger.WriteInfo(LogMessage.CLICK_BUTTON_MANAGEMENT);
            // Reads the view model from `App` instead of `DataContext`, so the device-event path
            // with null arguments works the same as a click.
            MainPageViewModel MainPageVM = App.MainPageViewModel;

            //Disable main
            SwitchPages.mainWindowViewModel.IsEnableMain = false;

            // Try connect
            bool isPrinterInstalled = await MainPageVM.DeviceListVM.CurrentDevice.CheckRemovePrinter();
            Logger.WriteInfo(LogMessage.END_CHECK_REMOVE_DRIVER, isPrinterInstalled);
            if (isPrinterInstalled)
            {
                // The page is navigated to before `UpdateManagement` starts, and that refresh runs
                // without being awaited.
                ManagementWindow manageWindow = new ManagementWindow(MainPageVM.DeviceListVM.CurrentDevice);
                SwitchPages.NavigatePage(manageWindow);
                manageWindow.UpdateManagement();
            }
            else if (SwitchPages.MWindow != null)
            {
                // When the printer is missing, the reload warning appears only while the main
                // screen title is showing; otherwise nothing is shown.
                if (string.IsNullOrEmpty(SwitchPages.MWindow.Title)|| SwitchPages.MWindow.Title.Contains(TitleMain))
                {
                    MessageUtils.ShowMessage(new MessageBoxSettings
                    {
                        MessageType = PrintScanHub.Enum.MSG_TYPE.OK,
                        MessageHeader = MSG_HEADER.WARNING,
                        MessageContent = PrintScanHub.Properties.Resources.MSG_RELOAD_ICON_DEVICE,
                        ShowProcessing = Visibility.Collapsed,
                        ShowIconSource = Visibility.Visible,
                        ParentWindow = SwitchPages.MWindow,
                    });
                }
            }
            // Reached after either branch, so main is re-enabled whether or not the management
            // page opened.
            Logger.WriteInfo(LogMessage.ENABLE_MAIN);
            //enable main
            SwitchPages.mainWindowViewModel.IsEnableMain = true;
        }

        /// <summary>
        /// Click to button DisplayMess
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_DisplayMess_Click(object sender, RoutedEventArgs e)
        {
            // Awaits the message dialog shown through `SwitchPages`.
            await SwitchPages.ShowWindowDialog(new ShowMessage());
        }

        /// <summary>
        /// Click to button CloudService HUB
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CloudServiceHub_Click(object sender, RoutedEventArgs e)
        {
            MainPageViewModel MainPageVM = App.MainPageViewModel;
            // Becomes true only when `Login` on the main window returns true.
            bool bShowCloudServiceHubWindow = false;
            //Disable main
            SwitchPages.mainWindowViewModel.IsEnableMain = false;
            if (SwitchPages.MWindow != null)
            {
                // Help and close are disabled during login so the window cannot be closed or
                // switched while it runs.
                SwitchPages.MWindow.wp_IconHelp.IsEnabled = false;
                SwitchPages.MWindow.IsCloseButtonEnabled = false;
            }
            try
            {
                if (SwitchPages.MWindow != null)
                {
                    // If login success
                    if (await SwitchPages.MWindow.Login())
                    {
                        bShowCloudServiceHubWindow = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A login exception is only logged; the flag stays false, so no dialog opens.
                Logger.WriteError(ex);
            }
            finally
            {
                if (bShowCloudServiceHubWindow)
                {
                    // The hub dialog opens inside `finally` and is awaited, so main stays disabled
                    // until it closes.
                    await SwitchPages.ShowWindowDialog(new CloudServiceHub());
                }
                SwitchPages.mainWindowViewModel.IsEnableMain = true;
                btnCloudService.Focus();
                if (SwitchPages.MWindow != null)
                {
                    SwitchPages.MWindow.wp_IconHelp.IsEnabled = true;
                    // Close is re-enabled only when the device list status is `Active`; any other
                    // status leaves it disabled.
                    SwitchPages.MWindow.IsCloseButtonEnabled = MainPageVM.DeviceListVM.Status == DeviceList_Status.Active;
                }
            }
        }
    }
}
