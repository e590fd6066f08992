/*
 * Edits the SNMP community name for a physical device and whether a name is required. The
 * constructor reads the stored record for the first related logical device from ComunityCtrl and
 * passes the stored name through Utilities.Base64Decode. With no device or no record it shows
 * "public" with the requirement off. The isNeedCommunity field follows the checkbox through its
 * handlers and decides whether Submit rejects an empty name. Submit writes the same name and flag
 * for each named logical device and then saves the community data once.
 */
using DocumentDevicePortalLibrary.Model.Device;
using MahApps.Metro.Controls;
using PrintScanHub.Properties;
using System.Windows;

namespace PrintScanHub.View.UserControls
{
    public partial class SNMPWindow : MetroWindow
    {
        private PhysicalDevice TargetDevice;
        private bool isNeedCommunity;
        public SNMPWindow(PhysicalDevice device)
        {
            InitializeComponent();
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            TargetDevice = device;
            Owner = Common.SwitchPages.MWindow;
            Closing += SNMPWindow_Closing;

            tbl_Warning.Visibility = Visibility.Collapsed;

            // This default is shown only when no stored record is found; a record with an empty
            // name shows an empty box instead.
            string communityName = "public";

            if (device is object && device.RelatedLogicalDevices.Count > 0 && device.RelatedLogicalDevices[0] is object)
            {
                var snmpData = PrintScanHub.Controller.Device.ComunityCtrl.GetCommunityById(device.RelatedLogicalDevices[0].Name, device.RelatedLogicalDevices[0].GetDeviceCategory());

                if (snmpData is object)
                {
                    communityName = !string.IsNullOrEmpty(snmpData.CommunityName) ? Common.Utilities.Base64Decode(snmpData.CommunityName) : string.Empty;
                    isNeedCommunity = snmpData.IsNeedCommunity;
                }
            }

            // Setting IsChecked here can raise the checkbox handlers, which set isNeedCommunity to
            // the same value it already has.
            cbx_specifyComunitiname.IsChecked = isNeedCommunity;
            tbx_CommuName.Password = communityName;

            if (isNeedCommunity)
            {
                tbx_CommuName.Focus();
            }
        }

        void SNMPWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Common.SwitchPages.CloseWindowDialog(this);
        }

        private void btn_Submit_Click(object sender, RoutedEventArgs e)
        {
            tbl_Warning.Visibility = Visibility.Collapsed;

            // The warning appears only when a name is required and the box is empty. When no name
            // is required, an empty name is saved as it is.
            if (isNeedCommunity && string.IsNullOrEmpty(tbx_CommuName.Password))
            {
                tbl_Warning.Visibility = Visibility.Visible;
                tbx_CommuName.Focus();
                return;
            }

            SaveCommunity();

            Common.SwitchPages.CloseWindowDialog(this);
        }

        private void SaveCommunity()
        {
            // The tool panel can pass a null device. In that case nothing is written, yet Submit
            // still closes the dialog.
            if (TargetDevice is object && TargetDevice.RelatedLogicalDevices is object)
            {
                foreach (var device in TargetDevice.RelatedLogicalDevices)
                {
                    // Logical devices with an empty Name are skipped, so they keep whatever
                    // community data they had.
                    if (!string.IsNullOrEmpty(device.Name))
                    {
                        PrintScanHub.Controller.Device.ComunityCtrl.SetDefaultCommunityData(device.Name, device.GetDeviceCategory(), tbx_CommuName.Password, isNeedCommunity);
                    }
                }
                // Saving once after the loop persists every entry set above in one write.
                PrintScanHub.Controller.Device.ComunityCtrl.SaveCommunityData();
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Common.SwitchPages.CloseWindowDialog(this);
        }

        /// <summary>
        /// Both handlers have the same body and decide by the checkbox's current IsChecked rather
        /// than by which event fired. Unchecking also hides any warning.
        /// </summary>
        private void cbx_specifyComunitiname_Checked(object sender, RoutedEventArgs e)
        {
            if (cbx_specifyComunitiname.IsChecked == false)
            {
                tbl_Warning.Visibility = Visibility.Collapsed;
                isNeedCommunity = false;
                return;
            }

            isNeedCommunity = true;
        }

        private void cbx_specifyComunitiname_UnChecked(object sender, RoutedEventArgs e)
        {
            if (cbx_specifyComunitiname.IsChecked == false)
            {
                tbl_Warning.Visibility = Visibility.Collapsed;
                isNeedCommunity = false;
                return;
            }

            isNeedCommunity = true;
        }
    }
}
