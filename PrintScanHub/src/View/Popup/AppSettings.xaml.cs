using PrintScanHub.Common;
using PrintScanHub.Properties;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;

namespace PrintScanHub.View.Popup
{
    /// <summary>
    /// Turns print job monitoring on or off. The setting holds "On" or "Off"; a change is handed
    /// to the tray manager, which starts or stops the monitoring timer.
    /// </summary>
    public partial class AppSettings : MetroWindow
    {
        public AppSettings()
        {
            InitializeComponent();

            Owner = SwitchPages.MWindow;
            Closing += AppSettings_Closing;

            chk_MonitorPrintJob.IsChecked = "On".Equals(Settings.Default.IsMonitorPrintJob);

            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }

        private void AppSettings_Closing(object sender, CancelEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            string monitorPrintJob = (chk_MonitorPrintJob.IsChecked == true) ? "On" : "Off";

            // Saved, and the tray manager told, only when the value changed.
            if (!monitorPrintJob.Equals(Settings.Default.IsMonitorPrintJob))
            {
                Settings.Default.IsMonitorPrintJob = monitorPrintJob;
                Settings.Default.Save();
                App.appNotifyMgr.SetAutoUpdatePrintJob(monitorPrintJob, false);
            }

            SwitchPages.CloseWindowDialog(this);
        }

        /// <summary>
        /// Cancel closes without saving.
        /// </summary>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }
    }
}
