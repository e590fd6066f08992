/*
 * Window that shows the status of one device through a DeviceStatusViewModel, owned by the main
 * window. The view model is kept in a static field that each new window replaces, and both the
 * Loaded and refresh handlers read it from there. While the window is open, Loaded through
 * Closing, ShowDeviceStatus is true. Loaded and the refresh button both run Update and then
 * ShowMessage, which warns when the printer is not connected. Closing clears the flag and calls
 * SwitchPages.CloseWindowDialog.
 */
using System;
using System.Windows;
using Visibility = System.Windows.Visibility;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq.Expressions;
using MahApps.Metro.Controls;

using DocumentDevicePortalLibrary;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Properties;
using DocumentDevicePortalLibrary.ViewModel;
using PrintScanHub.Common;

namespace PrintScanHub.View.UserControls
{
	/// <summary>
	/// DeviceStatusWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class DeviceStatusWindow : MetroWindow
	{
		/// <summary>
		/// Overwritten by each constructor call, so the handlers act on the view model of the most
		/// recently created window.
		/// </summary>
		public static DeviceStatusViewModel deviceStatusViewModel;
		private static bool showDeviceStatus;

		public static bool ShowDeviceStatus
		{
			get { return DeviceStatusWindow.showDeviceStatus; }
			set { DeviceStatusWindow.showDeviceStatus = value; }
		}

		private PhysicalDevice TargetDevice { get; set; }

		public DeviceStatusWindow(PhysicalDevice device)
		{
			InitializeComponent();

			if (Constants.IsSupportRTL)
			{
				this.FlowDirection = FlowDirection.RightToLeft;
			}

			this.TargetDevice = device;
			deviceStatusViewModel = new DeviceStatusViewModel(this.TargetDevice);
			this.DataContext = deviceStatusViewModel;
			this.Owner = SwitchPages.MWindow;
			this.Loaded += DeviceStatusWindow_Loaded;
			this.Closing += DeviceStatusWindow_Closing;
		}

		private void DeviceStatusWindow_Closing(object sender, CancelEventArgs e)
		{
			DeviceStatusWindow.showDeviceStatus = false;
			SwitchPages.CloseWindowDialog(this);
		}

		private async void DeviceStatusWindow_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				DeviceStatusWindow.showDeviceStatus = true;
				// Resizing is turned off before the status load starts.
				this.ResizeMode = ResizeMode.NoResize;
				await deviceStatusViewModel.Update();
				ShowMessage();

				//フォーカスを44px Information panelに与える
				this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				// The handler unsubscribes itself only after a load that did not throw.
				this.Loaded -= this.DeviceStatusWindow_Loaded;
			}
			catch(Exception ex)
            {
				Logger.WriteError(ex);
            }
		}

		private void ShowMessage()
        {
			try
            {
				if (!deviceStatusViewModel.Device.Printer.IsConnected)
				{
					// The status text is set to the unknown-toner resource before the
					// communication warning is shown with this window as its parent.
					deviceStatusViewModel.Status = Properties.Resources.UID_MNG_TONER_UNKNOWN;
					MessageUtils.ShowMessage(new MessageBoxSettings()
					{
						MessageType = Enum.MSG_TYPE.OK,
						MessageHeader = Enum.MSG_HEADER.WARNING,
						MessageContent = Properties.Resources.UID_DSS_CANT_COMMUNICATE_DEVICE,
						ShowProcessing = Visibility.Collapsed,
						ShowIconSource = Visibility.Visible,
						ParentWindow = this
					});
				}
            }
			catch (Exception ex)
            {
				Logger.WriteError(ex);
            }
        }

		private async void Button_Click(object sender, RoutedEventArgs e)
		{
			// Refresh stays disabled during Update; IsEnableRefresh is set back to true even if
			// Update throws.
			deviceStatusViewModel.IsEnableRefresh = false;

			try
			{
				await deviceStatusViewModel.Update();

				ShowMessage();
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex);
			}
			finally
			{
				deviceStatusViewModel.IsEnableRefresh = true;
			}
			// Runs after the finally block, so focus returns to refresh even when Update failed.
			this.btn_Refresh.Focus();
		}
	}
}
