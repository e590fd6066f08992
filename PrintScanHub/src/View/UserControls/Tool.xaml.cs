/*
 * Tool panel of the device management view, which reads its ManagementInfoViewModel from
 * DataContext. The device-status button refreshes the target device and then acts by port type.
 * For a URF port it opens a status dialog when the printer is connected and warns otherwise. For
 * other ports it treats the port's text as an IP address, builds an HTTP or HTTPS URL from the
 * DeviceConnectionMethod setting, and opens it. Messages appear only while the main window title
 * contains the device management resource text. The push-scan and SNMP buttons open their own
 * dialogs.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.ViewModel;
using MahApps.Metro.Controls;
using PrintScanHub.Common;
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using Visibility = System.Windows.Visibility;
using System.Windows.Controls;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// Interaction logic for Tool.xaml
    /// </summary>
    public partial class Tool : UserControl
    {
        /// <summary>
        /// Each new Tool overwrites this field, so it holds the most recently constructed panel.
        /// </summary>
        public static Tool PanelTool;

        public Tool()
        {
            InitializeComponent();
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            Tool.PanelTool = this;
        }
        private async void btn_SettingDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The panel stays disabled during the await to block repeat clicks. The finally
                // block re-enables it on every exit path, including the early returns.
                this.IsEnabled = false;
                var ManagementInfoVM = this.DataContext as ManagementInfoViewModel;

                if (ManagementInfoVM is null || ManagementInfoVM.TargetDevice is null)
                {
                    Logger.WriteInfo(LogMessage.InitializeTool);
                    return;
                }

                await ManagementInfoVM.TargetDevice.UpdateStatus(false);

                var port = ManagementInfoVM.TargetDevice.getPortInfo();

                if (port is object)
                {
                    Logger.WriteInfo(LogMessage.InitializeTool_2, port.Porttype);
                    if (port.Porttype.Equals(PortType.URF))
                    {
                        Logger.WriteInfo(LogMessage.btn_SettingDeviceStatus_Click);

                        if (ManagementInfoVM.TargetDevice.Printer.IsConnected)
                        {
                            // The panel is re-enabled before awaiting the dialog, because the
                            // finally block runs only after ShowWindowDialog completes.
                            this.IsEnabled = true;
                            if (SwitchPages.MWindow is object && SwitchPages.MWindow.Title.Contains(Properties.Resources.UID_MNG_DEVICE_MANAGEMENT))
                                await SwitchPages.ShowWindowDialog(new DeviceStatusWindow(ManagementInfoVM.TargetDevice));
                        }
                        else
                        {
                            if (SwitchPages.MWindow is object && SwitchPages.MWindow.Title.Contains(Properties.Resources.UID_MNG_DEVICE_MANAGEMENT))
                                MessageUtils.ShowMessage(new MessageBoxSettings
                                {
                                    MessageType = Enum.MSG_TYPE.OK,
                                    MessageHeader = Enum.MSG_HEADER.WARNING,
                                    MessageContent = Properties.Resources.UID_DSS_CANT_COMMUNICATE_DEVICE,
                                    ShowProcessing = Visibility.Collapsed,
                                    ShowIconSource = Visibility.Visible,
                                    ParentWindow = SwitchPages.MWindow
                                });
                        }
                    }
                    else
                    {
                        // Concatenating with an empty string turns the port object into its string
                        // form, which is then parsed as an IP address.
                        string ipAddressText = port + "";
                        Logger.WriteInfo(LogMessage.btn_SettingDeviceStatus_Click_1, ipAddressText);

                        if (string.IsNullOrEmpty(ipAddressText))
                        {
                            return;
                        }

                        var http = Constants.HTTP;
                        // IPAddress.Parse throws on text that is not an address. The catch below
                        // logs the exception, so no URL is opened.
                        var adrIp = IPAddress.Parse(ipAddressText);
                        var connectionMethod = Properties.Settings.Default.DeviceConnectionMethod;

                        // The HTTPS prefix is used only when the setting is exactly "1". Empty or
                        // any other value keeps the HTTP prefix.
                        if (!string.IsNullOrEmpty(connectionMethod))
                        {
                            if (connectionMethod.Equals("1"))
                            {
                                http = Constants.HTTPS;
                            }
                        }

                        // An IPv4 address is appended as it is. An IPv6 address such as fe80::1 is
                        // wrapped in brackets, as URI syntax requires, giving the prefix plus
                        // "[fe80::1]".
                        if (adrIp.AddressFamily == AddressFamily.InterNetwork)
                        {
                            http += ipAddressText;
                        }
                        else
                        {
                            http = http + "[" + ipAddressText + "]";

                            // Only the bracketed IPv6 form is checked as an absolute URI. An
                            // invalid one ends the click without opening anything, and the parsed
                            // result is not used.
                            if (!Uri.TryCreate(http, UriKind.Absolute, out Uri result))
                            {
                                return;
                            }
                        }

                        Logger.WriteInfo(LogMessage.btn_SettingDeviceStatus_Click_2, http);
                        Common.Utilities.OpenSupportUri(http);
                    }
                }
                else
                {
                    // A device with no port information gets the cannot-open-tool warning instead.
                    ShowMessageError();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                this.IsEnabled = true;
            }

        }

        private void ShowMessageError()
        {
            if (SwitchPages.MWindow is object && SwitchPages.MWindow.Title.Contains(Properties.Resources.UID_MNG_DEVICE_MANAGEMENT))
                MessageUtils.ShowMessage(new MessageBoxSettings
                {
                    MessageType = Enum.MSG_TYPE.OK,
                    MessageHeader = Enum.MSG_HEADER.WARNING,
                    MessageContent = Properties.Resources.UID_MNG_ERR_CANT_OPEN_TOOL,
                    ShowProcessing = Visibility.Collapsed,
                    ShowIconSource = Visibility.Visible,
                    ParentWindow = SwitchPages.MWindow
                });
        }

        private async void btn_pushScan_Click(object sender, RoutedEventArgs e)
        {
            await SwitchPages.ShowWindowDialog(new PushScan());
        }

        private async void btn_SNMP_Click(object sender, RoutedEventArgs e)
        {
            PhysicalDevice targetDevice = null;

            try
            {
                var ManagementInfoVM = this.DataContext as ManagementInfoViewModel;

                if (ManagementInfoVM is null || ManagementInfoVM.TargetDevice is null)
                {
                    Logger.WriteInfo(LogMessage.InitializeTool);
                    return;
                }

                targetDevice = ManagementInfoVM.TargetDevice;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                // Because this runs in finally, the SNMP dialog opens even after the early return
                // or an exception. In those cases targetDevice is null, and SNMPWindow shows its
                // defaults and saves nothing.
                await SwitchPages.ShowWindowDialog(new SNMPWindow(targetDevice));
            }
        }
    }
}
