/*
 * Runs the scan page for one scanner. It loads the stored settings for the current device, starts
 * scanning on a background thread and collects scanned pages into thumbnail and preview lists. It
 * also lets the user crop, rotate or flip a page, and saves the pages to a local folder or a cloud
 * destination. Scanner events are marshalled through the Dispatcher before they touch
 * ScanViewModel.ListImage and ListImgInfoOriginal, the clone list that Cancel Edit restores from.
 * Crop state lives in m_WidthCrop, m_HeightCrop, m_Rect and the Cropping adorner in
 * m_ScanCropping, and pending crops and rotations are written to the image file before a page
 * switch, an expander change or a save. Scan_Loaded attaches the back, key and scanner events when
 * the page loads, and the back-navigation paths detach them and re-subscribe Loaded so the next
 * visit attaches them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using Visibility = System.Windows.Visibility;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.PullScan;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.ViewModel.PullScan;
using PrintScanHub.Common;
using PrintScanHub.Controller.CloudAccess;
using PrintScanHub.Controller.DataObject;
using PrintScanHub.Controller.PullScan;
using PrintScanHub.Controller.PullScan.Crop;
using PrintScanHub.Properties;
using Media = System.Windows.Media;
using System.Drawing;
using System.IO;
using Forms = System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using System.Net.NetworkInformation;
using System.Threading;
using MahApps.Metro.Controls;

namespace PrintScanHub.View.UserControls
{
	/// <summary>
	/// Interaction logic for Scan.xaml
	/// </summary>
	public partial class Scan : UserControl, IDisposable
	{
        /// <summary>
        /// Signature of EventActionGoBack, which RegisEventLoaded raises with a null sender and
        /// null arguments when the page is being left through the back action.
        /// </summary>
        public delegate void ActionGoBack(object sender, EventArgs e);
        public event ActionGoBack EventActionGoBack;
        /// <summary>
        /// Device ID of the scanner in use. ChangeScanSettings replaces it when another scanner
        /// icon is picked and puts the old value back when the new scanner's settings can't be
        /// read.
        /// </summary>
        private string m_DeviceID = string.Empty;
        /// <summary>
        /// Working folder for scanned page files, built in the constructor from the physical device
        /// ID, or from the scanner ID when that is empty. ResetResource and btn_restore_Click
        /// delete its files.
        /// </summary>
        private string m_FolderScanImage = string.Empty;
        /// <summary>
        /// Physical device ID of the current device, used to find its StoreScanData record in
        /// scanDataOriginal and to set its default scan icon data.
        /// </summary>
        private string m_PhysicalDeviceID = string.Empty;
        /// <summary>
        /// Crop width in image pixels, not preview pixels. AddCropLayout clamps it between 305 and
        /// the image width, M_ScanCropping_CropChanged recomputes it from the adorner, and 0 means
        /// no crop size has been set yet.
        /// </summary>
        private double m_WidthCrop = 0;
        /// <summary>
        /// Crop height in image pixels. It is clamped the same way as m_WidthCrop, but with 304 as
        /// the lower bound.
        /// </summary>
        private double m_HeightCrop = 0;
        /// <summary>
        /// Crop adorner attached to img_Preview; it is null whenever no crop overlay is shown, so
        /// every use below checks it first.
        /// </summary>
        private Cropping m_ScanCropping = null;
       
        /// <summary>
        /// Resolution of page 1 of the last scan, taken when that page arrives.
        /// CalcDocumentSizeCrop uses it to turn pixel sizes into inches.
        /// </summary>
        private int m_Resolution = 0;
        /// <summary>
        /// True only after the last save returned SAVE_SCAN_SUCCESS. While it is false, a rescan
        /// asks for confirmation first (IsNeedWarningRescanMessage).
        /// </summary>
        private bool m_IsSaved = false;
        private string m_EditFilePath = string.Empty;
        /// <summary>
        /// Element the crop adorner is attached to, set to img_Preview by AddCropLayout.
        /// ChangeExpanderCrop and M_ScanCropping_CropChanged use its actual size to convert between
        /// preview and image pixels.
        /// </summary>
        private FrameworkElement m_FrameworkElement = null;
        private ScanViewModel scanViewModel;
        /// <summary>
        /// Display-size copy of the page shown in the preview. Crop and rotate processing replace
        /// it with the edited result, and its Index links it to the matching entries in ListImage
        /// and ListImgInfoOriginal.
        /// </summary>
        private ImageInfo m_CurrentImgInfo = null;
        /// <summary>
        /// Clones of the pages as received, or as they stood after the last successful save.
        /// btn_CancelEdit_Click finds a page here by Index to undo its edits.
        /// </summary>
        private List<ImageInfo> ListImgInfoOriginal = null;
        /// <summary>
        /// Answer to the leave prompt in ButtonStyle_EventActionBack. RequestBackScreen finishes
        /// the navigation cleanup only when it is not NO, then sets it back to NO.
        /// </summary>
        private Enum.MSG_RESULT msgResult = Enum.MSG_RESULT.NO;
        /// <summary>
        /// Instance from ScanDataOriginal.CreateInstance. It holds one StoreScanData per device,
        /// each with a settings entry per scanner ID, so the values chosen for one scanner can be
        /// restored after switching icons.
        /// </summary>
        private ScanDataOriginal scanDataOriginal = ScanDataOriginal.CreateInstance();
        /// <summary>
        /// The four controllers are built in the constructor over parts of scanViewModel: saving,
        /// page editing, scanner settings and the scan process. saveCtrl and the settings
        /// controller are also added to lists in Utilities.
        /// </summary>
        private SaveCtrl saveCtrl = null;
        private ScanEditCtrl scanEditCtrl = null;
        private ScanSettingsCtrl scanSettingCtrl = null;
        private ScanProcessingCtrl scanProcessingCtrl = null;
        /// <summary>
        /// True until the first Scan_Loaded has run. Later loads rebuild the scan icon list and may
        /// switch scanner settings instead.
        /// </summary>
        private bool m_IsInitForm = true;
        /// <summary>
        /// Set by LockControlWhenChangeScanIcon while another scanner's settings are loading;
        /// ButtonStyle_EventActionBack returns at once while it is true.
        /// </summary>
        private bool m_IsLoadScanIconSettings = false;
        /// <summary>
        /// Crop rectangle with two meanings. AddCropLayout stores it in preview coordinates to
        /// detect changes, and ChangeExpanderCrop overwrites it with image-pixel coordinates for
        /// CropImageProcessing. RemoveCropLayout and the reset paths clear it.
        /// </summary>
        private Rect m_Rect;


        /// <summary>
        /// Set when page 1 arrives so the next thumbnail selection change is skipped; that change
        /// comes from auto-selecting the first thumbnail, and page 1 is already on screen.
        /// </summary>
        private bool m_IsLoadTheFirst;

        /// <summary>
        /// Requires Device.m_CurrentDevice with a target scanner. Builds the view model, restores
        /// the settings last used with this scanner, creates the controllers and attaches the focus
        /// handlers; scanner and back events are attached later in Scan_Loaded.
        /// </summary>
        public Scan()
		{
            InitializeComponent();
            // R.T.L Support
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                Dp_Scanning.FlowDirection = FlowDirection.RightToLeft;
                tbx_FileName.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbx_FullPath.HorizontalContentAlignment = HorizontalAlignment.Right;
            }

            // The view model gets its cloud access object from DIInstance and becomes the binding
            // source of the page.
            scanViewModel = new ScanViewModel(DIInstance.CloudAccess);
            this.DataContext = scanViewModel;
            m_IsSaved = false;
            scanViewModel.Scanning = Properties.Resources.UID_SCAN_SCANNING;
            
            
            // Both IDs come from the device chosen before this page opened, and later lookups in
            // scanDataOriginal use them as keys.
            this.m_PhysicalDeviceID = Device.m_CurrentDevice.PhysicalDeviceID;
            this.m_DeviceID = Device.m_CurrentDevice.TargetScanner.DeviceId;

            Logger.WriteInfo(LogMessage.DEVICE_ID_INPUT, m_DeviceID ?? string.Empty);

            // Characters listed in Constants.SPECIAL_CHARACTER become underscores so the ID can
            // serve as a folder name. The physical ID is preferred, with the scanner ID as
            // fallback when it is empty.
            m_FolderScanImage = Utilities.CreateFolderSaveImageWhenScanning(Utilities.ReplaceSpecialCharacter(string.IsNullOrEmpty(m_PhysicalDeviceID) ? m_DeviceID : m_PhysicalDeviceID, Constants.SPECIAL_CHARACTER, "_"));
            Logger.WriteInfo(LogMessage.PATH_IMAGE_SCAN);
            
            // DisplayName and PhysicalDeviceID together identify this scanner in
            // Utilities.m_ScanSettingCurrentList below.
            scanViewModel.capability.DisplayName = Device.m_CurrentDevice.TargetScanner.Name;
            scanViewModel.capability.PhysicalDeviceID = Device.m_CurrentDevice.PhysicalDeviceID;
            int count = 0;

            // Copies the scan and save settings last used with this scanner into the view model.
            // The first entry whose display name and physical device ID both match is used; with
            // no match the defaults stay.
            foreach (ScanSettingsCurrent e in Utilities.m_ScanSettingCurrentList)
            {
                if ((e.DisplayName==scanViewModel.capability.DisplayName)&& (e.PhysicalDeviceID == scanViewModel.capability.PhysicalDeviceID))
                {
                    scanViewModel.capability.BrightnessCurrent = e.BrightnessCurrent;
                    scanViewModel.capability.ColorNameCurrent = e.ColorNameCurrent;
                    scanViewModel.capability.ContrastCurrent = e.ContrastCurrent;
                    scanViewModel.capability.PageNameCurrent = e.PageNameCurrent;
                    scanViewModel.capability.ResolutionNameCurrent = e.ResolutionNameCurrent;
                    scanViewModel.capability.SourceNameCurrent = e.SourceNameCurrent;
                    scanViewModel.scanSaveOption.DisplayFileTypeCurrent = e.DisplayFileTypeCurrent;
                    scanViewModel.scanSaveOption.DisplayPath = e.DisplayPathCurrent;
                    scanViewModel.scanSaveOption.DisplaySaveToCurrent = e.DisplaySaveToCurrent;
                    scanViewModel.scanSaveOption.FileName = e.FileNameCurrent;
                    scanViewModel.scanSaveOption.IsSaveSinglePage = e.IsSaveSinglePageCurrent;
                    break;
                }
                count++;
            }

            // Under right-to-left layout the name is wrapped in U+200E left-to-right marks, so a
            // Latin scanner name keeps its character order inside the title.
            string agentName = Device.m_CurrentDevice == null ? string.Empty : Device.m_CurrentDevice.TargetScanner.Name;
            if (Constants.IsSupportRTL)
            {
                agentName = "\u200E" + agentName + "\u200E";
            }
            if (SwitchPages.MWindow != null)
            {
                SwitchPages.MWindow.Title = Properties.Resources.UID_SCAN + " " + agentName;
            }
            m_CurrentImgInfo = new ImageInfo();
			// Makes sure scanDataOriginal has a record for this device before the settings
			// controllers are created.
			CreateListPage();
            ListImgInfoOriginal = new List<ImageInfo>();
            // The settings controller works on scanViewModel.capability, the same object just
            // filled from the saved settings.
            var settingCtrl = new ScanSettingsCtrl(scanViewModel.capability, m_DeviceID);
            Utilities.m_ScanSettingsCtrlList.Add(settingCtrl);
            scanSettingCtrl = settingCtrl;
            scanEditCtrl = new ScanEditCtrl(scanViewModel.scanEdit, scanViewModel);
            scanProcessingCtrl = new ScanProcessingCtrl(scanViewModel.capability);
            
            saveCtrl = new SaveCtrl(scanViewModel.scanSaveOption, scanViewModel.CloudManager);
            Utilities.m_SaveCtrlList.Add(saveCtrl);
            // The path info image is shown only when the package variable
            // VP_CloudServiceHubFeature reads exactly as Convert.ToString(true), that is "True".
            var valueHubFeature = string.Empty;
            VariablePointForPackage.GetValue("VP_CloudServiceHubFeature", ref valueHubFeature);
            if (valueHubFeature == Convert.ToString(true))
            {
                this.Img_pathInfo.Visibility = Visibility.Visible;
            }
            else
            {
                this.Img_pathInfo.Visibility = Visibility.Collapsed;
            }
            // Fills the scanner icon list from the device's scanners and marks the target scanner
            // as current.
            scanViewModel.ScanIcon.LoadListScanIcon(Device.m_CurrentDevice.ListScanners, Device.m_CurrentDevice.TargetScanner);
            
            // These handlers are attached once for the page's lifetime; Loaded is subscribed here
            // for the first visit.
            RegisterEvent();
            this.Loaded += Scan_Loaded;
        }

        private void RegisterEventInScanIconGroup()
        {
            cbx_ListScanner.GotFocus += EventFocusControl;
        }


        /// <summary>
        /// A focus change on any settings control, or a slider value change, first commits a
        /// pending crop through CroppingImage.
        /// </summary>
        private void RegisterEventInSettingGroup()
        {
            cbx_ColorSetting.GotFocus += EventFocusControl;
            cbx_Source.GotFocus += EventFocusControl;
            cbx_Resolution.GotFocus += EventFocusControl;
            cbx_DocumentSize.GotFocus += EventFocusControl;
            Sld_Brightness.GotFocus += EventFocusControl;
            sldContrast.GotFocus += EventFocusControl;
            Sld_Brightness.ValueChanged += EventChangeValueInSliderControl;
            sldContrast.ValueChanged += EventChangeValueInSliderControl;
        }

        private void RegisterEventInSaveOptionGroup()
        {
            cb_SaveAsFileType.GotFocus += EventFocusControl;
            tbx_FileName.GotFocus += EventFocusControl;
            cbx_SaveTo.GotFocus += EventFocusControl;
            tbx_FullPath.GotFocus += EventFocusControl;
            btn_SaveOption.GotFocus += EventFocusControl;
        }

        /// <summary>
        /// Hooks each control group whose use should first commit a pending crop edit.
        /// </summary>
        private void RegisterEvent()
        {
            RegisterEventInScanIconGroup();
            RegisterEventInSettingGroup();
            RegisterEventInSaveOptionGroup();
        }
        

        /// <summary>
        /// async void because it is an event handler; CroppingImage catches its own exceptions.
        /// </summary>
        private async void EventFocusControl(object sender, RoutedEventArgs e)
        {
            await CroppingImage(sender);
        }


        private async void EventChangeValueInSliderControl(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            await CroppingImage(sender);
        }


        /// <summary>
        /// Commits the crop the user drew before another control is used. Nothing happens unless
        /// the adorner exists, IsCrop reports a real crop and scanEditCtrl.IsEdited is set. The
        /// other control groups are locked meanwhile. ChangeExpanderCrop converts the adorner to
        /// image pixels, the crop runs on a worker thread, and on success preview, thumbnail and
        /// crop size move to the new image.
        /// </summary>
        private async Task CroppingImage(object control)
        {
            try
            {
                if (m_ScanCropping != null)
                {
                    if (IsCrop() && scanEditCtrl.IsEdited)
                    {
                        LockControl(false, control);
                        if (ChangeExpanderCrop())
                        {
                            bool resultChanged = await CropImageProcessing();
                            if (resultChanged)
                            {
                                ResetValueWhenChangeImageSucess();
                            }
                        }

                        // With the crop panel still open, the crop-to-paper list is rebuilt for
                        // the new image size; otherwise the overlay is removed.
                        if (Exp_CROP.IsExpanded)
                        {
                            CalcDocumentSizeCrop();
                        }
                        else
                        {
                            RemoveCropLayout();
                        }

                        LockControl(true, control);
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure the page root is re-enabled so the user isn't left with a frozen
                // page.
                Logger.WriteError(ex);
                Gr_ScanParent.IsEnabled = true;
            }
        }

        /// <summary>
        /// Toggles the control groups other than the one the triggering control belongs to, matched
        /// by comparing the control's Tag with each group's Tag. For example, a control tagged like
        /// Gr_Settings toggles Gr_option, pnlAction, btn_Scan and Gr_ScanIcon but leaves the
        /// settings group alone. For any matched tag, the crop thumbs, rotate/crop group, preview
        /// and main window also follow isEnable.
        /// </summary>
        private void LockControl(bool isEnable, object control)
        {
            Control ctrObject = control as Control;
            if (ctrObject != null)
            {
                var ctrTag = ctrObject.Tag.ToString();
                if (!string.IsNullOrEmpty(ctrTag))
                {
                    if (ctrTag.Equals(Gr_Settings.Tag.ToString()))
                    {
                        Gr_option.IsEnabled = isEnable;
                        pnlAction.IsEnabled = isEnable;
                        btn_Scan.IsEnabled = isEnable;
                        Gr_ScanIcon.IsEnabled = isEnable;
                    }
                    else if (ctrTag.Equals(Gr_option.Tag.ToString()))
                    {
                        Gr_Settings.IsEnabled = isEnable;
                        pnlAction.IsEnabled = isEnable;
                        Gr_ScanIcon.IsEnabled = isEnable;
                    }
                    else if (ctrTag.Equals(pnlAction.Tag.ToString()))
                    {
                        Gr_option.IsEnabled = isEnable;
                        Gr_Settings.IsEnabled = isEnable;
                        Gr_ScanIcon.IsEnabled = isEnable;
                    }
                    else if (ctrTag.Equals(Gr_Preview.Tag.ToString()) || ctrTag.Equals(Gr_ScanIcon.Tag.ToString()))
                    {
                        Gr_option.IsEnabled = isEnable;
                        pnlAction.IsEnabled = isEnable;
                        btn_Scan.IsEnabled = isEnable;
                    }

                    // Hiding the thumbs keeps the crop rectangle from being dragged while the crop
                    // is processed.
                    if (m_ScanCropping != null)
                    {
                        m_ScanCropping.LockThumb(isEnable ? Visibility.Visible : Visibility.Collapsed);
                    }

                    Gr_RotateCrop.IsEnabled = isEnable;
                    Gr_Preview.IsEnabled = isEnable;
                    if (SwitchPages.MWindow != null)
                    {
                        SwitchPages.MWindow.SetEnableMain(isEnable);
                    }
                }
            }
        }

        /// <summary>
        /// When a record is created, the capability gets the scanner ID, and a clone of it becomes
        /// both the first settings entry and CurrentScanSettings. The record also becomes
        /// scanDataOriginal.CurrentStoreScanData. An existing record is left as it is. Default scan
        /// icon data is set in both cases.
        /// </summary>
        private void CreateListPage()
		{
            // One StoreScanData per physical device (per scanner for USB devices, which have no
            // physical device ID) in ScanDataOriginal. It is created only when none exists yet.
            var listRecord = scanDataOriginal.ListStoreScanData.Where(item => item.PhysicalDeviceID.Equals(m_PhysicalDeviceID)
                && (!item.IsScanUSBType || item.CurrentScanSettings.ScannerID.Equals(m_DeviceID)));
            if (listRecord == null || listRecord.Count() == 0)
            {
                StoreScanData tmpScanPageCtrl = new StoreScanData();
                tmpScanPageCtrl.PhysicalDeviceID = m_PhysicalDeviceID;
                scanViewModel.capability.ScannerID = m_DeviceID.ToString();
                var scanSettings = scanViewModel.capability.Clone();
                tmpScanPageCtrl.ListScannerSettings.Add(scanSettings);
                tmpScanPageCtrl.CurrentScanSettings = scanSettings;
                scanDataOriginal.ListStoreScanData.Add(tmpScanPageCtrl);
                scanDataOriginal.CurrentStoreScanData = tmpScanPageCtrl;
            }
            DIInstance.ScanIconSettings.SetDefaultScanIconData(m_PhysicalDeviceID,m_DeviceID);
        }

        
        /// <summary>
        /// Cancels any scan in progress and detaches the back-button and scan events so a late
        /// scanner callback doesn't reach this page. A failure is logged, and the end marker is
        /// logged in both cases.
        /// </summary>
        public void RequestCloseApp()
        {
            try
            {
                // Disable event raise progress and scan complete
                Logger.WriteInfo(LogMessage.REQUEST_CLOSE_APP_START);
                Utilities.CancelScanning();
                // Unregist event when close scan
                PreviousButton.EventActionBack -= ButtonStyle_EventActionBack;
                scanProcessingCtrl.EventRaiseImageScan -= ScanProcessingCtrl_EventRaiseImageScan;
                scanProcessingCtrl.EventScanningComplete -= ScanProcessingCtrl_EventScanningComplete;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            Logger.WriteInfo(LogMessage.REQUEST_CLOSE_APP_END);
        }

        /// <summary>
        /// isLock true collapses the crop thumbs and false shows them, the reverse of LockControl's
        /// flag; without an adorner nothing changes.
        /// </summary>
        public void LockScanData(bool isLock)
        {
            // Enable or Disable crop when lock or unlock scan group
            if (m_ScanCropping != null)
            {
                m_ScanCropping.LockThumb(isLock ? Visibility.Collapsed : Visibility.Visible);
            }
        }

        #region ScanEventRaise

        /// <summary>
        /// Handle when scanning complete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanProcessingCtrl_EventScanningComplete(object sender, EventArgs e)
        {
            try
            {
                // The scanner raises this from the scanning thread started in BeginScanOrReScan,
                // so the work is queued to the Dispatcher. The sender is the completion code as a
                // boxed int: it is cast to Enum.SCANERRORCODE for logging and to int for the
                // checks below.
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    int totalPageScan = scanViewModel.ListImage.Count;
                    Logger.WriteInfo(LogMessage.EVENT_SCAN_COMPLETE_TOTAL_IMAGE, totalPageScan);
                    Logger.WriteInfo(LogMessage.EVENT_SCAN_COMPLETE_ERROR_CODE, (Enum.SCANERRORCODE)sender);
                    int errorCode = (int)sender;
                    // Code 100 takes the finished path. The UI returns to idle with the received
                    // page count, focus moves to btn_Scan at Input priority after pending layout
                    // work, and a back request made during the scan is completed.
                    if (errorCode == 100)
                    {
                        ActiveGUI(totalPageScan);
                        btn_Scan.Dispatcher.BeginInvoke((System.Action)delegate
                        {
                            btn_Scan.Focus();
                        }, System.Windows.Threading.DispatcherPriority.Input);
                        RequestBackScreen();
                    }
                    else if (errorCode == 120)
                    {
                        if ((scanViewModel.capability.SourceCurrent.Index != (int)ScanSettings.SCAN_SOURCES.FLATBED) && (totalPageScan > 0))
                        {
                            totalPageScan += 1;
                            scanViewModel.IsScanning = false;
                            scanViewModel.ScanningPageNumber = totalPageScan.ToString();
                        }
                    }
                    else
                    {
                        ShowMessageErrorWhenScanning((Enum.SCANERRORCODE)sender, totalPageScan);
                    }
                }));
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }


        /// <summary>
        /// WIA_STOP_SCANNING gets no message box; the other codes go through
        /// ShowMessageWhenScanError. In both cases the page returns to idle with the pages received
        /// so far, so they can still be edited and saved, and a pending back request is completed.
        /// </summary>
        private void ShowMessageErrorWhenScanning(Enum.SCANERRORCODE errorCode, int TotalImage)
        {

            // Request back screen
            try
            {
                scanViewModel.IsScanning = true;
                if (errorCode != Enum.SCANERRORCODE.WIA_STOP_SCANNING)
                {
                    ShowMessageWhenScanError(errorCode, TotalImage);
                }

                ActiveGUI(TotalImage);
                RequestBackScreen();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Maps a scan error code to a localized warning and shows it on the UI thread, blocking
        /// until the user closes it. Nothing is shown for MSG_WIA_NONE, for a code missing from the
        /// switch, or for paper-empty after at least one page. ChangeScanSettings also calls it
        /// when a scanner's settings can't be read.
        /// </summary>
        public void ShowMessageWhenScanError(Enum.SCANERRORCODE errorCode, int totalImage = 0)
        {
            string msgContent = string.Empty;
                switch (errorCode)
                {
                    case Enum.SCANERRORCODE.WIA_ERROR_OFFLINE:
                    case Enum.SCANERRORCODE.WIA_ERROR_DEVICE_COMMUNICATION:
                    case Enum.SCANERRORCODE.MSG_WIA_ERROR_CONNECT:
                        // Connection errors choose the USB or the network wording from the target
                        // scanner's port type.
                        msgContent = Device.m_CurrentDevice.TargetScanner.Portinfo.Porttype.Equals(DocumentDevicePortalLibrary.Model.Device.PortType.USB) == true ? Properties.Resources.MSG_SCAN_COMMUNICATE_USB : Properties.Resources.MSG_SCAN_COMMUNICATE_NETWORK;
                        break;
                    case Enum.SCANERRORCODE.WIA_ERROR_PAPER_EMPTY:
                    // An empty feeder counts as an error only when no page came through; after one
                    // or more pages msgContent stays empty and no box appears.
                    msgContent = totalImage == 0 ? Properties.Resources.MSG_SCAN_NOPAPER_DETECTED : string.Empty;
                        break;
                    case Enum.SCANERRORCODE.WIA_S_NO_DEVICE_AVAILABLE:
                        msgContent = Properties.Resources.MSG_WIA_S_NO_DEVICE_AVAILABLE;
                        break;
                    case Enum.SCANERRORCODE.IDS_CONTENT_INSUFFICIENT:
                    msgContent = Properties.Resources.MSG_SCAN_LOW_MEMORY;
                        break;
                    case Enum.SCANERRORCODE.WIA_ERROR_BUSY:
                    case Enum.SCANERRORCODE.WIA_ERROR_DEVICE_LOCKED:
                    case Enum.SCANERRORCODE.WIA_ERROR_WARMING_UP:
                        msgContent = Properties.Resources.MSG_SCAN_BUSY;
                        break;
                    case Enum.SCANERRORCODE.MSG_WIA_ERROR_OTHER:
                    case Enum.SCANERRORCODE.MSG_CANT_SCAN_NOW:
                    case Enum.SCANERRORCODE.WIA_ERROR_PAPER_PROBLEM:
                        msgContent = Properties.Resources.MSG_UNEXPECTED_ERROR;
                        break;
                    case Enum.SCANERRORCODE.WIA_ERROR_PAPER_JAM:
                    msgContent = Properties.Resources.MSG_SCAN_DOC_JAM_OPEN_FEEDER_REMOVE_ORIGINAL;
                        break;
                    case Enum.SCANERRORCODE.WIA_ERROR_COVER_OPEN:
                        msgContent = Properties.Resources.MSG_WIA_ERROR_COVER_OPEN;
                        break;
                    case Enum.SCANERRORCODE.WIA_ERROR_ITEM_DELETED:
                        msgContent = Properties.Resources.MSG_WIA_ERROR_ITEM_DELETED;
                        break;
                    case Enum.SCANERRORCODE.WIA_ERROR_USER_INTERVENTION:
                        msgContent = Properties.Resources.MSG_WIA_ERROR_USER_INTERVENTION;
                        break;
                    case Enum.SCANERRORCODE.WIA_ERROR_MULTI_FEED:
                        msgContent = Properties.Resources.MSG_WIA_ERROR_PAPER_PROBLEM;
                        break;
                    case Enum.SCANERRORCODE.WIA_ERROR_GENERAL_ERROR:
                    case Enum.SCANERRORCODE.WIA_ERROR_INVALID_COMMAND:
                    case Enum.SCANERRORCODE.WIA_ERROR_INCORRECT_HARDWARE_SETTING:
                    case Enum.SCANERRORCODE.WIA_ERROR_EXCEPTION_IN_DRIVER:
                    case Enum.SCANERRORCODE.WIA_ERROR_INVALID_DRIVER_RESPONSE:
                    case Enum.SCANERRORCODE.WIA_ERROR_LAMP_OFF:
                    case Enum.SCANERRORCODE.WIA_ERROR_MAXIMUM_PRINTER_ENDORSER_COUNTER:
                    case Enum.SCANERRORCODE.WIA_ERROR_DESTINATION:
                    case Enum.SCANERRORCODE.WIA_ERROR_NETWORK_RESERVATION_FAILED:
                        msgContent = Properties.Resources.MSG_UNEXPECTED_ERROR;
                        break;
                    case Enum.SCANERRORCODE.MSG_WIA_NONE:
                        break;
                }

                if (!string.IsNullOrEmpty(msgContent))
                {
                    Utilities.RunInUiThreadSync(() =>
                    {
                        MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = msgContent, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow});
                    });
                }
        }

        /// <summary>
        /// Request a screen. 
        /// </summary>
        private void RequestBackScreen()
        {
            try
            {
                // msgResult differs from NO only after the user answered the leave prompt in
                // ButtonStyle_EventActionBack. The scan's end then finishes that navigation here:
                // events are detached, EventActionGoBack is raised and Loaded is re-subscribed for
                // the next visit.
                if (msgResult != Enum.MSG_RESULT.NO)
                {
                    if (SwitchPages.MWindow != null && SwitchPages.MWindow.MainFrame.NavigationService.CanGoBack)
                    {
                        // UnRegist event when go back
                        // will add event when after reload scan
                        PreviousButton.EventActionBack -= ButtonStyle_EventActionBack;
                        scanProcessingCtrl.EventRaiseImageScan -= ScanProcessingCtrl_EventRaiseImageScan;
                        scanProcessingCtrl.EventScanningComplete -= ScanProcessingCtrl_EventScanningComplete;
                        RegisEventLoaded();
                        SwitchPages.MWindow.wp_IconHelp.Visibility = Visibility.Visible;
                    }
                    // Reset so a later scan completion doesn't repeat the navigation.
                    msgResult = Enum.MSG_RESULT.NO;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Returns the page to idle after a scan and stores the page total for saving. With pages,
        /// the button becomes Rescan, the first thumbnail is selected if none is, and saving and
        /// editing are enabled. The single-page option shows only for more than one page saved as
        /// PDF: 3 pages as PDF shows it, 1 page or any other type hides it.
        /// </summary>
        private void ActiveGUI(int totalImage)
        {
            scanViewModel.scanSaveOption.TotalImage = totalImage;
            // Change button scan -> rescan button
            if (totalImage > 0)
            {
                // btn_Scan_Click switches on the Tag, so Tag and Content are changed together.
                btn_Scan.Tag = "SCAN_RESCAN";
                btn_Scan.Content = Properties.Resources.UID_SCAN_RESCAN;
                // Auto select first thumb
                if (lst_ListThumbPrev.SelectedIndex == -1)
                {
                    lst_ListThumbPrev.SelectedIndex = 0;
                }
                btn_Save.IsEnabled = true;
                Gr_RotateCrop.IsEnabled = true;
                Gr_option.IsEnabled = true;
                scanViewModel.scanSaveOption.DisplaySaveSinglePage = totalImage > 1 && scanViewModel.scanSaveOption.DisplayFileTypeCurrent.Equals("PDF") ? DocumentDevicePortalLibrary.Common.Visibility.Visible : DocumentDevicePortalLibrary.Common.Visibility.Collapsed;
            }
            else
            {
                btn_Scan.Tag = "SCAN";
                btn_Scan.Content = Properties.Resources.UID_SCAN;
                btn_Save.IsEnabled = false;
                scanViewModel.scanSaveOption.DisplaySaveSinglePage = DocumentDevicePortalLibrary.Common.Visibility.Collapsed;
            }

            btn_restore.IsEnabled = true;
            scanViewModel.IsScanning = true;
            Gr_Settings.IsEnabled = true;
            Gr_ScanIcon.IsEnabled = true;
            SetEnableButtonWhenBack(true);
        }

        /// <summary>
        /// Handle when raiase image scan
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanProcessingCtrl_EventRaiseImageScan(object sender, EventArgs e)
        {
            try
            {
                // Raised for a received page from the scanning thread; the sender is the page's
                // ImageInfo with a 1-based Index. Page 1 is decoded at display size and shown as
                // preview and original with its rotate list. Its resolution is kept for crop
                // sizing, and m_IsLoadTheFirst is set so the selection change below doesn't reload
                // it.
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    ImageInfo itemInfo = (ImageInfo)sender;
                    if (itemInfo.Index == 1)
                    {
                        // Show the first image by default
                        ImageInfo displayImageInfo = Utilities.BitmapImageFromUri(itemInfo.PathImageOriginal, Enum.DECODEPIXEL.DISPLAY);
                        displayImageInfo.Index = itemInfo.Index;
                        m_CurrentImgInfo = displayImageInfo;
                        scanViewModel.ImageOriginalUri = displayImageInfo;
                        scanViewModel.ImagePreviewUri = displayImageInfo;
                        scanEditCtrl.CreateListRotate(displayImageInfo);
                        m_Resolution = displayImageInfo.Resolution;
                        m_IsLoadTheFirst = true;
                    }

                    // Add to list
                    scanViewModel.ListImage.Add(itemInfo);

                    // Add to clone list
                    ListImgInfoOriginal.Add(itemInfo.Clone());

                    // Focus first thumbnail
                    if (lst_ListThumbPrev.SelectedIndex == -1)
                    {
                        lst_ListThumbPrev.SelectedIndex = 0;
                    }
                }));
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        private void SetStatusControlWhenScanning(bool Status)
        {
            // Queued on the Dispatcher so it can be called from any thread. ResetResource calls it
            // with false when a scan starts, and ActiveGUI re-enables most of these controls
            // afterwards.
            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                Gr_Settings.IsEnabled = Status;
                Gr_RotateCrop.IsEnabled = Status;
                Gr_option.IsEnabled = Status;
                btn_Save.IsEnabled = Status;
                btn_restore.IsEnabled = Status;
            }));
        }
        #endregion

        #region Scan action
        /// <summary>
        /// One button serves three roles chosen by its Tag: SCAN and SCAN_RESCAN start a scan,
        /// CANCEL_SCAN stops one. Cancel sets the shared ScanViewModel.m_ReqCancelScanning flag and
        /// disables the button; ActiveGUI enables it again when the completion event arrives.
        /// </summary>
        private void btn_Scan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Logger.WriteInfo(LogMessage.USER_CLICK_BUTTON_SCAN_START, btn_Scan.Tag.ToString());
                btn_CancelEdit.IsEnabled = false;
                switch (btn_Scan.Tag.ToString())
                {
                    case "SCAN":
                    case "SCAN_RESCAN":
                        BeginScanOrReScan();
                        break;
                    case "CANCEL_SCAN":
                        ScanViewModel.m_ReqCancelScanning = true;
                        btn_Scan.IsEnabled = false;
                        CancelScanning();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            Logger.WriteInfo(LogMessage.USER_CLICK_BUTTON_SCAN_END, btn_Scan.Tag.ToString());
        }

        /// <summary>
        /// The checks run before anything is reset, because ResetResource deletes the previous
        /// pages' files: an unsaved rescan needs confirmation, and a network scanner needs a
        /// network. Then the page is reset, the button becomes Cancel, the main window and scan
        /// icons are locked, and StartScanning runs on a named background thread. Results come back
        /// through the two scan events.
        /// </summary>
        private void BeginScanOrReScan()
        {
            if (IsNeedWarningRescanMessage())
            {
                Enum.MSG_RESULT result = MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.YES_NO, MessageHeader = Enum.MSG_HEADER.CONFIRM, MessageContent = Properties.Resources.MSG_SCAN_IMAGE_NOT_SAVED, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                if (result == Enum.MSG_RESULT.NO)
                {
                    return;
                }
            }

            // USB scanners skip the network check; NetworkInterface.GetIsNetworkAvailable reports
            // only whether any network connection is up.
            bool isUsb = Device.m_CurrentDevice.TargetScanner.Portinfo.Porttype.Equals(DocumentDevicePortalLibrary.Model.Device.PortType.USB);
            if (!isUsb && !NetworkInterface.GetIsNetworkAvailable())
            {
                MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.MSG_SCAN_COMMUNICATE_NETWORK, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                return;
            }

            ResetResource();
            btn_Scan.Tag = "CANCEL_SCAN";
            btn_Scan.Content = Properties.Resources.UID_SCAN_CANCEL_SCAN;

            // For a flatbed IsScanning ends up true; for other sources it is false and the page
            // counter starts at "1", which the completion handler advances on code 120.
            int sourceIndex = scanViewModel.capability.SourceCurrent.Index;
            scanViewModel.IsScanning = sourceIndex == (int)ScanSettings.SCAN_SOURCES.FLATBED;
            if (sourceIndex != (int)ScanSettings.SCAN_SOURCES.FLATBED)
            {
                scanViewModel.IsScanning = false;
                scanViewModel.ScanningPageNumber = "1";
            }

            if (SwitchPages.MWindow != null)
            {
                SwitchPages.MWindow.SetEnableMain(false);
            }
            Gr_ScanIcon.IsEnabled = false;

            Thread scanThread = new Thread(new ThreadStart(() =>
            {
                scanProcessingCtrl.StartScanning(m_FolderScanImage, m_DeviceID);
            }));
            // As a background thread it doesn't keep the process alive if the application exits
            // during a scan.
            scanThread.IsBackground = true;
            scanThread.Name = "ThreadStartScanning";
            scanThread.Start();
        }

        /// <summary>
        /// Only a rescan can lose work. It warns when the last scan wasn't saved or when Cancel
        /// Edit is enabled; a first scan, with Tag SCAN, never asks.
        /// </summary>
        private bool IsNeedWarningRescanMessage()
        {
            if (btn_Scan.Tag.ToString().Equals("SCAN_RESCAN"))
            {
                if (!m_IsSaved || btn_CancelEdit.IsEnabled)
                {
                    return true;
                }
            }
            return false;
        }

        private void CancelScanning()
        {
            // The outcome of the cancel request is only logged; the UI is restored by the
            // completion event handlers.
            if (Utilities.CancelScanning())
            {
                Logger.WriteInfo(LogMessage.CANCEL_SCAN_SUCCESS);
                return;
            }
            Logger.WriteError(LogMessage.CANCEL_SCAN_ERROR);
        }

        /// <summary>
        /// Clears everything left from the previous scan before a new one: crop overlay and sizes,
        /// expanders, previews, both page lists, the rotate list and the page files.
        /// m_CurrentImgInfo becomes null here and is set again when page 1 arrives.
        /// </summary>
        private void ResetResource()
        {
            RemoveCropLayout();
            m_IsSaved = false;
            m_CurrentImgInfo = null;
            Exp_CROP.IsExpanded = false;
            Exp_Rotate.IsExpanded = false;
            SetStatusControlWhenScanning(false);
            scanViewModel.ImagePreviewUri = null;
            scanViewModel.ImageOriginalUri = null;
            scanViewModel.IsScanning = true;
            scanViewModel.ScanningPageNumber = string.Empty;
            m_Rect = new Rect();
            m_WidthCrop = 0;
            m_HeightCrop = 0;
            ListImgInfoOriginal.Clear();
            scanViewModel.ListImage.Clear();
            scanViewModel.RotateList.Clear();
            scanViewModel.scanSaveOption.DisplaySaveSinglePage = DocumentDevicePortalLibrary.Common.Visibility.Collapsed;
            // The files go after the lists are cleared, so no list entry still points at a deleted
            // file.
            Utilities.DeleteAllFile(m_FolderScanImage);
        }
        #endregion

        #region LastPage EventGoback
        /// <summary>
        /// Enables or disables the shared back button, the main window and btn_Scan together.
        /// ButtonStyle_EventActionBack disables them while a scan is being cancelled.
        /// </summary>
        private void SetEnableButtonWhenBack(bool flag)
        {
            try
            {
                if (PreviousButton.ButtonBack != null)
                {
                    PreviousButton.ButtonBack.IsEnabled = flag;
                }
                if (SwitchPages.MWindow != null)
                {
                    SwitchPages.MWindow.SetEnableMain(flag);
                }
                btn_Scan.IsEnabled = flag;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        public void UnRegisEventActionBack()
        {
            //unregister event when go Back
            PreviousButton.EventActionBack -= ButtonStyle_EventActionBack;
        }

        /// <summary>
        /// Handles the shared back button and is ignored while another scanner's settings load.
        /// When IsScanning is false the user must confirm, then the scan is cancelled. If
        /// IsScanning is true by then, cleanup runs here; otherwise RequestBackScreen runs it on
        /// the completion event, using the stored msgResult. When IsScanning is true, cleanup runs
        /// directly. Past the early returns, the Backspace blocker is removed in every path.
        /// </summary>
        private void ButtonStyle_EventActionBack(object sender, EventArgs e)
        {
            try
            {
                Logger.WriteInfo(LogMessage.EVENT_ACTION_BACK_START);

                if (m_IsLoadScanIconSettings)
                {
                    return;
                }

                if (!scanViewModel.IsScanning)
                {
                    msgResult = MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.YES_NO, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.MSG_SCAN_PREVIOUS, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow});
                    if (msgResult == Enum.MSG_RESULT.NO)
                    {
                        return;
                    }
                    SetEnableButtonWhenBack(false);
                    // Designate scan cancel state
                    ScanViewModel.m_ReqCancelScanning = true;
                    // Make sure device cancel scanning or not.
                    Logger.WriteInfo(LogMessage.CANCEL_SCAN_WHEN_BACK_TO_MAIN);
                    CancelScanning();
                    // If IsScanning is already true after the cancel call, navigation is finished
                    // here; otherwise RequestBackScreen finishes it when the completion event
                    // arrives.
                    if (scanViewModel.IsScanning)
                    {
                        // Stops a cloud folder reload still running before the page is left.
                        saveCtrl.CancelReloadListCloud();
                        // This method doesn't navigate itself. When a previous page exists it
                        // detaches events and raises EventActionGoBack through RegisEventLoaded.
                        if (SwitchPages.MWindow != null && SwitchPages.MWindow.MainFrame.NavigationService.CanGoBack)
                        {
                            // UnRegist event when go back
                            // will add event when after reload scan
                            PreviousButton.EventActionBack -= ButtonStyle_EventActionBack;
                            scanProcessingCtrl.EventRaiseImageScan -= ScanProcessingCtrl_EventRaiseImageScan;
                            scanProcessingCtrl.EventScanningComplete -= ScanProcessingCtrl_EventScanningComplete;
                            RegisEventLoaded();
                            SwitchPages.MWindow.wp_IconHelp.Visibility = Visibility.Visible;
                        }
                        SetEnableButtonWhenBack(true);
                    }
                }
                else
                {
                    saveCtrl.CancelReloadListCloud();
                    if (SwitchPages.MWindow != null && SwitchPages.MWindow.MainFrame.NavigationService.CanGoBack)
                    {
                        // UnRegist event when go back
                        // will add event when after reload scan
                        PreviousButton.EventActionBack -= ButtonStyle_EventActionBack;
                        scanProcessingCtrl.EventRaiseImageScan -= ScanProcessingCtrl_EventRaiseImageScan;
                        scanProcessingCtrl.EventScanningComplete -= ScanProcessingCtrl_EventScanningComplete;
                        RegisEventLoaded();
                        SwitchPages.MWindow.wp_IconHelp.Visibility = Visibility.Visible;
                    }
                }

                #region remove event
                // Scan_KeyDown should swallow Backspace only while this page is in use, so it is
                // detached from both the page and the main window.
                this.KeyDown -= Scan_KeyDown;
                if (SwitchPages.MWindow != null)
                {
                    SwitchPages.MWindow.KeyDown -= Scan_KeyDown;
                } 
                #endregion

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                this.KeyDown -= Scan_KeyDown;
                if (SwitchPages.MWindow != null)
                {
                    SwitchPages.MWindow.KeyDown -= Scan_KeyDown;
                }
            }
            Logger.WriteInfo(LogMessage.EVENT_ACTION_BACK_END);
        }

        /// <summary>
        /// Raises EventActionGoBack and re-subscribes Scan_Loaded, which removes itself after each
        /// run, so the next display of the page attaches its events again.
        /// </summary>
        private void RegisEventLoaded()
        {
            if (EventActionGoBack != null)
            {
                EventActionGoBack(null, null);
            }
            this.Loaded += Scan_Loaded;
        }
        #endregion

        #region action

        /// <summary>
        /// Scan_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Scan_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on each display of the page: it removes itself at the end and is re-added on
            // back navigation. The cloud settings get the target scanner's model name first.
            var modelName = Device.m_CurrentDevice.TargetScanner.ModelForScan.ToString();
            CloudContext.Current.Settings.ModelName = modelName;
            Logger.WriteInfo(LogMessage.CLOUD_SET_MODEL_NAME, modelName);
            // Enable scan
            ScanViewModel.m_ReqCancelScanning = true;
            // Auto expand crop
            if (Exp_CROP.IsExpanded)
            {
                // AUTO_CHANGE_RECT keeps the old rectangle's position, scaled to the new on-screen
                // size, instead of restarting at the top-left corner.
                AddCropLayout(Enum.SCAN_CROP_MODE.AUTO_CHANGE_RECT, true, false);
            }
            
            msgResult = Enum.MSG_RESULT.NO;
            PreviousButton.EventActionBack += ButtonStyle_EventActionBack;
            this.KeyDown += Scan_KeyDown;
            if (SwitchPages.MWindow != null)
            {
                SwitchPages.MWindow.KeyDown += Scan_KeyDown;
            }
            // Removing before adding keeps a single subscription each; C# allows removing a
            // handler that isn't attached.
            scanProcessingCtrl.EventRaiseImageScan -= ScanProcessingCtrl_EventRaiseImageScan;
            scanProcessingCtrl.EventScanningComplete -= ScanProcessingCtrl_EventScanningComplete;
            
            scanProcessingCtrl.EventRaiseImageScan += ScanProcessingCtrl_EventRaiseImageScan;
            scanProcessingCtrl.EventScanningComplete += ScanProcessingCtrl_EventScanningComplete;
            // The scanner list handler stays detached while the icon list is rebuilt, so refilling
            // the list doesn't start a scanner switch.
            cbx_ListScanner.SelectionChanged -= cbx_ListScanner_SelectionChanged;

            // On visits after the first, the icon list is rebuilt, and ReloadScanIconData switches
            // settings if the selected icon no longer matches m_DeviceID.
            if (!m_IsInitForm)
            {
                scanViewModel.ScanIcon.ReloadListScanIcon(Device.m_CurrentDevice.ListScanners, Device.m_CurrentDevice.TargetScanner);

                await ReloadScanIconData();
            }

            cbx_ListScanner.SelectionChanged += cbx_ListScanner_SelectionChanged;

            if (m_IsInitForm)
            {
                m_IsInitForm = false;
            }

            // Scan_Loaded is unsubscribed only after the cloud list reload finishes.
            await ReloadCloudData();
            this.Loaded -= Scan_Loaded;
		}

       

        private void Scan_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Backspace is marked handled on the page and main window so it isn't processed
            // further while this page is shown; other keys pass through.
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// ReloadCloudData
        /// </summary>
        /// <returns></returns>
        public async Task ReloadCloudData()
        {
            // Refreshes saveCtrl's list of cloud destinations; Scan_Loaded awaits it.
            await saveCtrl.ReloadListCloudAsync();
        }
        #endregion

        #region all SelectionChange event
        /// <summary>
        /// A new source can offer different options, so the settings controller updates the source
        /// and then rebuilds the resolution list. A null selection is ignored.
        /// </summary>
        private void cbx_Source_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Occur when SelectionChanged
                if (cbx_Source.SelectedItem != null)
                {
                    scanSettingCtrl.SourceSelectionChange();
                    scanSettingCtrl.ResolutionListChange();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Switching pages first commits pending edits on the page being left: a drawn crop through
        /// CroppingImage, then a rotation or flip through ChangeExpanderRotate. The newly selected
        /// page is cloned, decoded at display size from its edited file if present, else from the
        /// original, and shown with its rotate list. The page root is disabled during the work and
        /// re-enabled in finally.
        /// </summary>
        private async void lst_ListThumbPrev_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Skips the one change raised by auto-selecting the first thumbnail when page 1
                // arrives; that page is already displayed.
                if (m_IsLoadTheFirst)
                {
                    m_IsLoadTheFirst = false;
                    return;
                }

                ImageInfo imageItem = lst_ListThumbPrev.SelectedItem as ImageInfo;
                if (imageItem != null)
                {
                    Gr_ScanParent.IsEnabled = false;
                    ImageInfo tmpImageInfo = imageItem.Clone();
                    await CroppingImage(sender);

                    // Check crop or roate
                    bool resultChanged = await ChangeExpanderRotate();
                    if (resultChanged)
                    {
                        ResetValueWhenChangeImageSucess();
                    }

                    // Convert small to display
                    ImageInfo tmpItemInfo = tmpImageInfo;
                    // The edited file is preferred, so a page cropped earlier reopens with its
                    // crop.
                    var fileName = !string.IsNullOrEmpty(tmpImageInfo.PathImageEdit) ? tmpImageInfo.PathImageEdit : tmpImageInfo.PathImageOriginal;
                    var normalItemInfo = Utilities.BitmapImageFromUri(fileName, Enum.DECODEPIXEL.DISPLAY);
                    tmpItemInfo.ImgSource = normalItemInfo.ImgSource;
                    tmpItemInfo.ImgSourceOriginal = normalItemInfo.ImgSourceOriginal;
                    m_CurrentImgInfo = tmpItemInfo;
                    scanViewModel.ImageOriginalUri = tmpItemInfo;
                    scanViewModel.ImagePreviewUri = tmpItemInfo;
                    scanEditCtrl.CreateListRotate(tmpItemInfo);
                    // Cancel Edit now reflects whether the shown page has a rotation, a flip or an
                    // edited file.
                    SetStatusCancelEditWhenRotate();
                    
                    if (Exp_CROP.IsExpanded)
                    {
                        CalcDocumentSizeCrop();
                    }
                    else
                    {
                        RemoveCropLayout();
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                Gr_ScanParent.IsEnabled = true;
            }
        } 
        #endregion

        #region cancel edit image
        /// <summary>
        /// After confirmation, restores the current page from the clone in ListImgInfoOriginal with
        /// the same Index. Its edited file is deleted, crop sizes reset, the original decoded at
        /// display size, and thumbnail, preview and rotate list refreshed. If no clone matches,
        /// nothing changes.
        /// </summary>
        private void btn_CancelEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Enum.MSG_RESULT result = MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.YES_NO, MessageHeader = Enum.MSG_HEADER.CONFIRM, MessageContent = Properties.Resources.MSG_SCAN_CANCEL_EDIT, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                if (result == Enum.MSG_RESULT.NO)
                {
                    return;
                }
                btn_CancelEdit.IsEnabled = false;
                foreach (ImageInfo itemInfo in ListImgInfoOriginal)
                {
                    if (itemInfo.Index == m_CurrentImgInfo.Index)
                    {
                        ImageInfo tmpItemInfo = itemInfo.Clone();
                        if (!string.IsNullOrEmpty(m_CurrentImgInfo.PathImageEdit))
                        {
                            // Only the edited copy is removed from disk; the original scan file
                            // stays.
                            File.Delete(m_CurrentImgInfo.PathImageEdit);
                        }
                        m_Rect = new Rect();
                        m_WidthCrop = 0;
                        m_HeightCrop = 0;
                        ImageInfo tmpImageInfo = Utilities.BitmapImageFromUri(tmpItemInfo.PathImageOriginal, Enum.DECODEPIXEL.DISPLAY);
                        tmpImageInfo.Index = tmpItemInfo.Index;
                        m_CurrentImgInfo = tmpImageInfo;
                        scanViewModel.ImagePreviewUri = tmpImageInfo;
                        scanViewModel.ImageOriginalUri = tmpImageInfo;
                        UpdateListThumbnail(tmpItemInfo);

                        scanEditCtrl.CreateListRotate(tmpImageInfo);
                        if (Exp_CROP.IsExpanded)
                        {
                            CalcDocumentSizeCrop();
                        }
                        else
                        {
                            RemoveCropLayout();
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
        #endregion

        #region Crop
        /// <summary>
        /// Opening the crop panel first writes any pending rotation or flip into the image file, so
        /// the crop is drawn on the image as it will be saved. The old adorner is removed and the
        /// crop-to-paper sizes are rebuilt for the image's size; the handlers that call
        /// AddCropLayout draw the new adorner. Focus then moves to the expander's toggle button.
        /// </summary>
        private async void Exp_ExpandedCrop(object sender, RoutedEventArgs e)
        {
            try
            {
                Gr_ScanParent.IsEnabled = false;
                bool resultChanged = await ChangeExpanderRotate();
                if (resultChanged)
                {
                    ResetValueWhenChangeImageSucess();
                }

                RemoveCropLayout();
                CalcDocumentSizeCrop();

                Gr_ScanParent.IsEnabled = true;
                Expander expander = (Expander)sender;
                // ExpanderButton is looked up by name in the expander's template; if the template
                // has no such part, focus stays where it is.
                ToggleButton ExpanderButton = expander.Template.FindName("ExpanderButton", expander) as ToggleButton;
                if (ExpanderButton != null)
                {
                    ExpanderButton.Focus();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                Gr_ScanParent.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opening the rotate panel commits a pending crop first, with the crop thumbs hidden
        /// meanwhile, then removes the crop overlay.
        /// </summary>
        private async void Exp_ExpandedRotate(object sender, RoutedEventArgs e)
        {
            try
            {
                Gr_ScanParent.IsEnabled = false;

                if (IsCrop() && scanEditCtrl.IsEdited)
                {
                    // Change status expander crop ans expand
                    if (ChangeExpanderCrop())
                    {
                        if (m_ScanCropping != null)
                        {
                            m_ScanCropping.LockThumb(Visibility.Collapsed);
                        }
                        bool resultChanged = await CropImageProcessing();
                        if (resultChanged)
                        {
                            ResetValueWhenChangeImageSucess();
                        }
                    }
                }
                RemoveCropLayout();
                Gr_ScanParent.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                Gr_ScanParent.IsEnabled = true;
            }
        }
        
        /// <summary>
        /// After a crop or rotation produced a new image, preview, rotate list and thumbnail follow
        /// m_CurrentImgInfo and Cancel Edit is enabled. The crop size becomes the full new image,
        /// so IsCrop reports no pending crop until the user draws one.
        /// </summary>
        private void ResetValueWhenChangeImageSucess()
        {
            scanViewModel.ImageOriginalUri = m_CurrentImgInfo;
            scanViewModel.ImagePreviewUri = m_CurrentImgInfo;
            scanEditCtrl.CreateListRotate(m_CurrentImgInfo);
            UpdateListThumbnail(m_CurrentImgInfo);
            btn_CancelEdit.IsEnabled = true;
            m_WidthCrop = m_CurrentImgInfo.Width;
            m_HeightCrop = m_CurrentImgInfo.Height;
        }


        /// <summary>
        /// Change status expander crop
        /// </summary>
        /// <returns></returns>
        public bool ChangeExpanderCrop()
        {
            try
            {
                // Converts the adorner's origin from preview to image pixels and stores the crop
                // in m_Rect for CropImageProcessing; it returns false without an adorner or
                // element. Example: a 2480-wide image shown 620 wide gives a zoom of 4, so X = 50
                // becomes 200. The size comes from m_WidthCrop and m_HeightCrop, which are already
                // in image pixels.
                if (m_FrameworkElement != null && m_ScanCropping != null)
                {
                    Rect rectContent = m_ScanCropping.ClippingRectangle;
                    double zoomWidth = m_CurrentImgInfo.Width / m_FrameworkElement.ActualWidth;
                    double zoomHeight = m_CurrentImgInfo.Height / m_FrameworkElement.ActualHeight;

                    // Crop mouse left up 0px
                    int x = (int)Math.Round(rectContent.X * zoomWidth);
                    int y = (int)Math.Round(rectContent.Y * zoomHeight);

                    // The origin is pulled back so the rectangle stays inside the image: width
                    // 2480 with crop 1000 and x 1600 gives x 1480.
                    if (m_WidthCrop + x > m_CurrentImgInfo.Width)
                    {
                        x = (int)(m_CurrentImgInfo.Width - m_WidthCrop);
                    }

                    if (m_HeightCrop + y > m_CurrentImgInfo.Height)
                    {
                        y = (int)(m_CurrentImgInfo.Height - m_HeightCrop);
                    }
                    m_Rect = new Rect(x, y, (int)Math.Round(m_WidthCrop), (int)Math.Round(m_HeightCrop));
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Crop image
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CropImageProcessing()
        {
            try
            {
                // Runs on a thread-pool thread and crops only when the crop size differs from the
                // image size in whole pixels. A full-size rectangle returns false and leaves the
                // file alone. On a crop, scanEditCtrl returns the new ImageInfo, and the matching
                // thumbnail entry takes its size, sources, path and resolution with angle 0 and
                // scales 1.
                return await Task.Run(() =>
               {
                   if ((int)m_WidthCrop != (int)m_CurrentImgInfo.Width || (int)m_HeightCrop != (int)m_CurrentImgInfo.Height)
                   {
                       scanEditCtrl.SetImageEdit(m_CurrentImgInfo);
                       m_CurrentImgInfo = scanEditCtrl.ImageProcessing(Enum.EDIT_TYPE.CROP, m_Rect);
                        // Change thumbnail list
                        ImageInfo tmpImageInfo = scanViewModel.ListImage.FirstOrDefault(entity => entity.Index == m_CurrentImgInfo.Index);
                       if (tmpImageInfo!=null)
                       {
                           ImageInfo tmpNormalImageInfo = m_CurrentImgInfo.Clone();
                           tmpImageInfo.ScaleX = 1;
                           tmpImageInfo.ScaleY = 1;
                           tmpImageInfo.Angle = 0;
                           tmpImageInfo.Height = tmpNormalImageInfo.Height;
                           tmpImageInfo.Width = tmpNormalImageInfo.Width;
                           tmpImageInfo.ImgSource = tmpNormalImageInfo.ImgSource;
                           tmpImageInfo.ImgSourceOriginal = tmpNormalImageInfo.ImgSourceOriginal;
                           tmpImageInfo.PathImageOriginal = tmpNormalImageInfo.PathImageOriginal;
                           tmpImageInfo.Resolution = tmpNormalImageInfo.Resolution;
                       }
                       return true;
                   }
                   return false;
               });
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Is crop area or not
        /// </summary>
        /// <returns></returns>
        private bool IsCrop()
        {
            // Decides whether a real crop is pending from the crop size rounded to whole pixels.
            // No crop when both sides are under 305 x 304 (including 0 x 0 before any crop), when
            // either side exceeds the image, or when the size equals the image; anything else is a
            // crop. Image 2480 x 3508 with crop 2480 x 3000 gives true; with 2480 x 3508, false.
            // convert only logs which check decided.
            int x = (int)Math.Round(m_WidthCrop);
            int y = (int)Math.Round(m_HeightCrop);
            int convert = 1;

            if (x < 305 && y < 304)
            {
                Logger.WriteInfo(LogMessage.SCAN_IS_CROP, convert, false, x, y);
                return false;
            }
            convert += 1;
            // Zoom > 100%
            if ((int)m_CurrentImgInfo.Width < x || (int)m_CurrentImgInfo.Height < y)
            {
                Logger.WriteInfo(LogMessage.SCAN_IS_CROP, convert, false, x, y);
                return false;
            }
            convert += 1;

            if (x != (int)m_CurrentImgInfo.Width || y != (int)m_CurrentImgInfo.Height)
            {
                Logger.WriteInfo(LogMessage.SCAN_IS_CROP, convert, true, x, y);
                return true;
            }
            convert += 1;
            Logger.WriteInfo(LogMessage.SCAN_IS_CROP, convert, false, x, y);
            return false;
        }
        #endregion

        private void SetStatusCancelEditWhenRotate()
        {
            // Cancel Edit is offered when the page has an angle, a flip on either axis (scale -1)
            // or an edited file; otherwise it is disabled.
            if (m_CurrentImgInfo.Angle != 0 || m_CurrentImgInfo.ScaleX == -1 || m_CurrentImgInfo.ScaleY == -1 || !string.IsNullOrEmpty(m_CurrentImgInfo.PathImageEdit))
            {
                btn_CancelEdit.IsEnabled = true;
            }
            else
            {
                btn_CancelEdit.IsEnabled = false;
            }
            Logger.WriteInfo(LogMessage.SCAN_IS_ENABLE_CANCEL_EDIT_BUTTON, true, m_CurrentImgInfo.Angle, m_CurrentImgInfo.ScaleX, m_CurrentImgInfo.ScaleY, m_CurrentImgInfo.PathImageEdit);
        }

        #region Rotate
        /// <summary>
        /// Rotate or Flips
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ChangeExpanderRotate()
        {
            try
            {
                // Writes the preview's rotation and flips into the image through scanEditCtrl on a
                // thread-pool thread, passing an empty Rect for the rotate edit. With angle 0 and
                // no negative scale it returns false and nothing is written.
                return await Task.Run(() =>
                {
                    if (m_CurrentImgInfo.Angle != 0 || m_CurrentImgInfo.ScaleX == -1 || m_CurrentImgInfo.ScaleY == -1)
                    {
                        Rect tmpRect = new Rect();
                        scanEditCtrl.SetImageEdit(m_CurrentImgInfo);
                        m_CurrentImgInfo = scanEditCtrl.ImageProcessing(Enum.EDIT_TYPE.ROTATE, tmpRect);
                        return true;
                    }
                    return false;
                });
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }
        #endregion

        #region CalcDocumentSizeCrop
        private void CalcDocumentSizeCrop()
        {
            try
            {
                // The pixel size is converted to inches with page 1's resolution, and scanEditCtrl
                // rebuilds the crop-to-paper list from both units.
                int resolution = m_Resolution;
                double heightSource = m_CurrentImgInfo.Height;
                double widthSource = m_CurrentImgInfo.Width;

                PageSize customSize = Utilities.ConvertToInch(heightSource, widthSource, resolution);

                scanEditCtrl.CreateDocumentSizeWhenCrop(customSize.Height, customSize.Width, resolution, heightSource, widthSource);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        #endregion

        #region rotate
        private void lst_ListRotate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The selected rotate entry's clone becomes the current image. Its angle, scales
                // and edited path are copied to the thumbnail entry with the same Index, so the
                // thumbnail follows; nothing is written to disk until ChangeExpanderRotate runs.
                ImageInfo imageItem = lst_ListRotate.SelectedItem as ImageInfo;
                if (imageItem!=null)
                {
                    ImageInfo tmpItemInfo = imageItem.Clone();
                    m_CurrentImgInfo = tmpItemInfo;
                    scanViewModel.ImagePreviewUri = tmpItemInfo;
                    scanViewModel.ImageOriginalUri = tmpItemInfo;
                    scanEditCtrl.SetImageEdit(m_CurrentImgInfo);
                    for (int i = 0; i < scanViewModel.ListImage.Count; i++)
                    {
                        if (scanViewModel.ListImage[i].Index == tmpItemInfo.Index)
                        {
                            scanViewModel.ListImage[i].Angle = tmpItemInfo.Angle;
                            scanViewModel.ListImage[i].ScaleX = tmpItemInfo.ScaleX;
                            scanViewModel.ListImage[i].ScaleY = tmpItemInfo.ScaleY;
                            scanViewModel.ListImage[i].PathImageEdit = tmpItemInfo.PathImageEdit;
                            break;
                        }
                    }
                    SetStatusCancelEditWhenRotate();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        } 
        #endregion

        #region update small image
        /// <summary>
        /// Update currernt 
        /// </summary>
        /// <param name="ItemImg"></param>
        private void UpdateListThumbnail(ImageInfo ItemImg)
        {
            try
            {
                // Finds the thumbnail entry with the same Index and resets it from ItemImg. If
                // ItemImg's bitmap was decoded at a width other than 75, the file (the edited one
                // if present) is decoded again at the SCAN size for the list. A bitmap already 75
                // wide, or a null source, is passed on as is.
                for (int i = 0; i < scanViewModel.ListImage.Count; i++)
                {
                    if (scanViewModel.ListImage[i].Index == ItemImg.Index)
                    {
                        BitmapImage currentUriThumb = (BitmapImage)ItemImg.ImgSource;
                        if (currentUriThumb != null && currentUriThumb.DecodePixelWidth != 75)
                        {
                            // Convert large to short
                            var fileName = !string.IsNullOrEmpty(ItemImg.PathImageEdit) ? ItemImg.PathImageEdit : ItemImg.PathImageOriginal;
                            ImageInfo smallUpdateImageInfo = ItemImg.Clone();
                            ImageInfo smallTmpItemInfo = Utilities.BitmapImageFromUri(fileName, Enum.DECODEPIXEL.SCAN);
                            smallUpdateImageInfo.ImgSource = smallTmpItemInfo.ImgSource;
                            smallUpdateImageInfo.ImgSourceOriginal = smallTmpItemInfo.ImgSourceOriginal;
                            scanViewModel.ListImage[i].ResetInfo(smallUpdateImageInfo);
                            break;
                        }
                        else
                        {
                            scanViewModel.ListImage[i].ResetInfo(ItemImg);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        } 
        #endregion

        #region save event
        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // Clicks while the button is disabled are ignored. IsDefault lets Enter trigger Save
            // until Btn_Save_OnLostFocus clears it. SaveCtrl gets a new CancellationTokenSource
            // for this save, and the progress dialog opens before Saving runs; SaveFile or a
            // failed folder check closes it.
            if (!btn_Save.IsEnabled)
            {
                return;
            }
            btn_Save.IsDefault = true;
            btn_Save.IsEnabled = false;
            SaveCtrl.SaveTokenSource = new CancellationTokenSource();
            Utilities.ShowMessageProgress(true);
            Saving();
        }

        private void ShowMessageError(bool permissionWrite, bool isTooLong = false)
        {
            // Chooses the warning for a failed local folder check. A too-long name takes
            // precedence; otherwise permissionWrite false gives the no-save-permission text and
            // true the no-write-permission text. The box is shown synchronously on the UI thread
            // because ValidateLocalPathWhenSave runs on a worker thread.
            if(!isTooLong)
            {
                Utilities.RunInUiThreadSync(() =>
                {
                    MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = !permissionWrite ? Properties.Resources.MSG_SCAN_NO_PERMISSION_SAVE : Properties.Resources.MSG_SCAN_NO_PERMISSION_WRITE, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                });
                return;
            }

            Utilities.RunInUiThreadSync(() =>
            {
                MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.MSG_SCAN_NAME_TOO_LARGE, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow});
            });
        }

        private bool ValidateLocalPathWhenSave()
        {
            // Checks the local destination on the worker thread started by Saving. It fails when
            // the folder doesn't exist, when read access is denied, or when
            // Utilities.CheckFolderAccess returns 0 (write message) or 2 (name-too-long message);
            // any other result passes. Each failure closes the progress dialog first, because
            // Saving then returns without reaching SaveFile.
            var sPath = scanViewModel.scanSaveOption.SaveToCurrent.PathSaveImage;
            if (Directory.Exists(sPath))
            {
                if (!Utilities.CheckAccessControlType(new DirectoryInfo(sPath), System.Security.AccessControl.FileSystemRights.Read))
                {
                    Utilities.CloseDialog();
                    ShowMessageError(false);
                    return false;
                }
                int resultAccess = Utilities.CheckFolderAccess(sPath);
                if (resultAccess == 0)
                {
                    Utilities.CloseDialog();
                    ShowMessageError(true);
                    return false;
                }
                else
                {
                    if (resultAccess == 2)
                    {
                        Utilities.CloseDialog();
                        ShowMessageError(true, true);
                        return false;
                    }
                }
            }
            else
            {
                Utilities.CloseDialog();
                ShowMessageError(true);
                return false;
            }
            return true;
        }

        private async void Saving()
        {
            // Order matters. The folder is validated before any edit is committed, then a drawn
            // crop and a pending rotation are written to the current page's file, and only then
            // are the paths collected, so the saved files include the edits. SaveCtrl.IsSaving
            // stays true until SaveFile's finally, and while it is set AddCropLayout creates
            // adorners with locked thumbs.
            try
            {
                if (scanViewModel.scanSaveOption.SaveToCurrent.SaveToDes.Equals(Constants.LOCAL_NETWORK))
                {
                    bool result = false;
                    await Task.Run(() =>
                    {
                        result = ValidateLocalPathWhenSave();
                    });
                    // The dialog was already closed inside the folder check; only the Save button
                    // needs restoring.
                    if (!result)
                    {
                        btn_Save.IsEnabled = true;
                        return;
                    }
                }
                bool resultChanged = false;
                bool bResultEditCrop = false;
                btn_CancelEdit.IsEnabled = false;
                SaveCtrl.IsSaving = true;
                // A crop is committed whenever the crop panel is enabled and an adorner exists;
                // ChangeExpanderCrop returns true only in the second case.
                if (Exp_CROP.IsEnabled && ChangeExpanderCrop())
                {
                    // ChangeExpanderCrop returning true means m_ScanCropping is not null here.
                    m_ScanCropping.LockThumb(Visibility.Collapsed);
                    Gr_ScanParent.IsEnabled = false;
                    bResultEditCrop = await CropImageProcessing();
                }
                Gr_ScanParent.IsEnabled = false;

                resultChanged = await ChangeExpanderRotate();

                if (bResultEditCrop || resultChanged)
                {
                    scanViewModel.ImageOriginalUri = m_CurrentImgInfo;
                    scanViewModel.ImagePreviewUri = m_CurrentImgInfo;
                    scanEditCtrl.CreateListRotate(m_CurrentImgInfo);
                    UpdateListThumbnail(m_CurrentImgInfo);
                    m_WidthCrop = m_CurrentImgInfo.Width;
                    m_HeightCrop = m_CurrentImgInfo.Height;
                }


                // SaveFile isn't awaited; it restores the buttons and crop thumbs itself in its
                // finally block.
                string[] arrayInputPath = CreateListFilePath();
                SaveFile(arrayInputPath);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                Gr_ScanParent.IsEnabled = true;
                btn_CancelEdit.IsEnabled = false;
                btn_Save.IsEnabled = true;
                SaveCtrl.IsSaving = false;
                if (m_ScanCropping != null)
                {
                    m_ScanCropping.LockThumb(Visibility.Visible);
                }
            }
        }

        private async void SaveFile(string[] arrayInputPath)
        {
            // Passes the collected paths to saveCtrl.SaveImage, awaits the status, closes the
            // progress dialog and reports the result. A null or empty path list is reported as
            // OTHER without calling the saver. The finally block unlocks the page, records in
            // m_IsSaved whether this save succeeded and rebuilds the crop size list.
            bool isSaved = false;
            try
            {
                if (arrayInputPath != null && arrayInputPath.Length != 0)
                {
                    var errorCode = saveCtrl.SaveImage(arrayInputPath);
                    await errorCode;
                    Utilities.progressDialog.RequestClose();
                    // The task has completed at this point, so reading Result doesn't block.
                    isSaved = errorCode.Result == Enum.SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS;
                    ShowMessageWhenSaving(errorCode.Result);
                }
                else
                {
                    Utilities.progressDialog.RequestClose();
                    ShowMessageWhenSaving(Enum.SAVE_IMAGE_STATUS.OTHER);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                btn_Save.IsEnabled = true;
                btn_CancelEdit.IsEnabled = false;
                Gr_ScanParent.IsEnabled = true;
                m_IsSaved = isSaved;
                SaveCtrl.IsSaving = false;
                CalcDocumentSizeCrop();
                if (m_ScanCropping != null)
                {
                    m_ScanCropping.LockThumb(Visibility.Visible);
                }
            }
        }

        private void ShowMessageWhenSaving(Enum.SAVE_IMAGE_STATUS ErrorCode)
        {
            // Success turns the edited files into originals through ApplyImageAfterSave. Each
            // failure status maps to a warning text, with ERRORS_FROM_SERVICE showing
            // SaveFactory.ErrorFormCloud. CANCEL and unknown statuses fall to default, which only
            // logs, so no box appears.
            Logger.WriteInfo(LogMessage.SAVE_IMAGE_ERRORCODE, ErrorCode);
            string MsgContent = string.Empty;
            switch (ErrorCode)
            {
                case Enum.SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS:
                    ApplyImageAfterSave();
                    Logger.WriteInfo(LogMessage.SAVE_IMAGE_SUCCESS);
                    break;
                case Enum.SAVE_IMAGE_STATUS.OUT_OF_MEMORY:
                    MsgContent = Properties.Resources.MSG_SCAN_LOW_MEMORY_UNABLE_SAVE;
                    break;
                case Enum.SAVE_IMAGE_STATUS.SCAN_NAME_TOO_LARGE:
                    MsgContent = Properties.Resources.MSG_SCAN_NAME_TOO_LARGE;
                    break;
                case Enum.SAVE_IMAGE_STATUS.REFRESH_TOKEN_FAILD:
                    // error user token not found
                    MsgContent = Properties.Resources.UID_LOGIN_USER_PASS_FAILD;
                    break;
                case Enum.SAVE_IMAGE_STATUS.SAVE_SCAN_ERROR:
                case Enum.SAVE_IMAGE_STATUS.UPLOAD_OTHER:
                case Enum.SAVE_IMAGE_STATUS.OTHER:
                    MsgContent = Properties.Resources.MSG_UNEXPECTED_ERROR;
                    break;
                case Enum.SAVE_IMAGE_STATUS.UPLOAD_ERROR:
                    MsgContent = Properties.Resources.UID_UPLOAD_ERROR;
                    break;
                case Enum.SAVE_IMAGE_STATUS.NETWORK_ERROR:
                    MsgContent = Properties.Resources.UID_NETWORK_ERROR;
                    break;
                case Enum.SAVE_IMAGE_STATUS.ERRORS_FROM_SERVICE:
                    MsgContent = SaveFactory.ErrorFormCloud;
                    break;
                case Enum.SAVE_IMAGE_STATUS.UPLOAD_SERVER_ERROR:
                    MsgContent = Properties.Resources.MSG_UPLOAD_SERVER_ERROR;
                    break;
                default:
                    Logger.WriteError(LogMessage.SAVE_IMAGE_ERROR);
                    break;
            }

            if (!string.IsNullOrEmpty(MsgContent) && ErrorCode != Enum.SAVE_IMAGE_STATUS.CANCEL)
            {
                Utilities.RunInUiThreadSync(() =>
                {
                    MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = MsgContent, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                });
            }
        }

        private void ApplyImageAfterSave()
        {
            // After a save the edits become the new baseline. Each page with an edited file on
            // disk has its original deleted and the edited file moved to the original's path, and
            // its edit path cleared. The current page is reloaded at display size with a fresh
            // rotate list, and ListImgInfoOriginal is rebuilt from the saved state, so Cancel Edit
            // can't undo past the save.
            try
            {
                int ItemIndex = m_CurrentImgInfo.Index;
                ListImgInfoOriginal.Clear();

                // Delete original image and make edited to be original
                foreach (ImageInfo info in scanViewModel.ListImage)
                {
                    if (!string.IsNullOrEmpty(info.PathImageEdit))
                    {
                        if (File.Exists(info.PathImageEdit))
                        {
                            File.Delete(info.PathImageOriginal);
                            File.Move(info.PathImageEdit, info.PathImageOriginal);
                            info.PathImageEdit = string.Empty;
                        }
                    }
                }

                foreach (ImageInfo info in scanViewModel.ListImage)
                {
                    if (m_CurrentImgInfo.Index == info.Index)
                    {
                        ImageInfo tmpImageInfo = Utilities.BitmapImageFromUri(info.PathImageOriginal, Enum.DECODEPIXEL.DISPLAY);
                        tmpImageInfo.Index = info.Index;
                        m_CurrentImgInfo = tmpImageInfo;
                        scanViewModel.ImageOriginalUri = tmpImageInfo;
                        scanViewModel.ImagePreviewUri = tmpImageInfo;
                        scanViewModel.RotateList.Clear();
                        scanEditCtrl.CreateListRotate(tmpImageInfo);
                    }
                    ListImgInfoOriginal.Add(info.Clone());
                }


                if (lst_ListThumbPrev.Items.Count > 0)
                {
                    // Index is 1-based and the list 0-based: Index 3 selects item 2.
                    lst_ListThumbPrev.SelectedIndex = ItemIndex - 1;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Create list path, list will get to save
        /// </summary>
        /// <returns></returns>
        private string[] CreateListFilePath()
        {
            try
            {
                // Collects one path per page in list order, preferring an existing edited file
                // over the original. A page whose files are both missing is skipped, and an
                // exception returns null, which SaveFile handles like an empty list.
                List<string> arrPath = new List<string>();
                foreach (ImageInfo info in scanViewModel.ListImage)
                {
                    if (!string.IsNullOrEmpty(info.PathImageEdit) && File.Exists(info.PathImageEdit))
                    {
                        arrPath.Add(info.PathImageEdit);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(info.PathImageOriginal) && File.Exists(info.PathImageOriginal))
                        {
                            arrPath.Add(info.PathImageOriginal);
                        }
                    }
                }

                return arrPath.ToArray();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return null;
            }
        }

        #endregion

        #region CROPPPING
        private void cbx_CroptoPaper_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With the crop panel open, a chosen paper size redraws the adorner from 0,0 in NORMAL
            // mode, using the sizes in the pixel boxes, and updates Cancel Edit from the paper's
            // pixel size. The pixel boxes become editable only for an entry whose name contains
            // the localized Custom label.
            if (Exp_CROP.IsExpanded)
            {
                var pageSize = (sender as ComboBox).SelectedItem as PageSize;
                if (pageSize!=null)
                {
                    AddCropLayout(Enum.SCAN_CROP_MODE.NORMAL, true);
                    SetStatusCancelEditWhenCrop((int)pageSize.WidthPixel, (int)pageSize.HeightPixel);

                    bool isEnableCustom = pageSize.PageName.Contains(Properties.Resources.UID_SCAN_CUSTOM);
                    tb_CropPxHeight.IsEnabled = isEnableCustom;
                    tb_CropPxWidth.IsEnabled = isEnableCustom;
                }


            }
        }

        private void CropPxWidthOrHeight_LostFocus(object sender, RoutedEventArgs e)
        {
            // When both boxes have text, the typed size is applied with NORMAL_CHANGE_RECT, which
            // keeps the adorner's position and skips the orientation swap. The boxes are then
            // rewritten with the clamped whole-pixel sizes: typing 100 on a 2480-wide image shows
            // 305.
            try
            {
                if (!string.IsNullOrEmpty(tb_CropPxWidth.Text) && !string.IsNullOrEmpty(tb_CropPxHeight.Text))
                {
                    AddCropLayout(Enum.SCAN_CROP_MODE.NORMAL_CHANGE_RECT, false);
                    SetStatusCancelEditWhenCrop((int)m_WidthCrop, (int)m_HeightCrop);
                }
                tb_CropPxWidth.Text = ((int)m_WidthCrop).ToString();
                tb_CropPxHeight.Text = ((int)m_HeightCrop).ToString();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        private void img_Preview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // When the preview resizes with the crop panel open, the adorner is redrawn for the
            // new on-screen size with its position scaled and no orientation swap.
            if (Exp_CROP.IsExpanded)
            {
                AddCropLayout(Enum.SCAN_CROP_MODE.AUTO_CHANGE_RECT, true, true);
            }
        }

        /// <summary>
        /// Expanded crop and show detail
        /// </summary>
        private void AddCropLayout(Enum.SCAN_CROP_MODE cropMode = Enum.SCAN_CROP_MODE.NORMAL, bool ReDrawCrop = false, bool sizeOfImagePreviewChanged = false)
        {
            try
            {
                // The requested size is read from the pixel text boxes. A box that doesn't parse
                // leaves 0, which the clamping below raises to the minimum.
                m_WidthCrop = 0;
                double.TryParse(tb_CropPxWidth.Text, out m_WidthCrop);

                m_HeightCrop = 0;
                double.TryParse(tb_CropPxHeight.Text, out m_HeightCrop);


                // Swap width height to correct orientation
                if (m_CurrentImgInfo.Width > m_CurrentImgInfo.Height && m_WidthCrop < m_HeightCrop && cropMode != Enum.SCAN_CROP_MODE.NORMAL_CHANGE_RECT && sizeOfImagePreviewChanged == false)
                {
                    var tmp = m_WidthCrop;
                    m_WidthCrop = m_HeightCrop;
                    m_HeightCrop = tmp;
                }

                // Each side is clamped between the minimum (305 wide, 304 high) and the image
                // size, and an image smaller than the minimum uses its full size. For a 2480-wide
                // image, 3000 becomes 2480 and 200 becomes 305; a 250-wide image gives 250.
                if (m_CurrentImgInfo.Width >= 305)
                {
                    m_WidthCrop = m_WidthCrop > m_CurrentImgInfo.Width ? m_CurrentImgInfo.Width : m_WidthCrop;
                    m_WidthCrop = m_WidthCrop < 305 ? 305 : m_WidthCrop;
                }
                else
                {
                    m_WidthCrop = m_CurrentImgInfo.Width;
                }

                if (m_CurrentImgInfo.Height >= 304)
                {
                    m_HeightCrop = m_HeightCrop > m_CurrentImgInfo.Height ? m_CurrentImgInfo.Height : m_HeightCrop;
                    m_HeightCrop = m_HeightCrop < 304 ? 304 : m_HeightCrop;
                }
                else
                {
                    m_HeightCrop = m_CurrentImgInfo.Height;
                }

                // Get position of img_Preview
                m_FrameworkElement = img_Preview;
                if (m_FrameworkElement != null)
                {
                    // UpdateLayout makes ActualWidth and ActualHeight current before the ratios
                    // below use them.
                    this.UpdateLayout();
                }


                scanViewModel.scanEdit.WidthCropPixel = m_WidthCrop;
                scanViewModel.scanEdit.HeightCropPixel = m_HeightCrop;

                // These ratios map image pixels to preview pixels. A 2480 x 3508 image shown at
                // 620 x 877 gives 0.25 for both, so a 2000-pixel crop width is 500 on screen.
                double ratioWidth = m_FrameworkElement.ActualWidth / m_CurrentImgInfo.Width;
                double ratioHeight = m_FrameworkElement.ActualHeight / m_CurrentImgInfo.Height;

                double widthCrop = m_WidthCrop * ratioWidth;
                double heightCrop = m_HeightCrop * ratioHeight;

                double newX = 0;
                double newY = 0;

                // Change height, width, rect crop, but do not reset X = 0 and Y = 0
                if (cropMode != Enum.SCAN_CROP_MODE.NORMAL && m_ScanCropping != null)
                {
                    var oldRect = m_ScanCropping.ClippingRectangle;
                    double zoomWidth = m_ScanCropping.ClippingRectangle.Width;
                    double zoomHeight = m_ScanCropping.ClippingRectangle.Height;
                    // AUTO_CHANGE_RECT scales the old origin by new over old on-screen size: X =
                    // 40 with old width 400 and new width 500 becomes 50. NORMAL_CHANGE_RECT keeps
                    // the old origin, while NORMAL, or no existing adorner, starts at 0,0.
                    if (cropMode == Enum.SCAN_CROP_MODE.AUTO_CHANGE_RECT)
                    {
                        newX = m_ScanCropping.ClippingRectangle.X * widthCrop / zoomWidth;
                        newY = m_ScanCropping.ClippingRectangle.Y * heightCrop / zoomHeight;
                    }
                    else
                    {
                        newX = m_ScanCropping.ClippingRectangle.X;
                        newY = m_ScanCropping.ClippingRectangle.Y;
                    }

                    // The origin is pulled back so the rectangle stays inside the preview.
                    if (widthCrop + newX > m_FrameworkElement.ActualWidth)
                    {
                        newX = m_FrameworkElement.ActualWidth - widthCrop;
                    }

                    if (heightCrop + newY > m_FrameworkElement.ActualHeight)
                    {
                        newY = m_FrameworkElement.ActualHeight - heightCrop;
                    }
                }

                // These ratios are static on Cropping, so they hold for every Cropping instance.
                Cropping.xRatio = m_FrameworkElement.ActualWidth / m_CurrentImgInfo.Width;
                Cropping.yRatio = m_FrameworkElement.ActualHeight / m_CurrentImgInfo.Height;

                Rect tmpRect = new Rect(newX, newY, Math.Round(widthCrop, 0), Math.Round(heightCrop, 0));

                AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(m_FrameworkElement);

                if (aLayer != null)
                {
                    // The adorner is rebuilt only when asked or when the on-screen rectangle
                    // changed; a call with the same rectangle keeps the existing adorner.
                    if (ReDrawCrop || !tmpRect.Equals(m_Rect))
                    {
                        if (m_FrameworkElement != null)
                        {
                            RemoveCropLayout();
                        }
                        m_Rect = tmpRect;

                        // The adorner gets the same 305 x 304 minimum as the clamping above.
                        m_ScanCropping = new Cropping(m_FrameworkElement, tmpRect, 305.00, 304.00);
                        m_ScanCropping.CropChanged += M_ScanCropping_CropChanged;
                        // Disable change size crop when saving 
                        if (SaveCtrl.IsSaving)
                        {
                            m_ScanCropping.LockThumb(Visibility.Collapsed);
                        }

                        aLayer.Add(m_ScanCropping);

                        SetClipColorGrey();
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        private void M_ScanCropping_CropChanged(object sender, RoutedEventArgs e)
        {
            // When the user drags the adorner, its on-screen size is turned back into image
            // pixels: 500 on screen at a ratio of 4 is 2000. The paper list selects the entry
            // whose pixel size matches to the nearest pixel; no match, or a match on the last
            // entry, selects the last entry and unlocks the pixel boxes. Its handler is detached
            // meanwhile so that selection doesn't redraw the adorner.
            cbx_CroptoPaper.SelectionChanged -= cbx_CroptoPaper_SelectionChanged;
            try
            {
                // Cropping area change
                if (m_ScanCropping != null)
                {
                    double ratioWidth = m_CurrentImgInfo.Width / m_FrameworkElement.ActualWidth;
                    double ratioHeight = m_CurrentImgInfo.Height / m_FrameworkElement.ActualHeight;

                    double widthValue = m_ScanCropping.ClippingRectangle.Width * ratioWidth;
                    double heightValue = m_ScanCropping.ClippingRectangle.Height * ratioHeight;

                    scanViewModel.scanEdit.WidthCropPixel = (int)Math.Round(widthValue, 0);
                    scanViewModel.scanEdit.HeightCropPixel = (int)Math.Round(heightValue, 0);

                    m_WidthCrop = widthValue;
                    m_HeightCrop = heightValue;

                    SetStatusCancelEditWhenCrop((int)widthValue, (int)heightValue);

                    ObservableCollection<PageSize> paperSizeListCrop = scanViewModel.scanEdit.DocumentSizeListCrop;
                    
                    PageSize cropSize = paperSizeListCrop.Where(entity => entity.HeightPixel == Math.Round(heightValue) && entity.WidthPixel == Math.Round(widthValue)).FirstOrDefault();

                    if (cropSize != null && cropSize != paperSizeListCrop[paperSizeListCrop.Count - 1])
                    {
                        cbx_CroptoPaper.SelectedItem = cropSize;
                        tb_CropPxHeight.IsEnabled = false;
                        tb_CropPxWidth.IsEnabled = false;
                    }
                    else
                    {
                        cbx_CroptoPaper.SelectedIndex = paperSizeListCrop.Count() - 1;
                        tb_CropPxHeight.IsEnabled = true;
                        tb_CropPxWidth.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                cbx_CroptoPaper.SelectionChanged += cbx_CroptoPaper_SelectionChanged;
            }
        }

        /// <summary>
        /// when change, enable/disable cancel button
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        private void SetStatusCancelEditWhenCrop(int Width, int Height)
        {
            try
            {
                // Cancel Edit stays off only when the size is the full image in whole pixels and
                // the page has no edited file; a smaller crop or an earlier edit enables it.
                if (Width == (int)m_CurrentImgInfo.Width && Height == (int)m_CurrentImgInfo.Height && string.IsNullOrEmpty(m_CurrentImgInfo.PathImageEdit))
                {
                    btn_CancelEdit.IsEnabled = false;
                }
                else
                {
                    btn_CancelEdit.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        ///  Remove crop layout
        /// </summary>
        private void RemoveCropLayout()
        {
            try
            {
                // Until AddCropLayout has set m_FrameworkElement nothing is removed and m_Rect is
                // kept. Otherwise m_Rect is cleared, and when both layer and adorner exist the
                // adorner is removed and m_ScanCropping becomes null.
                if (m_FrameworkElement != null)
                {
                    AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(m_FrameworkElement);
                    m_Rect = new Rect();
                    if (aLayer != null && m_ScanCropping != null)
                    {
                        aLayer.Remove(m_ScanCropping);
                        m_ScanCropping = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        private void SetClipColorGrey()
        {
            try
            {
                if (m_ScanCropping != null)
                {
                    // The adorner's Fill is black with alpha 110 of 255, a partly transparent
                    // shade.
                    Media.Color dcolor = Media.Colors.Black;
                    dcolor.A = 110;
                    m_ScanCropping.Fill = new Media.SolidColorBrush(dcolor);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        private void Image_Crop_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Starts a crop at full image size. The image comes from the view model, the crop
            // sizes and pixel boxes are set to its size, and the adorner is drawn from 0,0. The
            // paper list then selects its last entry with the pixel boxes unlocked, with its
            // handler detached so that selection doesn't redraw the adorner.
            cbx_CroptoPaper.SelectionChanged -= cbx_CroptoPaper_SelectionChanged;
            try
            {
                m_CurrentImgInfo = scanViewModel.ImageOriginalUri;
                m_WidthCrop = m_CurrentImgInfo.Width;
                m_HeightCrop = m_CurrentImgInfo.Height;
                // setup crop size
                scanViewModel.scanEdit.WidthCropPixel = (int)m_WidthCrop;
                scanViewModel.scanEdit.HeightCropPixel = (int)m_HeightCrop;

                tb_CropPxWidth.Text = ((int)m_WidthCrop).ToString();
                tb_CropPxHeight.Text = ((int)m_HeightCrop).ToString();

                AddCropLayout(Enum.SCAN_CROP_MODE.NORMAL, true);

                btn_CancelEdit.IsEnabled = !string.IsNullOrEmpty(m_CurrentImgInfo.PathImageEdit);
                cbx_CroptoPaper.SelectedIndex = scanViewModel.scanEdit.DocumentSizeListCrop.Count() - 1;
                tb_CropPxHeight.IsEnabled = true;
                tb_CropPxWidth.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                cbx_CroptoPaper.SelectionChanged += cbx_CroptoPaper_SelectionChanged;
            }
        }

        #endregion

        #region Open Save In dialog
        private void btn_SaveOption_Click(object sender, RoutedEventArgs e)
        {
            // Opens the destination picker for the chosen Save To entry: a folder dialog for
            // LOCAL_NETWORK, otherwise the cloud browser. The main window is dimmed and disabled
            // around it, and nothing happens without a selection or a main window.
            if (cbx_SaveTo.SelectedItem != null)
            {
                if(SwitchPages.MWindow ==null)
                {
                    return;
                }
                SwitchPages.MWindow.ShowOverlayAsync();
                SwitchPages.MWindow.IsEnabled = false;
                try
                {
                    var entity = cbx_SaveTo.SelectedItem as SaveTo;
                    if (entity.SaveToDes.Equals(Constants.LOCAL_NETWORK))
                    {
                        OpenFileDialogLocal();
                    }
                    else
                    {
                        OpenBrowseCloudDialog();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                }
                SwitchPages.MWindow.HideOverlayAsync();
                SwitchPages.MWindow.IsEnabled = true;
            }
        }

        /// <summary>
        /// By default will save uri into text firld.
        /// </summary>
        private void OpenFileDialogLocal()
        {
            try
            {
                // The chosen folder must pass the same checks as saving: read access, and
                // Utilities.CheckFolderAccess returning neither 0 (no-permission message) nor 2
                // (name-too-long message). Only then are the save path and its display text
                // updated; a rejected or cancelled choice keeps the old path.
                // SwitchPages.BrowserDialog is true while the dialog is open and cleared in
                // finally.
                SwitchPages.BrowserDialog = true;
                Forms.FolderBrowserDialog folder = new Forms.FolderBrowserDialog();
                folder.SelectedPath = scanViewModel.scanSaveOption.SaveToCurrent.PathSaveImage;
                if (folder.ShowDialog() == Forms.DialogResult.OK)
                {
                    if(!string.IsNullOrEmpty(folder.SelectedPath))
                    {
                        if (!Utilities.CheckAccessControlType(new DirectoryInfo(folder.SelectedPath), System.Security.AccessControl.FileSystemRights.Read))
                        {
                            MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.MSG_SCAN_NO_PERMISSION_SAVE, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                            return;
                        }

                        int resultAccess = Utilities.CheckFolderAccess(folder.SelectedPath);
                        if (resultAccess == 0)
                        {
                            MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.MSG_SCAN_NO_PERMISSION_SAVE, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                            return;
                        }
                        if (resultAccess == 2)
                        {
                            MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.MSG_SCAN_NAME_TOO_LARGE, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                            return;
                        }

                        scanViewModel.scanSaveOption.SaveToCurrent.PathSaveImage = folder.SelectedPath;
                        scanViewModel.scanSaveOption.ReCreateDisplayPath();
                    }                   
                }
            }
            catch(PathTooLongException ptoe)
            {
                // A path too long for the file system APIs gets the same name-too-long message.
                Logger.WriteError(ptoe);
                MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.OK, MessageHeader = Enum.MSG_HEADER.WARNING, MessageContent = Properties.Resources.MSG_SCAN_NAME_TOO_LARGE, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                SwitchPages.BrowserDialog = false;
            }
        }


        private async void OpenBrowseCloudDialog()
        {
            // Shows the cloud browser for the current Save To cloud as a dialog, then rebuilds the
            // displayed path from whatever it selected.
            await SwitchPages.ShowWindowDialog(new BrowseCloudService(scanViewModel.scanSaveOption.SaveToCurrent.Cloud));
            scanViewModel.scanSaveOption.ReCreateDisplayPath();
        }
        #endregion

        /// <summary>
        /// Restore default
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_restore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After confirmation, resets settings, pages and save options. Brightness and
                // contrast go to 0, the first source and color entries and the default resolution
                // are chosen, and the paper size follows the locale. The button returns to Scan,
                // and pages, edits and their files are removed. The save target becomes the first
                // entry pointing at the user's Pictures folder.
                Enum.MSG_RESULT result = MessageUtils.ShowMessage(new MessageBoxSettings { MessageType = Enum.MSG_TYPE.YES_NO, MessageHeader = Enum.MSG_HEADER.CONFIRM, MessageContent = Properties.Resources.MSG_SCAN_REVER_DEFAULT, ShowProcessing = Visibility.Collapsed, ShowIconSource = Visibility.Visible, ParentWindow = SwitchPages.MWindow });
                if (result == Enum.MSG_RESULT.NO)
                {
                    return;
                }
                sldContrast.Value = 0;
                Sld_Brightness.Value = 0;
                cbx_Source.SelectedIndex = 0;
                scanViewModel.capability.ResolutionNameCurrent = "";
                scanSettingCtrl.SetDefaultResolution();
                cbx_ColorSetting.SelectedIndex = 0;
                btn_Scan.Tag = "SCAN";
                btn_Scan.Content = Properties.Resources.UID_SCAN;

                // Set paper page to default
                scanViewModel.capability.PageNameCurrent = Utilities.GetPageNameFromLocale();

                RemoveCropLayout();
                m_CurrentImgInfo = null;
                Exp_CROP.IsExpanded = false;
                Exp_Rotate.IsExpanded = false;
                Gr_Settings.IsEnabled = true;
                btn_Save.IsEnabled = false;
                Gr_option.IsEnabled = false;
                #region Reset Value
                btn_CancelEdit.IsEnabled = false;
                scanViewModel.ImagePreviewUri = null;
                scanViewModel.ImageOriginalUri = null;
                scanViewModel.IsScanning = true;
                scanViewModel.ScanningPageNumber = string.Empty;
                m_Rect = new Rect();
                m_WidthCrop = 0;
                m_HeightCrop = 0;
                ListImgInfoOriginal.Clear();
                scanViewModel.ListImage.Clear();
                scanViewModel.RotateList.Clear();
                Utilities.DeleteAllFile(m_FolderScanImage);
                #endregion

                #region Reset Save option
                cb_SaveAsFileType.SelectedIndex = 0;
                scanViewModel.scanSaveOption.FileName = string.Empty;
                cbx_SaveTo.SelectedIndex = 0;
                scanViewModel.scanSaveOption.SaveToCurrent.PathSaveImage = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                scanViewModel.scanSaveOption.ReCreateDisplayPath();
                scanViewModel.scanSaveOption.IsSaveSinglePage = false;
                scanViewModel.scanSaveOption.DisplaySaveSinglePage = DocumentDevicePortalLibrary.Common.Visibility.Collapsed;
                #endregion

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
		public void Dispose()
		{
            // Dispose pattern; saveCtrl is the one object this page releases.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            saveCtrl.Dispose();
        }

        private void LockControlWhenChangeScanIcon(bool isLock)
        {
            // Freezes the page while another scanner's settings load: the main window, page root,
            // scan icon list and crop thumbs follow the reverse of isLock.
            // m_IsLoadScanIconSettings records the lock so back requests are ignored meanwhile. A
            // later call with false is needed to unlock.
            if (SwitchPages.MWindow != null)
            {
                SwitchPages.MWindow.SetEnableMain(!isLock);
            }

            Gr_ScanParent.IsEnabled = !isLock;
            Gr_ScanIcon.IsEnabled = !isLock;

            if (m_ScanCropping != null)
            {
                m_ScanCropping.LockThumb(!isLock ? Visibility.Visible : Visibility.Collapsed);
            }

            m_IsLoadScanIconSettings = isLock;

        }
        #region Scan Icon

        private async void cbx_ListScanner_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switches to the scanner whose icon was picked when its device ID differs from
            // m_DeviceID. If the switch fails, the previously selected icon from RemovedItems is
            // put back. When a switch was attempted, the resolution list is rebuilt and the page
            // unlocked in finally.
            bool isResetUI = false;
            try
            {
                string tmpDeviceID = m_DeviceID;

                ScanIcon currentScanIcon = scanViewModel.ScanIcon.CurrentScanIcon;
                Logger.WriteInfo(LogMessage.SCAN_ICON_CHANGED, currentScanIcon?.DeviceID);

                if (currentScanIcon != null && !m_DeviceID.Equals(currentScanIcon.DeviceID))
                {
                    isResetUI = true;
                    bool result = await ChangeScanSettings(currentScanIcon);
                    if (!result && e.RemovedItems != null && e.RemovedItems.Count > 0)
                    {
                        Logger.WriteInfo(LogMessage.SCAN_ICON_CHANGE_RESULT, false);
                        scanViewModel.ScanIcon.CurrentScanIcon = (ScanIcon)e.RemovedItems[0];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                if (isResetUI)
                {
                    scanSettingCtrl.ResolutionListChange();
                    LockControlWhenChangeScanIcon(false);
                }
            }
        }

        public async Task<bool> ChangeScanSettings(ScanIcon scannerIcon)
        {
            // Locks the page and stores the current capability under the old scanner ID. Then it
            // switches m_DeviceID and the settings controller, clears the capability, and stores
            // it under the new ID, adding an entry for a first-time scanner. The real settings are
            // read on a worker thread. On failure the old scanner's stored settings and ID come
            // back. Returns false on failure or exception; unlocking is left to the caller.
            bool result = true;
            try
            {
                string restoreDeviceId = m_DeviceID;

                LockControlWhenChangeScanIcon(true);
                SetupCurrrentScanSetting();

                m_DeviceID = scannerIcon.DeviceID;
                scanSettingCtrl.SetDeviceID(m_DeviceID);

                scanViewModel.capability.Clear();
                scanViewModel.capability.ScannerID = m_DeviceID;

                SetupCurrrentScanSetting();
                Enum.SCANERRORCODE errorCode = await Task.Run(() => scanSettingCtrl.RegetSettingsFromScanner());

                // WIA is the success code here; success retargets the device and the cloud model
                // name.
                if (errorCode == Enum.SCANERRORCODE.WIA)
                {
                    Logger.WriteInfo(LogMessage.SCAN_ICON_CHANGE_RESULT, true);
                    SetupScanInfo();
                }
                else
                {
                    result = false;
                    Logger.WriteInfo(LogMessage.SCAN_ICON_CHANGE_RESULT, false);
                    // The error box appears only when SwitchPages.LastPage is the
                    // PrintScanHub.View.Scan page.
                    PrintScanHub.View.Scan scan = SwitchPages.LastPage as PrintScanHub.View.Scan;
                    if (scan != null)
                    {
                        ShowMessageWhenScanError(errorCode);
                    }
                    RestoreCurrrentScanSetting(restoreDeviceId);
                    m_DeviceID = restoreDeviceId;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Logger.WriteError(ex);
            }
            return result;
        }

        public async Task ReloadScanIconData()
        {
            // Scan_Loaded runs this on visits after the first. If switching to the selected icon's
            // scanner fails, the lock flag is cleared by hand so ButtonStyle_EventActionBack isn't
            // ignored, and the page leaves through that handler. The page is unlocked either way.
            Logger.WriteInfo(LogMessage.RELOAD_SCAN_ICON_DATA_START);
            try
            {
                // check to see if the device id of current scanner icon has changed
                // if yes then change to current scan icon
                ScanIcon currentScanIcon = scanViewModel.ScanIcon.CurrentScanIcon;
                if (currentScanIcon != null && !m_DeviceID.Equals(currentScanIcon.DeviceID))
                {
                    bool result = await ChangeScanSettings(currentScanIcon);
                    if (!result)
                    {
                        // Go back to main screen
                        // Need to reset lock button
                        m_IsLoadScanIconSettings = false;
                        ButtonStyle_EventActionBack(null, null);
                    }
                    LockControlWhenChangeScanIcon(false);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            Logger.WriteInfo(LogMessage.RELOAD_SCAN_ICON_DATA_END);
        }

        private void SetupScanInfo()
        {
            // After a successful switch, makes the new scanner the device's target, sets its
            // default scan icon data and passes its model name to the cloud settings, as
            // Scan_Loaded does on load.
            Device.m_CurrentDevice.SetTargetScanner(m_DeviceID);
            DIInstance.ScanIconSettings.SetDefaultScanIconData(m_PhysicalDeviceID,m_DeviceID);
            var modelName = Device.m_CurrentDevice.TargetScanner.ModelForScan.ToString();
            CloudContext.Current.Settings.ModelName = modelName;
            Logger.WriteInfo(LogMessage.CLOUD_SET_MODEL_NAME, modelName);
        }

        void RestoreCurrrentScanSetting(string deviceId)
        {
            StoreScanData tmpScanPageCtrl = scanDataOriginal.CurrentStoreScanData;
            //When error not found => revert to selected icon
            //when saving => inverse listScan => no effect
            //when success => just restore selecttion

            if (tmpScanPageCtrl != null)
            {
                // Finds the stored settings for deviceId in the current device record. If found,
                // they become current again and a clone, not the stored object, is restored into
                // the live capability; with no record or entry nothing changes.
                ScanSettings tmpScanSetting = tmpScanPageCtrl.ListScannerSettings.Where(entity => entity.ScannerID.Equals(deviceId)).FirstOrDefault();
                if (tmpScanSetting != null)
                {
                    tmpScanPageCtrl.CurrentScanSettings = tmpScanSetting;
                    scanViewModel.capability.RestoreData(tmpScanPageCtrl.CurrentScanSettings.Clone());
                }
            }

        }

        void SetupCurrrentScanSetting()
        {
            // Stores the live capability under m_DeviceID in the current device record. An
            // existing entry takes a clone through RestoreData, a missing one is added as a new
            // clone, and either becomes CurrentScanSettings.
            StoreScanData tmpScanPageCtrl = scanDataOriginal.CurrentStoreScanData;
            if (tmpScanPageCtrl != null)
            {
               
                ScanSettings scanSettings = tmpScanPageCtrl.ListScannerSettings.Where(entity => entity.ScannerID.Equals(m_DeviceID)).FirstOrDefault();
                // Old device
                //Backup default value for unavailable
                if (scanSettings != null)
                {
                    scanSettings.RestoreData(scanViewModel.capability.Clone());
                    tmpScanPageCtrl.CurrentScanSettings = scanSettings;
                }
                else
                {
                    // new device -> setup default
                    scanSettings = scanViewModel.capability.Clone();
                    tmpScanPageCtrl.ListScannerSettings.Add(scanSettings);
                    tmpScanPageCtrl.CurrentScanSettings = scanSettings;

                }
            }
            else // restore default = > CreateListpage
            {
                CreateListPage();
            }
        }

        #endregion

        private void Numeric_LostFocus(object sender, RoutedEventArgs e)
        {
            int value = 0;
           NumericUpDown numeric= sender as NumericUpDown;
            if (numeric==null)
            {
                return;
            }
            // When focus leaves, a brightness or contrast value that doesn't parse as a whole
            // number is reset to 0, for example an empty value or 1.5; other senders are ignored.
            if (!int.TryParse(numeric.Value.ToString(), out value))
            {
                if (numeric.Name.Equals(Numeric_brightness.Name))
                {
                    Numeric_brightness.Value = 0;
                }
                if (numeric.Name.Equals(Numeric_Contrast.Name))
                {
                    Numeric_Contrast.Value = 0;
                }
            }
        }

        private void Numeric_KeyDown(object sender, KeyEventArgs e)
        {
           
            // Keyboard rules for the numeric boxes. Shift+Tab goes back to the slider (brightness
            // box to Sld_Brightness, any other to sldContrast), and period and decimal keys are
            // swallowed so only whole numbers can be typed. Enter moves from brightness to
            // sldContrast and from any other box to btn_Scan.
            NumericUpDown numeric = sender as NumericUpDown;
            if (e.Key == Key.Tab)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    if (numeric != null && numeric.Name.Equals("Numeric_brightness"))
                    {
                        Sld_Brightness.Focus();
                    }
                    else
                    {
                        sldContrast.Focus();
                    }
                    e.Handled = true;
                }
            }
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Enter)
            {
                if (numeric != null)
                {
                    if (numeric.Name == Numeric_brightness.Name)
                    {
                        sldContrast.Focus();
                    }
                    else
                    {
                        btn_Scan.Focus();
                    }
                }
            }

        }

        private void Lst_ListRotate_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The preview wheel event is stopped, and a bubbling MouseWheel event is raised from
            // lst_ListRotate instead. Wheel scrolling over the rotate list then reaches its
            // containers rather than being consumed inside the list.
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent
            };
            lst_ListRotate.RaiseEvent(eventArg);
        }
        private async void Cbx_SaveTo_OnDropDownOpened(object sender, EventArgs e)
        {
            // Any cloud reload still running is cancelled and a fresh one starts each time the
            // Save To list opens; closing the list cancels it again.
            saveCtrl.CancelReloadListCloud();
            await saveCtrl.ReloadListCloudAsync();
        }

        private void Cbx_SaveTo_OnDropDownClosed(object sender, EventArgs e)
        {
            saveCtrl.CancelReloadListCloud();
        }

        private void Btn_Save_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Ends the Enter-to-save behaviour that btn_Save_Click turned on.
            btn_Save.IsDefault = false;
        }
    }
}
