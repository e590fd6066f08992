/*
 * Code-behind for the device list control, which keeps the selected device in the static
 * m_CurrentDevice and handles the list's context menu, refresh button and status icons. The menu
 * item saves the selected device as the default in the view model and in user settings. Refresh
 * rebuilds the device list through MainPageViewModel.Update and then selects the saved default
 * again. Clicking a status icon selects its row, then either opens the device's notice URLs in the
 * browser or raises EventSwitchManagement. Every handler reads MainPageViewModel from DataContext
 * and does nothing when it is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.Common;
using System.Diagnostics;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// Device.xaml の相互作用ロジック
    /// </summary>
    public partial class Device : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every Device control; it keeps the last selected device that
        /// had a non-empty DeviceId.
        /// </summary>
        public static PhysicalDevice m_CurrentDevice;
		/// <summary>
		/// Static event raised with null sender and args; IsNeedRegisEventSwitchManagement lets
		/// callers subscribe only while it has no handlers.
		/// </summary>
		public static event EventHandler EventSwitchManagement;
		
		public Device()
		{
			InitializeComponent();

			// RTL mode mirrors the whole control.
			if (Constants.IsSupportRTL)
			{
				this.FlowDirection = FlowDirection.RightToLeft;
			}
		}

		private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var mainPageViewModel = this.DataContext as DocumentDevicePortalLibrary.ViewModel.MainPageViewModel;
			if (mainPageViewModel == null)
			{
				return;
			}

			DocumentDevicePortalLibrary.Model.Device.PhysicalDevice physicalDevice = mainPageViewModel.DeviceListVM.CurrentDevice;
			
			// A cleared selection or a device without an id leaves the previous m_CurrentDevice in
			// place.
			if ((null != physicalDevice) && (!string.IsNullOrEmpty(physicalDevice.DeviceId)))
			{
				m_CurrentDevice = physicalDevice;
			}
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var mainPageViewModel = this.DataContext as DocumentDevicePortalLibrary.ViewModel.MainPageViewModel;
				if (mainPageViewModel == null)
				{
					return;
				}

				// With no current device this dereference throws; the catch logs it and nothing is
				// saved.
				mainPageViewModel.DeviceListVM.SetDefaultDevice(mainPageViewModel.DeviceListVM.CurrentDevice.PhysicalDeviceID);
				// Persisting the id lets RefreshButton_Click restore the same default through
				// SetDefaultDevice after the list is rebuilt.
				Properties.Settings.Default.DefaultDevice = mainPageViewModel.DeviceListVM.CurrentDevice.PhysicalDeviceID;
				Properties.Settings.Default.Save();
			}
			catch(Exception ex)
            {
				Logger.WriteError(ex);
			}
		}

		private void DeviceListViewInitialize(object sender, DependencyPropertyChangedEventArgs e)
		{
			ScrollListView();
		}

		/// <summary>
		/// Acts only while nothing is selected, so a selection the user made is not overridden.
		/// </summary>
		public void ScrollListView()
		{
			var mainPageViewModel = this.DataContext as DocumentDevicePortalLibrary.ViewModel.MainPageViewModel;
			if ((mainPageViewModel == null) || (mainPageViewModel.DeviceListVM == null))
			{
				return;
			}

			// 初期状態のスクロール
			if (mainPageViewModel.DeviceListVM.CurrentDevice == null)
			{
				// Scrolling first brings the default device's row into view before it is selected.
				this.lst_DeviceList.ScrollIntoView(mainPageViewModel.DeviceListVM.GetDefaultDeviceViewModel());
				this.lst_DeviceList.SelectedItem = mainPageViewModel.DeviceListVM.GetDefaultDeviceViewModel();
			}
		}

        private async void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Blocks re-entry, because the button stays disabled until the finally block below
            // runs.
            if (!this.btn_Refresh.IsEnabled)
            {
                return;
            }

			// ダミーデバイスの場合は再度登録する
            if (DummyMethod.IsSupportDummyDevice())
            {
                DummyMethod.CreateInstance();
            }

            this.btn_Refresh.IsEnabled = false;

            Logger.WriteInfo("Click button Refresh");

            var mainPageVM = this.DataContext as DocumentDevicePortalLibrary.ViewModel.MainPageViewModel;
            if (mainPageVM == null)
            {
                return;
            }

            MessageLoadingDevice loadingMessage = null;
            // Records whether this call turned the close button off, so the finally block only
            // re-enables it in that case.
            bool closeButtonDisabled = false;
            try
            {
                Logger.WriteInfo(LogMessage.CLICK_BUTTON_REFRESH);

				// Update対象Listに遷移するためDelete対象listから削除
                if (mainPageVM.DeviceListVM.BeforeUpdate())
                {
                    Logger.WriteInfo("Update device information when Refresh");

                    // The main window's close button is off during the update; if Update throws,
                    // it is turned back on in the finally.
                    if (SwitchPages.MWindow != null)
                    {
                        SwitchPages.MWindow.IsCloseButtonEnabled = false;
                        closeButtonDisabled = true;
                    }

                    // update new printerlist
                    Utilities.CallPrintScanHubIcon();

                    loadingMessage = new MessageLoadingDevice();
                    // The loading message covers the awaited Update; it is cancelled on success,
                    // or in the finally block if Update throws.
                    loadingMessage.ShowMessageTimeout();

                    await mainPageVM.Update(
                        DIInstance.PrintManager,
                        DIInstance.ScanManager);

                    // Job info is rebuilt after Update because the device list may have changed.
                    App.MakeAllJobInfoDictionary();

                    loadingMessage.Cancel();
                    // Clearing the reference stops the finally block from cancelling the message a
                    // second time.
                    loadingMessage = null;

                    // Update rebuilt the list, so the saved default is applied again.
                    mainPageVM.DeviceListVM.SetDefaultDevice(Properties.Settings.Default.DefaultDevice);

                    //一覧表示を初期状態にスクロールする
                    ScrollListView();

                    if (SwitchPages.MWindow != null)
                    {
                        SwitchPages.MWindow.IsCloseButtonEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                if (loadingMessage != null)
                {
                    loadingMessage.Cancel();
                }
                if (closeButtonDisabled && (SwitchPages.MWindow != null))
                {
                    SwitchPages.MWindow.IsCloseButtonEnabled = true;
                }
                this.btn_Refresh.IsEnabled = true;
                // Focus returns to the refresh button whether or not the update ran.
                this.btn_Refresh.Focus();
            }
        }

		private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				var img = (Image)sender;
				// The image's DataContext is the row item it belongs to, and it becomes the list's
				// selection.
				var physicalDevice = img.DataContext;

				if (physicalDevice == null)
					return;

				// 押下したアイコンが属する行を選択状態にする
				this.lst_DeviceList.SelectedItem = physicalDevice;

				// 選択状態のデバイス情報から対応するアクションをする
				switch ((physicalDevice as DocumentDevicePortalLibrary.Model.Device.PhysicalDevice).NotifyInfo.NotifyStatus)
				{
					// Both notice statuses open the notice pages, CheckMntTimer raises
					// EventSwitchManagement, and any other status does nothing.
					case DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.CheckImpNotice:
					case DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.UpdateImpNotice:
						ShowImportanceNoticeBrowser();
						break;
					case DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.CheckMntTimer:
						// 定期メンテナンスの結果を見るメニューに遷移
						EventSwitchManagement?.Invoke(null, null);
						break;
					default:
						break;
				}

			}
			catch (Exception ex)
			{
				Logger.WriteError(ex);
			}
		}

		/// <summary>
		/// Returns true only while EventSwitchManagement has no subscribers.
		/// </summary>
		public static bool IsNeedRegisEventSwitchManagement()
        {
			return null == EventSwitchManagement;
        }

		/// <summary>
		/// 選択したデバイスの重要なお知らせを開く
		/// </summary>
		private void ShowImportanceNoticeBrowser()
        {
			try
			{
				//選択したデバイスの重要なお知らせページを開く
				var mainPageViewModel = this.DataContext as DocumentDevicePortalLibrary.ViewModel.MainPageViewModel;
				if ((mainPageViewModel == null) || (mainPageViewModel.DeviceListVM == null))
				{
					return;
				}

				// Each URL gets its own try, so one bad URL does not stop the rest;
				// ReadImportantNotice is called after the loop even if none opened.
				var noticeURL = mainPageViewModel.DeviceListVM.CurrentDevice.GetImportantNoticeURL();
				foreach (var item in noticeURL)
				{
					try
					{
						Logger.WriteInfo("Open the browser. URL: {0}", item ?? string.Empty);
						Uri noticeUri;
						if (!Uri.TryCreate(item, UriKind.Absolute, out noticeUri) ||
							(noticeUri.Scheme != Uri.UriSchemeHttp && noticeUri.Scheme != Uri.UriSchemeHttps))
						{
							Logger.WriteInfo("Failed to open the browser. URL: {0}", item ?? string.Empty);
							continue;
						}
						// UseShellExecute is needed for the shell to hand the URL to the default
						// browser.
						Process.Start(new ProcessStartInfo(noticeUri.AbsoluteUri) { UseShellExecute = true });
					}
					catch (Exception ex)
					{
						Logger.WriteError(ex);
						Logger.WriteInfo("Failed to open the browser. URL: {0}", item ?? string.Empty);
					}
				}

				//お知らせを開いたため、対応している旨を端末に対して通知する
				mainPageViewModel.DeviceListVM.CurrentDevice.ReadImportantNotice();
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex);
			}
		}
    }
}
