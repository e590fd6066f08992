/*
 * Backs the taskbar tray icon: the constructor builds the shared view model, sets the tooltip and
 * menu text from the assembly's product name, and subscribes to app notices. Each notice first
 * updates the tooltip, then starts a background thread that, holding a shared lock, can show an
 * importance balloon and a print-job balloon, depending on the notify settings. Each balloon is
 * followed by a sleep for the toast display time while the lock is still held, so later notices
 * wait their turn. Clicking a balloon brings the main window forward through the WindowCommand,
 * and Dispose releases the icon, view model, event subscription and command.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.ViewModel;
using Hardcodet.Wpf.TaskbarNotification;
using PrintScanHub.Common;
using PrintScanHub.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace PrintScanHub.Assets.Style.Common
{
    /// <summary>
    /// Interaction logic for NotifyIcon.xaml
    /// </summary>
    public partial class NotifyIcon : UserControl, IDisposable
    {
        /// <summary>
        /// Static, so every instance shares one view model; each constructor call replaces it with
        /// a new one.
        /// </summary>
        public static NotifyIconViewModel NotifyViewModel;

        private WindowCommand windowCommand;
        private PrintJobToast jobToast = new PrintJobToast();
        /// <summary>
        /// Company name plus product name, filled in by the constructor and used in the importance
        /// balloon title.
        /// </summary>
        private string ApplicationName = string.Empty;
        public Animation animation;
        /// <summary>
        /// Serializes the toast threads; it stays held through each balloon's display sleep.
        /// </summary>
        private readonly Object objLock = new object();

        public NotifyIcon()
        {
            InitializeComponent();

            // Both the control and the tray icon's context menu are switched, since the menu does
            // not take its direction from the control.
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                this.TaskBarIcon.ContextMenu.FlowDirection = FlowDirection.RightToLeft;
            }

            windowCommand = new WindowCommand();

            // The view model receives the same WindowCommand that balloon clicks use and Dispose
            // releases.
            NotifyViewModel = new NotifyIconViewModel(windowCommand);
            NotifyViewModel.AppInfo.IconSource = OEM.OEMString.ICON_TRAY_NORMAL;

            string appName = PrintScanHub.Common.Utilities.GetAssemblyAttribute<AssemblyProductAttribute>(a => a.Product);

            NotifyViewModel.ToolTipText = appName;
            this.DataContext = NotifyViewModel;
            // Removed again in Dispose(bool).
            NotifyViewModel.AppInfo.EventNotifyView += AppInfo_EventNotifyView;
            ApplicationName = $"{OEM.OEMString.BRD_COMPANY_NAME} {appName}";
            // The resource text is a format string that takes the product name as its argument.
            NotifyViewModel.OpenAppMenuItemText = string.Format(PrintScanHub.Properties.Resources.UID_TRAY_ICON_OPEN, appName);
        }

        /// <summary>
        /// Runs the tooltip update on the raising thread and hands the balloons to a background
        /// thread.
        /// </summary>
        private void AppInfo_EventNotifyView(object sender, EventAppNoticeArgs eAppNotice)
        {
            Logger.WriteInfo("AppInfo_EventNotifyView in NotifyIcon has been called");
            IsShowNotifyIconTooltiptext(sender as AppNotifyInfo);
            ShowBalloonToolTip(eAppNotice);
        }

        public void ShowBalloonToolTip(EventAppNoticeArgs eAppNotice)
        {
            // Each notice gets its own thread, and the threads queue on objLock, so balloons
            // appear one after another instead of replacing each other.
            Thread thrShowToast = new Thread(() =>
            {
                Monitor.Enter(objLock);

                try
                {
                    // Returning here still runs the finally block, so the lock is released and the
                    // end is logged.
                    if (eAppNotice == null)
                        return;

                    // Both settings can be on, in which case the importance balloon and its sleep
                    // come first, then the job balloon. Any exception, for example from a null
                    // DeviceArgs, is caught and logged below.
                    if (Controller.AppSettings.AppNotifySettings.IsAutoUpdate_ImportanceNotice) ShowToastImportance(eAppNotice);
                    if (Controller.AppSettings.AppNotifySettings.IsAutoUpdate_PrintJob) ShowJobToast(eAppNotice.DeviceArgs.Status_PrintJob.device);
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                }
                finally
                {
                    Logger.WriteInfo("ShowBalloonToolTip for device end");
                    Monitor.Exit(objLock);
                }
            });
            // A background thread does not keep the process alive while it waits on the lock or
            // sleeps.
            thrShowToast.IsBackground = true;
            thrShowToast.Start();
        }

        /// <summary>
        /// Maps the popup importance to an icon: FALSE gives Error and TRUE gives Warning. Any
        /// other value returns before a balloon is shown.
        /// </summary>
        private void ShowToastImportance(EventAppNoticeArgs args)
        {
            BalloonIcon img = new BalloonIcon();

            switch (args.PopupImportance)
            {
                case APP_NOTIFYSTATUS_IMPORTANCE.FALSE:
                    img = BalloonIcon.Error;
                    break;

                case APP_NOTIFYSTATUS_IMPORTANCE.TRUE:
                    img = BalloonIcon.Warning;
                    break;

                default:
                    return;
            }

            TaskBarIcon.ShowBalloonTip(
                string.Format(PrintScanHub.Properties.Resources.UID_NOTIFICATION_IMPORTANT_STATUS, ApplicationName),
                PrintScanHub.Properties.Resources.UID_NOTIFICATION_IMPORTANT_CONFIRMATION,
                img);
            // Sleeping while holding the lock keeps the next balloon from appearing until this one
            // has had its display time.
            Thread.Sleep(jobToast.DisplayTIme);
        }

        /// <summary>
        /// Builds one balloon from the device's status-changed jobs. A single job gets a detailed
        /// body, and several jobs get a summary titled with the status of the job chosen by
        /// priority.
        /// </summary>
        private void ShowJobToast(PhysicalDevice physicalDevice)
        {
            if (physicalDevice == null)
            {
                Logger.WriteInfo("physicalDevice is null");
                return;
            }
            Logger.WriteInfo("ShowBalloonToolTip for device start:{0}", physicalDevice.DisplayName);

            List<PrintJob> statusChangedJobs = physicalDevice.GetStatusChangedJobs();
            if (statusChangedJobs == null || statusChangedJobs.Count == 0)
            {
                Logger.WriteInfo("StatusChangedJobs is null or count = 0");
                return;
            }

            // Distinct relies on PrintJob's equality, so the same job reported twice only counts
            // once.
            var jobOrder = statusChangedJobs.Distinct().ToList();

            if (jobOrder != null)
            {
                StringBuilder tooltipText = new StringBuilder();
                JobStatusStringConverter converter = new JobStatusStringConverter();
                BalloonIcon img = new BalloonIcon();
                string title = string.Empty;

                if (jobOrder.Count > 1)
                {
                    // kind of job order
                    //
                    // 1. notify 'In Progress' status and notify 'Completed' status together
                    //   When job has been finished very quickly(<= polling time of PHUB),
                    //   Dprotocol of SPP can be returned 'Completed' status without 'In progress' status.
                    //   In order to reduce this case, PHUB needs to notify 'In Progress' status and 'Completed' status together
                    //
                    //   ex.
                    //   [job status notifying (like a toast)]
                    //   (                          In Progress                                     ) -> (             Completed      )
                    //
                    // 2. notify 'Queued' status and notify 'Processing' status
                    //   PC normally notify 'queued' and 'processing' status, MFP just notify 'processing'
                    //   
                    //   ex.
                    //   [job status notifying (like a toast)]
                    //   (    Queued or Printing      ) -> (    Processing       ) 
                    //

                    // 1. sort by job order
                    jobOrder.Sort((a, b) => { return DateTime.Compare(a.JobTimeProcessing, b.JobTimeProcessing); });

                    // 2. re-order by priority order (error > 'Processing' > 'In progress' > 'Queued')
                    List<PrintJob> reOrder = new List<PrintJob>();
                    // Jobs are gathered into buckets in the order error, processing, in progress,
                    // queued, then none. Where keeps the time order inside each bucket. Example:
                    // Queued at t1, Processing at t2 and Error at t3 become [Error, Processing,
                    // Queued], and the error job is the one reported.
                    if (jobOrder.Count(x => x.Status == PrintJobStatus.STATUS_ERROR) > 0)
                    {
                        reOrder.AddRange(jobOrder.Where(x => x.Status == PrintJobStatus.STATUS_ERROR).ToList());
                    }
                    if (jobOrder.Count(x => x.Status == PrintJobStatus.STATUS_PROCESSING) > 0)
                    {
                        reOrder.AddRange(jobOrder.Where(x => x.Status == PrintJobStatus.STATUS_PROCESSING).ToList());
                    }
                    if (jobOrder.Count(x => x.Status == PrintJobStatus.STATUS_INPROGRESS) > 0)
                    {
                        reOrder.AddRange(jobOrder.Where(x => x.Status == PrintJobStatus.STATUS_INPROGRESS).ToList());
                    }
                    if (jobOrder.Count(x => x.Status == PrintJobStatus.STATUS_QUEUED) > 0)
                    {
                        reOrder.AddRange(jobOrder.Where(x => x.Status == PrintJobStatus.STATUS_QUEUED).ToList());
                    }
                    if (jobOrder.Count(x => x.Status == PrintJobStatus.NONE) > 0)
                    {
                        reOrder.AddRange(jobOrder.Where(x => x.Status == PrintJobStatus.NONE).ToList());
                    }

                    // 3. get a first job
                    PrintJob firstJob = reOrder.FirstOrDefault() ?? jobOrder.Last();

                    // 4. notify the first job
                    img = GetIconKind(firstJob.IconKind);
                    // Converts StatusDetail to display text, and that text replaces the %1
                    // placeholder in the title.
                    string tempJobStatus = converter.Convert(firstJob.StatusDetail, null, null, null) as string;
                    title = PrintScanHub.Properties.Resources.UID_NOTIFICATION_CONFIRMATION_TITLE.Replace("%1", tempJobStatus);
                    // In the multi-job case the body is only the fixed confirmation text, with no
                    // device or job details.
                    tooltipText.AppendFormat(PrintScanHub.Properties.Resources.UID_NOTIFICATION_CONFIRMATION);
                }
                else
                {
                    // Exactly one job is left here, because an empty list returned earlier and a
                    // count above one took the other branch.
                    PrintJob job = jobOrder.Single();

                    img = GetIconKind(job.IconKind);
                    title = converter.Convert(job.StatusDetail, null, null, null) as string;
                    title = string.Format("{0} : {1}", PrintScanHub.Properties.Resources.UID_NOTIFICATION_JOB_STATUS, title);
                    tooltipText.AppendFormat("{0} : {1}", PrintScanHub.Properties.Resources.UID_NOTIFICATION_DEVICE_NAME, physicalDevice.DisplayName);
                    tooltipText.AppendLine();
                    tooltipText.AppendFormat("{0} : {1}", PrintScanHub.Properties.Resources.UID_NOTIFICATION_JOB_NAME, job.PrintDocumentName);
                    tooltipText.AppendLine();
                    tooltipText.AppendFormat("{0} : {1}", PrintScanHub.Properties.Resources.UID_NOTIFICATION_DEVICE_LOCATION, physicalDevice.GetLocation());
                    // The eco line is added only when the level is not the unknown marker, and the
                    // preceding AppendLine keeps it on its own line.
                    if (job.EcoLevel != Constants.VALUE_ECO_LEVEL_UNKNOWN)
                    {
                        tooltipText.AppendLine();
                        tooltipText.AppendFormat("{0} : {1}", PrintScanHub.Properties.Resources.UID_NOTIFICATION_ECO_LEVEL, job.EcoLevel);
                    }
                }

                Logger.WriteInfo("ShowBalloonToolTip title : {0}", title);
                Logger.WriteInfo("ShowBalloonToolTip tooltipText : {0}", tooltipText.ToString());
                TaskBarIcon.ShowBalloonTip(title, tooltipText.ToString(), img);
                // The sleep holds objLock for the display time before the next queued notice may
                // show its balloon.
                Thread.Sleep(jobToast.DisplayTIme);
                GC.Collect();
            }
        }

        /// <summary>
        /// Maps the job icon kind to a balloon icon. Values other than Error, Info and Warning fall
        /// back to the enum's zero value.
        /// </summary>
        private BalloonIcon GetIconKind(PrintJobIcon jobIcon)
        {
            BalloonIcon resultIcon = new BalloonIcon();

            switch (jobIcon)
            {
                case PrintJobIcon.Error:
                    resultIcon = BalloonIcon.Error;
                    break;
                case PrintJobIcon.Info:
                    resultIcon = BalloonIcon.Info;
                    break;
                case PrintJobIcon.Warning:
                    resultIcon = BalloonIcon.Warning;
                    break;

                default:
                    break;
            }

            return resultIcon;
        }

        /// <summary>
        /// While the user needs to check something, the tooltip shows the click-here prompt.
        /// Otherwise it shows the product name again.
        /// </summary>
        public void IsShowNotifyIconTooltiptext(AppNotifyInfo appNotify)
        {
            if (appNotify.BUserNeedCheck)
            {
                NotifyViewModel.ToolTipText = PrintScanHub.Properties.Resources.UID_TRAY_ICON_CLICK_HERE;
            }
            else
            {
                NotifyViewModel.ToolTipText = PrintScanHub.Common.Utilities.GetAssemblyAttribute<AssemblyProductAttribute>(a => a.Product);
            }
        }

        /// <summary>
        /// Standard dispose pattern: the work happens in Dispose(bool), and finalization is
        /// suppressed afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is not checked, so both call paths release everything. The handler is detached
        /// from AppInfo after the view model's own Dispose.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            TaskBarIcon.Dispose();
            NotifyViewModel.Dispose();
            NotifyViewModel.AppInfo.EventNotifyView -= AppInfo_EventNotifyView;
            // windowCommand is set in the constructor, so this guard only matters if the
            // constructor failed before that point.
            if (windowCommand != null)
            {
                this.windowCommand.Dispose();
            }
        }

        /// <summary>
        /// Raises the main window first, then shows any pending message through the same command.
        /// </summary>
        private void TaskBarIcon_TrayBalloonTipClicked(object sender, RoutedEventArgs e)
        {
            this.windowCommand.ShowWindowTopPriority();
            if (this.windowCommand.IsNeedShowMessage())
            {
                this.windowCommand.ShowMessage();
            }

            // Called last, so the window ends up in the foreground after any message has been
            // shown.
            PrintScanHub.Common.Utilities.TrySetForegroundTopWindow();
        }
    }
}
