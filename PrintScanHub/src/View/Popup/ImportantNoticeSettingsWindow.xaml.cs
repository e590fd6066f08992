/*
 * Edits whether update information is monitored automatically, a flag stored as the text of a bool
 * in Settings.Default.IsAutoMonitorUpdateInfo. The view model is built from that stored string and
 * set as the DataContext. OK always writes the new flag to the view model and the settings and
 * saves them. App.appNotifyMgr is told only when the new text differs from the stored text.
 */
using DocumentDevicePortalLibrary.ViewModel.AppSettings;
using PrintScanHub.Common;
using PrintScanHub.Properties;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;

namespace PrintScanHub.View.Popup
{
    public partial class ImportantNoticeSettingsWindow : MetroWindow
    {
        private UpdateSettingsViewModel ViewModel { get; }

        public ImportantNoticeSettingsWindow()
        {
            InitializeComponent();

            Owner = SwitchPages.MWindow;
            Closing += ImportantNoticeSettings_Closing;

            ViewModel = new UpdateSettingsViewModel(Settings.Default.IsAutoMonitorUpdateInfo);
            DataContext = ViewModel;

            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }

        private void ImportantNoticeSettings_Closing(object sender, CancelEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            bool isChanged = false;
            bool autoUpdateBehaviorFlag = false;

            if (chk_AutoUpdate.IsChecked == true)
            {
                autoUpdateBehaviorFlag = true;
            }

            // This is ordinal, case-sensitive string equality against bool.ToString(), which gives
            // "True" or "False". Example: stored "False" and the box checked gives "True", so a
            // change is recorded; a stored "true" in lowercase would also count as a change.
            if (!Settings.Default.IsAutoMonitorUpdateInfo.Equals(autoUpdateBehaviorFlag.ToString()))
            {
                isChanged = true;
            }

            // The settings are saved even when nothing changed; only the notification below
            // depends on isChanged.
            ViewModel.updateSettings.IsAutoMonitorUpdateInfo = autoUpdateBehaviorFlag;
            Settings.Default.IsAutoMonitorUpdateInfo = autoUpdateBehaviorFlag.ToString();
            Settings.Default.Save();

            if (isChanged)
            {
                App.appNotifyMgr.SetAutoUpdateImportanceNotice(autoUpdateBehaviorFlag.ToString(), false);
            }

            SwitchPages.CloseWindowDialog(this);
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }
    }
}
