using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.CloudService;
using PrintScanHub.Common;
using PrintScanHub.Controller.DataObject;
using PrintScanHub.Enum;
using PrintScanHub.View.UserControls;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PrintScanHub.View
{
    /// <summary>
    /// Interaction logic for Scan.xaml
    /// </summary>

    public partial class Scan : Page
    {
        /// <summary>
        /// Shared store of unfinished scans; this page saves itself there so a later Scan click for
        /// the same device can resume it.
        /// </summary>
        ScanDataOriginal scanDataOriginal = ScanDataOriginal.CreateInstance();

        /// <summary>
        /// Constructor of Scan
        /// </summary>
        public Scan()
        {
            InitializeComponent();

            if (Constants.IsSupportRTL)
            {
                FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            // The go-back handler is attached on Loaded rather than here, because it is detached
            // on leaving and re-armed for the next load.
            this.Loaded += new System.Windows.RoutedEventHandler(Scan_Loaded);

        }
         void Scan_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            uCtr_Scan.EventActionGoBack += new UserControls.Scan.ActionGoBack(Scan_EventActionGoBack);
            this.Loaded -= new System.Windows.RoutedEventHandler(Scan_Loaded);
        }
        public async Task ReloadScanData()
        {
            await uCtr_Scan.ReloadCloudData();
            return;
        }
        /// <summary>
        /// Request close app
        /// </summary>
        public void RequestCloseApp()
        {
            uCtr_Scan.RequestCloseApp();
        }
       
        /// <summary>
        /// Lock scan data 
        /// </summary>
        /// <param name="isLock"></param>
        public void LockScanData(bool isLock)
        {
            uCtr_Scan.LockScanData(isLock);
        }
        /// <summary>
        /// Come to previous screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Scan_EventActionGoBack(object sender, EventArgs e)
        {

            try
            {
                // Only the first entry for the current device (a USB one by its scanner ID, as the
                // action page looks it up) keeps this page as its backup; with no match nothing is
                // saved and the page is not resumable.
                foreach (StoreScanData storeScanData in scanDataOriginal.ListStoreScanData)
                {
                    if (storeScanData.PhysicalDeviceID.Equals(Device.m_CurrentDevice.PhysicalDeviceID)
                        && (!storeScanData.IsScanUSBType || storeScanData.CurrentScanSettings.ScannerID.Equals(Device.m_CurrentDevice.DeviceId)))
                    {
                        storeScanData.PageScanBackup = this;
                        break;
                    }
                }
                // Detach before navigating so a repeated back event cannot run this twice;
                // Scan_Loaded re-attaches it if the page is shown again.
                uCtr_Scan.EventActionGoBack -= Scan_EventActionGoBack;

                if (SwitchPages.MWindow == null)
                {
                    return;
                }
                //check if we can go back
                if (SwitchPages.MWindow.MainFrame.NavigationService.CanGoBack)
                {
                    //back to menu screen

                    SwitchPages.MWindow.UCtr_Header.Visibility = System.Windows.Visibility.Visible;

                    SwitchPages.MWindow.Template = (ControlTemplate)TryFindResource("WindowTemplateKey");

                    SwitchPages.MWindow.TitleTemplate = (System.Windows.DataTemplate)TryFindResource("ResetPrintScanHubTempleteTitle");

                    SwitchPages.MWindow.Title = Utilities.GetAssemblyAttribute<System.Reflection.AssemblyProductAttribute>(a => a.Product);
                    SwitchPages.MWindow.TitlebarHeight = 20;
                    SwitchPages.mainWindowViewModel.Foreground = Constants.BG_COLOR_BUTTON_ORIGINAL;

                    SwitchPages.MWindow.MainFrame.GoBack();
                    
                    // The overlay is shown only when at least one other window is counted.
                    if (Utilities.CountNumberOfWindow() >= 1)
                    {
                        SwitchPages.MWindow.UpdateLayout();

                        SwitchPages.MWindow.ShowOverlayAsync();
                    }

                    GC.Collect();
                    // Clears the cloud model name so the home screen does not carry this scan's
                    // device over.
                    CloudContext.Current.Settings.ModelName = string.Empty;
                    // Re-arms Scan_Loaded so that resuming this backed-up page hooks the go-back
                    // event again.
                    Loaded += Scan_Loaded;
                }
            }
            catch(Exception ex)
            {
                // Detached on failure as well, so a half-finished back navigation leaves no stale
                // handler.
                uCtr_Scan.EventActionGoBack -= Scan_EventActionGoBack;
                Logger.WriteError(ex);
            }
        }

    }
}
