/*
 * Shows the management page for one physical device and hands the main window back to the main
 * screen when the user leaves. The constructor builds a `ManagementInfoViewModel`, stores it in a
 * static field and binds it. It also sets the main window title and swallows Backspace on both the
 * page and the main window. `UpdateManagement` is started by the caller right after navigating
 * here. `Page_Loaded` subscribes to the static `PreviousButton.EventActionBack`. That handler
 * restores the main window's template, title and header, navigates back, finishes management and
 * detaches every handler this page attached.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PrintScanHub.Common;
using PrintScanHub.View.UserControls;
using PrintScanHub.Properties;
using System.Windows.Threading;
using Visibility = System.Windows.Visibility;

namespace PrintScanHub.View
{
    public partial class ManagementWindow : Page
    {
        /// <summary>
        /// Set true by each constructor and set false only after a successful back navigation in
        /// `Management_EventActionBack`.
        /// </summary>
        public static bool IsShowWindow { get; set; }
        /// <summary>
        /// Static, so it always holds the view model of the most recently constructed page; the
        /// back handler finishes management through it.
        /// </summary>
        public static ManagementInfoViewModel ViewModel;

        public ManagementWindow(PhysicalDevice currentDevice)
        {
            InitializeComponent();

            if (Constants.IsSupportRTL)
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
            //Create view model
            ViewModel = new ManagementInfoViewModel(currentDevice);
            DataContext = ViewModel;
           
            if (ViewModel.JobList != null)
            {
                // Lets `JobList` be changed from other threads while it is bound; WPF takes this
                // per-page lock object whenever it reads the collection.
                BindingOperations.EnableCollectionSynchronization(ViewModel.JobList, new object());
            }
            if (SwitchPages.MWindow != null)
            {
                if (Constants.IsSupportRTL)
                {
                    // The left-to-right marks (`U+200E`) around the device name keep it in its own
                    // reading order inside a right-to-left title.
                    SwitchPages.MWindow.Title = Properties.Resources.UID_MNG_DEVICE_MANAGEMENT + " " + '\u200E' + currentDevice.DisplayName + '\u200E';
                }
                else
                {
                    SwitchPages.MWindow.Title = Properties.Resources.UID_MNG_DEVICE_MANAGEMENT + " " + currentDevice.DisplayName;
                }
                // Also handled on the main window, because key presses there do not reach this
                // page; the `finally` block of the back handler removes it.
                SwitchPages.MWindow.KeyDown += ManagementWindow_KeyDown;
            }
            KeyDown += new System.Windows.Input.KeyEventHandler(ManagementWindow_KeyDown);
            IsShowWindow = true;
        }
        
        /// <summary>
        /// `async void`, so callers cannot await it; the management click navigates here first and
        /// then starts this refresh without waiting.
        /// </summary>
        public async void UpdateManagement()
        {
            await ViewModel.UpdateManagementinfoForeground();
        }
        private void ManagementWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking Backspace handled stops later handlers on the route from acting on it; every
            // other key passes through.
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// When user come back, remove events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Management_EventActionBack(object sender, EventArgs e)
        {
            // Returns before the `try` block, so with no main window none of the handlers are
            // detached.
            if (SwitchPages.MWindow == null)
            {
                return;
            }
			try
            {
                //check if we can go back
                if (SwitchPages.MWindow.MainFrame.NavigationService.CanGoBack)
                {

                    PreviousButton.EventActionBack -= Management_EventActionBack;

                    SwitchPages.MWindow.UCtr_Header.Visibility = Visibility.Visible;

                    // These steps put back the main screen's window template, product-name title,
                    // title template, 20-unit title bar and button colour, which the device pages
                    // replace.
                    SwitchPages.MWindow.Template = (ControlTemplate)TryFindResource("WindowTemplateKey");

                    SwitchPages.MWindow.Title = Utilities.GetAssemblyAttribute<System.Reflection.AssemblyProductAttribute>(a => a.Product);
                    SwitchPages.MWindow.TitleTemplate = (DataTemplate)TryFindResource("ResetPrintScanHubTempleteTitle");

                    SwitchPages.MWindow.TitlebarHeight = 20;
                    SwitchPages.mainWindowViewModel.Foreground = Constants.BG_COLOR_BUTTON_ORIGINAL;

                    SwitchPages.MWindow.MainFrame.GoBack();

                    SwitchPages.MWindow.wp_IconHelp.Visibility = Visibility.Visible;

                    //Finish management
                    ViewModel.ExecuteManagementFinishEvent();
                    IsShowWindow = false;
                }
            }
             catch(Exception ex)
            {
                // A failure anywhere in the restore sequence is only logged; the `finally` block
                // still detaches the handlers.
                Logger.WriteError(ex);
            }
            finally
            {
                if (SwitchPages.MWindow != null)
                {
                    SwitchPages.MWindow.KeyDown -= ManagementWindow_KeyDown;
                }
                this.KeyDown -= ManagementWindow_KeyDown;
                PreviousButton.EventActionBack -= Management_EventActionBack;
                // Runs after the page has detached itself from the static back-button event.
                GC.Collect();
            }
        }

        /// <summary>
        /// Remove Even when user click Previous Button
        /// </summary>
        public void UnRegisEventActionBack()
        {
            PreviousButton.EventActionBack -= Management_EventActionBack;
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //register event back
            PreviousButton.EventActionBack += Management_EventActionBack;
            // Detaches itself, so a second `Loaded` event does not add a second back-button
            // subscription.
            this.Loaded -= new RoutedEventHandler(Page_Loaded);
        }

    }
}
