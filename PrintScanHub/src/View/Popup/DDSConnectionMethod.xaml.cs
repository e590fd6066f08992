/*
 * Lets the user choose whether device pages are reached over HTTP or HTTPS, and keeps the choice
 * as the string setting DeviceConnectionMethod, which the tool panel reads when it builds a device
 * URL. The constructor checks the HTTPS radio button only when the stored value is exactly "1";
 * any other value, including empty, selects HTTP. OK writes "1" or "0" and saves only when that
 * differs from what is stored. Cancel and the Closing event both close through
 * SwitchPages.CloseWindowDialog without saving.
 */
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;
using PrintScanHub.Properties;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;

namespace PrintScanHub.View.Popup
{
    public partial class DDSConnectionMethod : MetroWindow
    {
        private int rdHttpsValue { get; set; }
        public DDSConnectionMethod()
        {
            InitializeComponent();

            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            Owner = SwitchPages.MWindow;
            Closing += DDSConnectionMethod_Closing;

            var data = Settings.Default.DeviceConnectionMethod;

            Logger.WriteInfo("Properties.Settings.Default.DeviceConnectionMethod is {0}", data);

            if (!string.IsNullOrEmpty(data))
            {
                if (data.Equals("1"))
                {
                    rdHttps.IsChecked = true;
                    // Returning here skips the HTTP fallback below, so exactly one radio button
                    // ends up checked.
                    return;
                }
            }

            rdHttp.IsChecked = true;
        }

        private void DDSConnectionMethod_Closing(object sender, CancelEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // This local hides the rdHttpsValue property, so only the local's value is compared
            // and stored.
            int rdHttpsValue = 0;

            if (rdHttps.IsChecked == true)
            {
                rdHttpsValue = 1;
            }

            var data = Settings.Default.DeviceConnectionMethod;

            // Example: the stored value is "0" and HTTPS is checked, so the value is 1; "0"
            // differs from "1", so "1" is saved and logged. If the stored value already equals the
            // choice, Save is skipped.
            if (string.IsNullOrEmpty(data) || !data.Equals(rdHttpsValue.ToString()))
            {
                Settings.Default.DeviceConnectionMethod = rdHttpsValue.ToString();
                Settings.Default.Save();
                Logger.WriteInfo("Properties.Settings.Default.DeviceConnectionMethod change to {0}", rdHttpsValue);
            }

            SwitchPages.CloseWindowDialog(this);
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }
    }
}
