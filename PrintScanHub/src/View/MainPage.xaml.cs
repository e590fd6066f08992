using DocumentDevicePortalLibrary.ViewModel;
using Microsoft.Win32;
using PrintScanHub.Common;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PrintScanHub.View
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        public MainPage(MainPageViewModel mainPageViewModel)
        {
            this.InitializeComponent();

            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            this.DataContext = mainPageViewModel;

            DeviceListViewModel devicesViewModel = mainPageViewModel.DeviceListVM;
            // The device list is refilled off the UI thread; this lets the device ListView read
            // it under a private lock object.
            BindingOperations.EnableCollectionSynchronization(devicesViewModel.DeviceList.Devices, new object());

            // The handlers are static system events; each MainPage created adds another
            // subscription.
            SystemEvents.TimeChanged += SystemEvents_TimeChanged;
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;

            // Closing is blocked until the first device update finishes; the continuation below
            // turns the close button back on.
            if (Common.SwitchPages.MWindow != null)
            {
                // disable close button to prevent user close app when is loading list of devices
                Common.SwitchPages.MWindow.IsCloseButtonEnabled = false;
            }

            // Display message while loading device because the fuction GetStatusPrintJob waiting response from dll and it effect to userexperience.
            var messageLoadingDevice = new MessageLoadingDevice();
            messageLoadingDevice.ShowMessageTimeout();

            devicesViewModel.BeforeUpdate();

            // The continuation runs whether or not Update faulted, so the close button is always
            // turned back on and the loading message cancelled.
            mainPageViewModel.Update(DIInstance.PrintManager, DIInstance.ScanManager).ContinueWith((_) =>
            {
                try
                {
                    devicesViewModel.SetDefaultDevice(Properties.Settings.Default.DefaultDevice);

                    // Scrolling waits for the UI thread, so it runs from a background task to keep
                    // this continuation from blocking on it.
                    Task.Run(() =>
                    {
                        DeviceListView.Dispatcher.Invoke(() =>
                        {
                            DeviceListView.ScrollListView();
                        });
                    });

                }
                catch (Exception ex)
                {
                    DocumentDevicePortalLibrary.Common.Logger.WriteError(ex);
                }
                finally
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (Common.SwitchPages.MWindow != null)
                        {
                            Common.SwitchPages.MWindow.IsCloseButtonEnabled = true;
                        }

                        messageLoadingDevice.Cancel();
                    }));
                }
            });
            App.MakeAllJobInfoDictionary();
        }

        /// <summary>
        /// SystemEvents_TimeChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            // Clears cached time zone data so local time conversions follow a changed system clock
            // or time zone.
            TimeZoneInfo.ClearCachedData();
        }

        /// <summary>
        /// SystemEvents_UserPreferenceChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">UserPreferenceChangedEventArgs</param>
        private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            if (e.Category == UserPreferenceCategory.Locale)
            {
                // Clears cached culture data when the user changes the locale, so formatting uses
                // the new regional settings.
                CultureInfo.CurrentCulture.ClearCachedData();
            }
        }
    }
}
