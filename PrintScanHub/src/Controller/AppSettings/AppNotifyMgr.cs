/*
 * Turns two string settings, print job monitoring and important notice monitoring, into started or
 * stopped timers and one tray notify icon that both monitors share. Each setter creates the icon
 * if needed and starts its timer when its setting is on. When the setting is off, outside first
 * launch, the setter stops its timer and releases the icon only if the other monitor is also off;
 * otherwise it refreshes that other monitor's device data. A separate path logs a settings-file
 * error and shows it in a message box on a background task, and Dispose stops both timers and the
 * icon.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.AppSettings;
using PrintScanHub.Assets.Style.Common;
using PrintScanHub.Common;
using PrintScanHub.Controller.Device;
using PrintScanHub.Controller.ImportantNotice;
using PrintScanHub.OEM;
using PrintScanHub.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace PrintScanHub.Controller.AppSettings
{
    public class AppNotifyMgr : IDisposable
    {
        #region Variables

        public NotifyIcon notifyIcon = null;

        #endregion

        #region Methods

        /// <summary>
        /// Applies the print job monitoring setting
        /// </summary>
        /// <param name="IsMonitorPrintJob"> On or Off </param>
        /// <param name="isFirst"> First launching time or not </param>
        public void SetAutoUpdatePrintJob(string IsMonitorPrintJob, bool isFirst = false)
        {
            try
            {
                // Only the exact, case-sensitive string "On" enables monitoring; null or any other
                // value falls through to the off branch.
                if ("On".Equals(IsMonitorPrintJob))
                {
                    InitializeNotifyIcon();
                    MonitoringTimer.StartTimer(true);
                    AppNotifySettings.IsAutoUpdate_PrintJob = true;
                }
                else if (!isFirst)
                {
                    // Reached only when not at first launch, so an off value at startup leaves
                    // everything untouched, as nothing has been started yet.
                    AppNotifySettings.IsAutoUpdate_PrintJob = false;
                    MonitoringTimer.Dispose();
                    // Dispose NotifyIcon Manager
                    if (!AppNotifySettings.IsAutoUpdate_ImportanceNotice)
                    {
                        // The icon is released only when important notice monitoring is also off;
                        // nulling the field lets InitializeNotifyIcon create a new one if either
                        // monitor is turned on again.
                        if (notifyIcon != null)
                        {
                            notifyIcon.Dispose();
                            notifyIcon = null;
                        }
                    }
                    else
                    {
                        // Important notice monitoring still uses the icon, so it stays and that
                        // monitor's device data is refreshed instead.
                        UpdateImportantNoticeDevice();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Applies the important notice monitoring setting
        /// </summary>
        /// <param name="IsAutoMonitorUpdateInfo"> True or False </param>
        /// <param name="isFirst"> First launching time or not </param>
        public void SetAutoUpdateImportanceNotice(string IsAutoMonitorUpdateInfo, bool isFirst = false)
        {
            try
            {
                // Unlike the print job setting, this one is enabled only by the exact string
                // "True".
                if ("True".Equals(IsAutoMonitorUpdateInfo))
                {
                    InitializeNotifyIcon();

                    // Passes true except at first launch, whereas the print job timer is always
                    // started with true.
                    ImportantNoticeTimer.StartTimer(isFirst == false);
                    AppNotifySettings.IsAutoUpdate_ImportanceNotice = true;
                }
                else if (!isFirst)
                {
                    AppNotifySettings.IsAutoUpdate_ImportanceNotice = false;
                    ImportantNoticeTimer.Dispose();
                    // Dispose NotifyIcon Manager
                    if (!AppNotifySettings.IsAutoUpdate_PrintJob)
                    {
                        if (notifyIcon != null)
                        {
                            notifyIcon.Dispose();
                            notifyIcon = null;
                        }
                    }
                    else
                    {
                        // Print job monitoring still uses the icon, so it stays and the status of
                        // all devices is refreshed instead.
                        UpdateTargetDevice();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Show error message when it can't load setting information from setting file
        /// </summary>
        public void ShowConfigErrorMessage()
        {
            try
            {
                // The caption joins the OEM company name and the assembly's product name, and is
                // also inserted into the message text.
                string caption = OEMString.BRD_COMPANY_NAME + " " + Utilities.GetAssemblyAttribute<AssemblyProductAttribute>(a => a.Product);
                string message = string.Format(Resources.MSG_ERROR_USER_CONFIG, caption);

                // Right-to-left layout when the system language requires it
                MessageBoxOptions opt = MessageBoxOptions.DefaultDesktopOnly;
                if (Constants.IsSupportRTL) opt |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;

                Logger.WriteError(message);

                // Showing the box on a thread-pool task lets this method return without waiting
                // for the user to press OK.
                System.Threading.Tasks.Task.Run(() =>
                {
                    MessageBox.Show(
                        message,
                        caption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        MessageBoxResult.OK,
                        opt
                    );
                });

            }

            catch (Exception ex) { Logger.WriteError(ex); }
        }

        /// <summary>
        /// Update The Status of All Device
        /// </summary>
        private async void UpdateTargetDevice()
        {
            // Being async void, the caller does not wait for this update to finish.
            await App.MainPageViewModel.DeviceListVM.DeviceList.UpdateAllDeviceStatus(false, true);
        }

        /// <summary>
        /// Update Important Notice Device List
        /// </summary>
        private void UpdateImportantNoticeDevice()
        {
            App.MainPageViewModel.DeviceListVM.DeviceList.UpdateImportantNotice();
        }

        /// <summary>
        /// Create NotifyIcon instance for only once
        /// </summary>
        private void InitializeNotifyIcon()
        {
            // Creates the icon only once, so both monitors reuse the same instance.
            if (notifyIcon == null)
            {
                notifyIcon = new NotifyIcon();
            }
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool dispose)
        {
            // The dispose flag is not consulted; both timers and the icon, if present, are
            // released on every call.
            lock (this)
            {
                MonitoringTimer.Dispose();
                ImportantNoticeTimer.Dispose();
                if (notifyIcon != null)
                {
                    notifyIcon.Dispose();
                }
                
            }
          
        }

        #endregion
    }
}
