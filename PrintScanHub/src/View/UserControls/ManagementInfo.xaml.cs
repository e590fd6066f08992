/*
 * Code-behind for the device management view, which shows a print job list and can cancel jobs on
 * the device. The job list's binding updates drive the cancel feature. The cancel button appears
 * only when some listed job carries address info. The first time it appears, the SNMP community,
 * SNMP version and job accessor are set up and the job OIDs are fetched. Selecting a job in the
 * Printing, Queued or Received state arms the cancel button. Cancelling marks the job Deleting,
 * looks up its OID and sends the cancel, then refreshes the list. The Refresh button updates the
 * view model and checks whether the printer driver was removed. An unload during an update sets a
 * flag that suppresses the next communication error message.
 */
using System;
using System.Windows;
using Visibility = System.Windows.Visibility;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.ViewModel;

using PrintScanHub.Common;
using PrintScanHub.Controller;
using PrintScanHub.Controller.Device;
using PrintScanHub.OEM;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// ManagementInfo.xaml 的互動邏輯
    /// </summary>
    public partial class ManagementInfo : UserControl
    {
        /// <summary>
        /// Set by the Unloaded handler when the view model is still UPDATING. The next refresh
        /// reads it to suppress the cannot-communicate warning, then clears it.
        /// </summary>
        bool bCancelDspError = false;
        private ManagementInfoViewModel mgrInfo;
        private String ipAddress = String.Empty;
        private String community = String.Empty;
        /// <summary>
        /// Filled by reference from SetTargerPrinter. It may later be replaced by the SNMP version
        /// of the logical device whose name matches the display name.
        /// </summary>
        private int VersionSNMP = 0;
        /// <summary>
        /// Stays null until InitializeJobCancelCtrl runs. The cancel path uses it only after
        /// isJobCancelVisible is true, and that flag is set only after the initialization.
        /// </summary>
        private PrintJobListMibAccess pjlm = null;
        /// <summary>
        /// True only while the cancel button is shown, meaning the last non-empty list update found
        /// a job with AddressInfo. SelectionChanged ignores selections while it is false.
        /// </summary>
        private bool isJobCancelVisible = false;
        /// <summary>
        /// Item count at the last OID fetch. A larger count on a later update triggers another
        /// fetch.
        /// </summary>
        private int jobCount = 0;
        /// <summary>
        /// Client ID of the last selected job, used to select the same job again after the list is
        /// rebuilt.
        /// </summary>
        private string jobClientID = string.Empty;
        /// <summary>
        /// Set only for a selected job that has an address and is Printing, Queued or Received.
        /// Otherwise it is null, and a click then just disables the button.
        /// </summary>
        private PrintJob cancelJob = null;
        /// <summary>
        /// constructor
        /// </summary>
        public ManagementInfo()
        {
            this.InitializeComponent();
            if (Constants.IsSupportRTL == true)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }

        /// <summary>
        /// InitializeJobCancelCtrl
        /// </summary>
        private void InitializeJobCancelCtrl()
        {
            // Requires the DataContext to be a ManagementInfoViewModel with a TargetDevice,
            // because the next lines dereference both.
            mgrInfo = this.DataContext as ManagementInfoViewModel;

            Connection_Net setup = new Connection_Net();
            ipAddress = mgrInfo.TargetDevice.getIpAddress();
            community = string.Empty;
            var iconUriString = mgrInfo.TargetDevice.iconUri == null ? "" : mgrInfo.TargetDevice.iconUri.ToString();

            // A throwaway print device built from the target's name, icon and port, used only
            // so SetTargerPrinter can fill in community, SNMP version and access type.
            LogicalDevice _tempLIOnCurrentPrinter = new LogicalDevice(DeviceType.PRINT, mgrInfo.DeviceName, iconUriString, mgrInfo.TargetDevice.getPortInfo(), "", "", "");
            // Fills community and VersionSNMP. The access type read just below is the one on the
            // temporary device after this call.
            setup.SetTargerPrinter(_tempLIOnCurrentPrinter, out community, ref VersionSNMP);
            // MIB access uses the base accessor, and every other access type uses the Ex variant.
            if (_tempLIOnCurrentPrinter.AccessDeviceType == AccessDeviceType.MIB)
            {
                pjlm = new PrintJobListMibAccess();
            }
            else
            {
                pjlm = new PrintJobListMibAccessEx();
            }
        }

        /// <summary>
        /// Runs on each JobList binding update. It shows or hides the cancel button, refreshes
        /// the job OIDs when the list grows, and keeps the selected job.
        /// </summary>
        private void JobList_Updated(object sender, DataTransferEventArgs e)
        {
            // An empty list hides the button and clears the flag, so the next non-empty update
            // runs the initialization again.
            if (dtGr_jobList.Items.Count == 0)
            {
                if (isJobCancelVisible == true)
                {
                    isJobCancelVisible = false;
                    btn_Job_Cancel.Visibility = System.Windows.Visibility.Hidden;
                }
                return;
            }
            else
            {
                if (isJobCancelVisible == true)
                {
                    // Fetches OIDs again when the list grew, or when it sits at the 1000-item cap
                    // where it can no longer grow. Example: jobCount 3 and 5 items means a fetch
                    // and jobCount becomes 5. If the list then drops to 4, there is no fetch and
                    // jobCount stays 5.
                    if (jobCount < dtGr_jobList.Items.Count || dtGr_jobList.Items.Count == 1000) // _Max_NumofDisplayingPrintJob
                    {
                        // The returned OID is discarded here; the call is made only for its effect
                        // on the accessor.
                        pjlm.GetJobOid(VersionSNMP, ipAddress, community, string.Empty);
                        jobCount = dtGr_jobList.Items.Count;

                        ManagementInfoViewModel vm = this.DataContext as ManagementInfoViewModel;
                        if (vm != null && vm.TargetDevice != null)
                        {
                            string physicalPrinterName = vm.TargetDevice.DisplayName;
                            Logger.WriteInfo("InitializeJobCancelCtrl displayName : {0}", physicalPrinterName);
                            // When no logical device matches the display name, VersionSNMP keeps
                            // its earlier value. A new value applies only to later SNMP calls.
                            LogicalDevice currentLogicalDevice = vm.TargetDevice.RelatedLogicalDevices.Find(x => x.Name == physicalPrinterName);
                            if (currentLogicalDevice != null)
                            {
                                VersionSNMP = currentLogicalDevice.VersionSNMP;
                            }
                        }
                    }

                    // Selects the remembered job again by client ID. Setting SelectedIndex raises
                    // SelectionChanged, which recomputes cancelJob and the button state.
                    if (string.IsNullOrEmpty(jobClientID) == false)
                    {
                        for (int i = 0; i < dtGr_jobList.Items.Count; i++)
                        {
                            PrintJob pjob = (PrintJob)dtGr_jobList.Items[i];
                            if (jobClientID == pjob.JobClientID)
                            {
                                dtGr_jobList.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Runs on every non-empty update while the button is hidden. A list with no
                    // addressed jobs therefore reads the SNMP settings again each time.
                    InitializeJobCancelCtrl();

                    bool hasaddress = false;
                    for (int i = 0; i < dtGr_jobList.Items.Count; i++)
                    {
                        if (string.IsNullOrEmpty(((PrintJob)dtGr_jobList.Items[i]).AddressInfo) == false)
                        {
                            hasaddress = true;
                            break;
                        }
                    }
                    if (hasaddress == true)
                    {
                        isJobCancelVisible = true;
                        btn_Job_Cancel.Visibility = System.Windows.Visibility.Visible;

                        pjlm.GetJobOid(VersionSNMP, ipAddress, community, string.Empty);
                        jobCount = dtGr_jobList.Items.Count;
                    }
                    else
                    {
                        isJobCancelVisible = false;
                        btn_Job_Cancel.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// UserControl_Loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.DeviceName.Focus();
            // Unloaded is wired here and removes itself when it runs, so it fires once per load.
            this.Unloaded += new RoutedEventHandler(this.UserControl_UnLoaded);

            ManagementInfoViewModel vm = this.DataContext as ManagementInfoViewModel;
            if (vm != null && vm.TargetDevice != null)
            {
                PortInfo pi = vm.TargetDevice.getPortInfo();
                // Hides Refresh when the device has no port, a local port, or a port that prints
                // as blank.
                if (pi == null || pi.Porttype == PortType.LocalPort
                    || string.IsNullOrWhiteSpace(pi.ToString()))
                {
                    btn_Refresh_MI.Visibility = Visibility.Collapsed;
                }

                if (vm.TargetDevice.DeviceFunction == DeviceFunction.SCAN)
                {
                    vm.IconPrint = new BitmapImage(new Uri(OEMString.ICON_SCAN_FUNC));
                }

                // Check if LI supports Eco-Level
                if (Constants.bIsSupportEcoLevelOB)
                {
                    // Make Eco-Level column visible when OB
                    dtGr_jobList.Columns[5].Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // Check if the device supports Eco-Level when OB_OFF
                    var physicalPrinterName = vm.TargetDevice.DisplayName;
                    // Column 5 of the grid is the one whose visibility is set in every branch
                    // here.
                    Logger.WriteInfo("Set EcoLevel Column Visibility start : {0}", physicalPrinterName);
                    LogicalDevice currentLogicalDevice = vm.TargetDevice.RelatedLogicalDevices.Find(x => x.Name == physicalPrinterName);
                    if (currentLogicalDevice != null && currentLogicalDevice.AccessDeviceType == AccessDeviceType.USB)
                    {
                        // Show Eco-Level column for Document devices when OB_OFF
                        dtGr_jobList.Columns[5].Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // Hide Eco-Level column for PJL devices when OB_OFF
                        dtGr_jobList.Columns[5].Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                Logger.WriteInfo("EcoLevel Column Visibility : {0}", dtGr_jobList.Columns[5].Visibility);
            }
            // Removing the handler means focus and column setup run only on the first load of this
            // instance.
            this.Loaded -= new RoutedEventHandler(this.UserControl_Loaded);
        }

        /// <summary>
        /// RefreshButton_Click
        /// </summary>
        private async void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Re-enabled only inside the branch below, after the update finishes.
            btn_Refresh_MI.IsEnabled = false;
            // STACKABLE DEVICE SUPPORT [DUMMY STACK DEVICES]
            if (DummyMethod.IsSupportDummyDevice())
            {
                DummyMethod.CreateInstance();
            }

            ManagementInfoViewModel ManagementInfo = this.DataContext as ManagementInfoViewModel;
            // The foreground update and the checks after it run only when BeforeUpdate returns
            // false.
            if (ManagementInfo.BeforeUpdate() == false)
            {
                await ManagementInfo.UpdateInForeground(ManagementInfo.TargetDevice, true, false);

                Logger.WriteInfo(LogMessage.CLICK_BUTTON_REFRESH);
                
                // REMOVE DRIVER - UPDATE UI AFTER DRIVER IS REMOVED
                MainPageViewModel mainPage = App.MainPageViewModel;
                // Asks the main page's current device whether the printer is still installed.
                // False leads to the return-to-main-view warning.
                var isPrinterInstalled = await mainPage.DeviceListVM.CurrentDevice.CheckRemovePrinter();
                Logger.WriteInfo(LogMessage.END_CHECK_REMOVE_DRIVER, isPrinterInstalled);

                if (isPrinterInstalled == false)
                {
                    // Warns only when the main window exists and its title is empty or contains
                    // the device-management title.
                    if (SwitchPages.MWindow != null && (String.IsNullOrEmpty(SwitchPages.MWindow.Title) || SwitchPages.MWindow.Title.Contains(Properties.Resources.UID_MNG_DEVICE_MANAGEMENT)))
                    {
                        MessageUtils.ShowMessage(new MessageBoxSettings() { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.MSG_RETURN_MAINVIEW_AND_RELOAD_ICON_DEVICE, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                    }
                }
                else if (ManagementInfo.TargetDevice.Printer.IsConnected == false
                    && SwitchPages.MWindow != null && SwitchPages.MWindow.Title.Contains(Properties.Resources.UID_MNG_DEVICE_MANAGEMENT)
                    && bCancelDspError == false)
                {
                    MessageUtils.ShowMessage(new MessageBoxSettings() { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.UID_DSS_CANT_COMMUNICATE_DEVICE, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                }
                // Cleared after one use, so only the refresh that directly follows an unload is
                // silent.
                bCancelDspError = false;
                btn_Refresh_MI.IsEnabled = true;

                btn_Refresh_MI.Focus();
            }

            //Refresh Joblist
            dtGr_jobList.Items.Refresh();
        }

        /// <summary>
        /// UserControl_UnLoaded
        /// </summary>
        private void UserControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            ManagementInfoViewModel ManagementInfo = this.DataContext as ManagementInfoViewModel;
            // when click other printer during update for management tab
           
            if (ManagementInfo.StatusInfoState == StatusInfo_State.UPDATING)
            {
                bCancelDspError = true;
            }

            this.Unloaded -= new RoutedEventHandler(this.UserControl_UnLoaded);
        }

        /// <summary>
        /// Swallows double-clicks on the grid and releases any mouse capture it took.
        /// </summary>
        private void dtGr_jobList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            ((DataGrid)sender).ReleaseMouseCapture();
        }

        private void dtGr_jobList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing until a list update has made the cancel button visible.
            if (isJobCancelVisible == false) return;
            try
            {
                if (dtGr_jobList.SelectedItem != null)
                {
                    PrintJob pj = (PrintJob)dtGr_jobList.SelectedItem;
                    jobClientID = pj.JobClientID;
                    if (!string.IsNullOrEmpty(pj.AddressInfo))
                    {
                        // Only jobs with an address that are Printing, Queued or Received can be
                        // cancelled. Every other case falls through and disarms the button.
                        if (pj.StatusDetail == PrintJobStatusDetail.Printing || pj.StatusDetail == PrintJobStatusDetail.Queued || pj.StatusDetail == PrintJobStatusDetail.Received)
                        {
                            btn_Job_Cancel.IsEnabled = true;
                            cancelJob = pj;

                            return;
                        }
                    }
                }
                btn_Job_Cancel.IsEnabled = false;
                cancelJob = null;
            }
            catch (Exception ex)
            {
                Logger.WriteError(@"dtGr_jobList_SelectionChanged Error: {0}", ex.Message);
            }
        }

        /// <summary>
        /// btn_Job_Cancel_Click
        /// </summary>
        private async void btn_Job_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelJob == null)
            {
                btn_Job_Cancel.IsEnabled = false;
                return;
            }
            // The button and the grid are disabled so a second cancel or a change of selection
            // cannot start while this one runs.
            btn_Job_Cancel.IsEnabled = false;
            dtGr_jobList.IsEnabled = false;
            PrintJob job = cancelJob;
            PrintJobStatusDetail prevStatus = job.StatusDetail;

            try
            {
                // The job is shown as Deleting at once. prevStatus keeps the old state for
                // rollback if the call throws.
                cancelJob.StatusDetail = PrintJobStatusDetail.Deleting;
                dtGr_jobList.Items.Refresh();

                // Resolves the SNMP OID for this job's client ID before sending the cancel.
                string OID = pjlm.GetJobOid(VersionSNMP, ipAddress, community, cancelJob.JobClientID);
                PrintJobStatusDetail result = await pjlm.SetJobCancel(OID, VersionSNMP);
                // The grid is enabled again here on success, or in the catch block after an
                // exception.
                dtGr_jobList.IsEnabled = true;
                // The list is refreshed by hand only when the IsMonitorPrintJob setting is
                // anything other than "On".
                if (Properties.Settings.Default.IsMonitorPrintJob.Equals("On") == false)
                {
                    RefreshButton_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(@"btn_Job_Cancel_Click Error: {0}", ex.Message);
                // Puts back the status shown before the cancel attempt, then refreshes the list.
                job.StatusDetail = prevStatus;
                dtGr_jobList.IsEnabled = true;
                RefreshButton_Click(null, null);
            }
            
        }
    }
}
