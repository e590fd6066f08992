/*
 * A settings window where the user picks the folder that pushed scans are saved to and then saves
 * that choice. The view model and controller are created in the Loaded handler, which links them,
 * loads the current settings and binds the window to them, so every other handler relies on Loaded
 * having run first. Browse opens a folder dialog and has the controller check the chosen folder
 * before writing it into the bound setting. OK asks the controller to save, turns any returned
 * error code into a warning and closes the window only on success.
 */
using DocumentDevicePortalLibrary.ViewModel.DeviceSettings;
using PrintScanHub.Controller.DeviceSettings;
using PrintScanHub.Common;
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Enum;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using PrintScanHub.Properties;
using System.ComponentModel;
using MahApps.Metro.Controls.Dialogs;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// Interaction logic for PushScan.xaml
    /// </summary>
    public partial class PushScan : MahApps.Metro.Controls.MetroWindow
    {
        private PushScanSettingViewModel pushScanSettingViewModel = null;
        private PushScanSettingCtrl pushScanSettingCtrl = null;

        public PushScan()
        {
            InitializeComponent();
            // In right-to-left mode the whole window is mirrored, and the folder text box is
            // right-aligned so the path reads from the mirrored side.
            if (Constants.IsSupportRTL)
            {
                FlowDirection = System.Windows.FlowDirection.RightToLeft;
                tbx_browseFolder.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            }
            Owner = SwitchPages.MWindow;
            // Closing with the title bar goes through the same close call as the Cancel button.
            Closing += PushScan_Closing;
        }

        private void PushScan_Closing(object sender, CancelEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }

        /// <summary>
        /// Replaces the bound setting object with the one the controller reads from its
        /// configuration file.
        /// </summary>
        private void SetDefaultPushScanSetting()
        {
            pushScanSettingViewModel.pushScanSettingModel.pushScanSetting = pushScanSettingCtrl.GetSettingFromFileConfig();
        }

        private void ShowMessage(PUSH_SCAN_SETTING_ERROR_CODE errorCode)
        {
            string errorMesage = string.Empty;
            // The default branch returns without showing anything, so NONE or any code not listed
            // here produces no dialog.
            switch (errorCode)
            {
                case PUSH_SCAN_SETTING_ERROR_CODE.NO_PERMISSION:
                    errorMesage = Properties.Resources.MSG_PUSHSCANSETTING_NO_PERMISSION;
                    break;
                case PUSH_SCAN_SETTING_ERROR_CODE.PATH_EMPTY:
                    errorMesage = Properties.Resources.MSG_PUSHSCANSETTING_PATH_EMPTY;
                    break;
                case PUSH_SCAN_SETTING_ERROR_CODE.PATH_NOT_EXIST:
                    errorMesage = Properties.Resources.MSG_PUSHSCANSETTING_PATH_NOT_EXIST;
                    break;
                case PUSH_SCAN_SETTING_ERROR_CODE.PATH_TOO_LARGE:
                    errorMesage = Properties.Resources.MSG_SCAN_NAME_TOO_LARGE;
                    break;
                default:
                    return;
            }
            MessageUtils.ShowMessage(new MessageBoxSettings()
            {
                MessageType = MSG_TYPE.OK,
                MessageHeader = MSG_HEADER.WARNING,
                MessageContent = errorMesage,
                ShowProcessing = System.Windows.Visibility.Collapsed,
                ShowIconSource = System.Windows.Visibility.Visible,
                ParentWindow = this,
            });
        }

        private void OpenFileDialog()
        {
            try
            {
                // The overlay, the disabled window and the BrowserDialog flag all hold while the
                // modal folder dialog is open. The finally block undoes all three on every exit,
                // including the early return after a failed check and any exception.
                this.ShowOverlayAsync();
                this.IsEnabled = false;
                SwitchPages.BrowserDialog = true;
                FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
                // The dialog opens at the folder currently bound to the window, so the user starts
                // from the existing choice.
                folderBrowser.SelectedPath = pushScanSettingViewModel.pushScanSettingModel.pushScanSetting.DefaultScanFolder;
                string selectedPath = string.Empty;
                if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    selectedPath = folderBrowser.SelectedPath;
                    // The setting is changed only after the controller accepts the folder. If the
                    // check fails, the warning is shown and the previous folder stays in place;
                    // cancelling the dialog also leaves it unchanged.
                    PUSH_SCAN_SETTING_ERROR_CODE errorCode = pushScanSettingCtrl.CheckFolderPermission(selectedPath);
                    if (errorCode != PUSH_SCAN_SETTING_ERROR_CODE.NONE)
                    {
                        ShowMessage(errorCode);
                        return;
                    }
                    else
                    {
                        pushScanSettingViewModel.pushScanSettingModel.pushScanSetting.DefaultScanFolder = selectedPath;
                    }
                }
            }
            catch (System.IO.PathTooLongException ex)
            {
                Logger.WriteError(ex);
                ShowMessage(PUSH_SCAN_SETTING_ERROR_CODE.PATH_TOO_LARGE);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                this.HideOverlayAsync();
                this.IsEnabled = true;
                SwitchPages.BrowserDialog = false;
                btn_Browse.Focus();
            }
        }

        private void btn_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PUSH_SCAN_SETTING_ERROR_CODE errorCode = pushScanSettingCtrl.SaveConfig(pushScanSettingViewModel.pushScanSettingModel.pushScanSetting);
                if (errorCode != PUSH_SCAN_SETTING_ERROR_CODE.NONE)
                {
                    ShowMessage(errorCode);
                    // For a missing or too-long path, the shown folder is reset to the value in
                    // the application settings. For NO_PERMISSION or PATH_EMPTY, the user's entry
                    // is kept so they can correct it. In every error case the window stays open.
                    if (errorCode == PUSH_SCAN_SETTING_ERROR_CODE.PATH_NOT_EXIST ||
                        errorCode == PUSH_SCAN_SETTING_ERROR_CODE.PATH_TOO_LARGE)
                    {
                        pushScanSettingViewModel.pushScanSettingModel.pushScanSetting.DefaultScanFolder = Settings.Default.DefaultScanFolder;
                    }
                    return;
                }
                SwitchPages.CloseWindowDialog(this);
            }
            catch (Exception ex)//Catch exception
            {
                Logger.WriteError(ex);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            pushScanSettingViewModel = new PushScanSettingViewModel();
            pushScanSettingCtrl = new PushScanSettingCtrl();
            pushScanSettingViewModel.IFdeviceSettings = pushScanSettingCtrl;
            pushScanSettingViewModel.SetDefaultPushScanSettings();
            this.DataContext = pushScanSettingViewModel;
            // The radio button is checked when ActionAfterScan is false; the other action option
            // is presumably chosen through binding.
            rdOpenByExplorer.IsChecked = !pushScanSettingViewModel.pushScanSettingModel.pushScanSetting.ActionAfterScan;
            // Moves keyboard focus to the next focusable element in tab order, so the window opens
            // with a control already focused.
            this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));

            // Unsubscribing makes the setup run once, so the view model and controller are not
            // created again if Loaded fires a second time.
            this.Loaded -= UserControl_Loaded;
        }

        private void btn_Browse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
    }
}
