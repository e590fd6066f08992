/*
 * Builds and keeps a collection of physical devices by listing logical printers and scanners,
 * grouping the entries that share port info, and combining their print-job and important-notice
 * states into one status raised through a static event. The Devices collection is guarded by a
 * recursive reader/writer lock. Update holds the write lock while it rebuilds the list. The
 * status, identification, notice and print-processing methods hold the read lock while they
 * enumerate it. Job changes on devices and changes in the notice list both lead to
 * UpdateNotifyStatus, which publishes the combined result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.ImportantNotice;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceList : PropertyChangedBase, IDisposable
    {
        #region Event

        /// <summary>
        /// Handler signature for EventUpdateStatus; the args carry both the print-job part and the
        /// important-notice part of the combined status.
        /// </summary>
        public delegate void UpdateStatusHandler(object sender, EventDeviceArgs e);

        /// <summary>
        /// Static, so subscribers receive status from every DeviceList instance; raised by
        /// UpdateNotifyStatus with the instance as sender.
        /// </summary>
        public static event UpdateStatusHandler EventUpdateStatus;
        /// <summary>
        /// Raised with null sender and args after the device list is rebuilt and before saved
        /// device state is restored.
        /// </summary>
        public static event EventHandler EventRegisSpooler;

        #endregion

        #region Private Variable
        private LogicalDeviceAccess_Printer printerAccess;
        private LogicalDeviceAccess_Scanner scannerAccess;
        /// <summary>
        /// Created lazily on first access from the PrintManager given to the constructor, so the
        /// getter never returns null.
        /// </summary>
        private LogicalDeviceAccess_Printer LogicalPrinterAccess
        {
            get
            {
                if (printerAccess == null)
                {
                    printerAccess = new LogicalDeviceAccess_Printer(PrintManager);
                }
                return printerAccess;
            }
            set { printerAccess = value; }
        }
        /// <summary>
        /// Created lazily on first access from the ScanManager given to the constructor, so the
        /// getter never returns null.
        /// </summary>
        private LogicalDeviceAccess_Scanner LogicalScannerAccess
        {
            get
            {
                if (scannerAccess == null)
                {
                    scannerAccess = new LogicalDeviceAccess_Scanner(ScanManager);
                }
                return scannerAccess;
            }
            set { scannerAccess = value; }
        }
        private IScanManager ScanManager { get; }
        private IPrintManager PrintManager { get; }
        private IScanIconSettings ScanIconSettings { get; }
        /// <summary>
        /// One-shot request read by Update: when set, every rebuilt device gets IsNeedSetBfirst and
        /// this flag is cleared.
        /// </summary>
        public bool IsNeedSetBfirst = false;

        /// <summary>
        /// Backing field for Devices; assigning it directly skips the PropertyChanged notification
        /// raised by the property setter.
        /// </summary>
        public ObservableCollection<PhysicalDevice> _Devices;
        public ObservableCollection<PhysicalDevice> Devices
        {
            get { return _Devices; }
            set
            {
                this._Devices = value;
                this.OnPropertyChanged("Devices");
            }
        }
        /// <summary>
        /// Passed to every PhysicalDevice built here; its status-change event triggers
        /// UpdateImportantNotice.
        /// </summary>
        private ImportantNoticeList ImportantNoticeList;

        #endregion

        #region Public Variable
        /// <summary>
        /// True for the whole of Update, including the wait for the write lock; reset in its
        /// finally block even when the rebuild throws.
        /// </summary>
        public bool IsUpdatingDeviceList { get; private set; }
        #endregion

        #region constructor
        /// <summary>
        /// Each static handler is attached only when the matching IsEventHandlerRegistered check
        /// returns false.
        /// </summary>
        public DeviceList(IPrintManager printManager, IScanManager scanManager, IScanIconSettings scanIconSettings,
            ImportantNoticeList INList = null)
        {
            PrintManager = printManager;
            ScanManager = scanManager;
            ScanIconSettings = scanIconSettings;

            ImportantNoticeList = INList;
            // Goes through the property setter, so PropertyChanged is raised for Devices.
            Devices = new ObservableCollection<PhysicalDevice>();

            if (!ImportantNoticeList.IsEventHandlerRegistered())
            {
                ImportantNoticeList.EventNotifyStatusChanged += ImportantNoticeList_EventNotifyStatusChanged;
            }

            if (!PhysicalDevice.IsEventHandlerRegistered())
            {
                PhysicalDevice.EventJobchange += PhysicalDevice_EventJobchange;
            }
        }

        private void ImportantNoticeList_EventNotifyStatusChanged(object sender, EventArgs e)
        {
            UpdateImportantNotice();
        }

        /// <summary>
        /// A job change on one device republishes status with that device attached, and passes
        /// isJobChange true so the notice popup flag stays false.
        /// </summary>
        private void PhysicalDevice_EventJobchange(object sender, EventPhysicalDeviceArg e)
        {
            UpdateNotifyStatus(e.physicalDevice, true);
        }

        #endregion

        #region public function

        /// <summary>
        /// Device List Update
        /// Enumerate Logical device and update PhysicalDevice list with all device update
        /// </summary>
        /// <returns>Task</returns>
        public async Task Update()
        {
            IsUpdatingDeviceList = true;

            // Exclusive access keeps the read-locked methods from enumerating Devices while it is
            // cleared and refilled.
            rwlock.EnterWriteLock();

            try
            {
                // Saves per-device state before MakePhysicalDeviceList clears Devices, so the
                // restore calls below can apply it to the newly built devices.
                BackupUtilities.BackupPhysicalDevice(this.Devices);
                BackupUtilities.BackupDeviceNotifyInfo(this.Devices);

                await MakePhysicalDeviceList();

                if (EventRegisSpooler != null)
                {
                    EventRegisSpooler(null, null);
                }

                BackupUtilities.RestorePhysicalDevice(this.Devices);
                BackupUtilities.RestoreDeviceNotifyInfo(this.Devices);
                if (this.IsNeedSetBfirst)
                {
                    foreach (var d in this.Devices)
                    {
                        d.IsNeedSetBfirst = true;
                    }
                    this.IsNeedSetBfirst = false;
                }
            }
            finally
            {
                // Exits only if the lock is held, so an exception thrown before the lock was taken
                // does not cause a second exception on exit.
                if (rwlock.IsWriteLockHeld)
                {
                    rwlock.ExitWriteLock();
                }
                IsUpdatingDeviceList = false;
            }
        }

        /// <summary>
        /// Enumerate Logical Device
        /// </summary>
        /// <returns>List<LogicalDevice></returns>
        private List<LogicalDevice> GetLogicalDeviceList()
        {
            // Assigned inside the parallel lambdas below; each one stays null if its enumeration
            // is skipped.
            List<LogicalDevice> LogicalPrinterList = null;
            List<LogicalDevice> LogicalScannerList = null;

            try
            {
                // Devices is emptied here, on the Task.Run thread that MakePhysicalDeviceList uses
                // for enumeration.
                Devices.Clear();

                // Both enumerations run at once, and Parallel.Invoke returns only after both
                // finish. A failure in either one surfaces as an AggregateException and is caught
                // below.
                Parallel.Invoke(
                    () =>
                    {
                        if (LogicalPrinterAccess != null)
                        {
                            LogicalPrinterList = LogicalPrinterAccess.EnumDevices();
                        }
                    },
                    () =>
                    {
                        if (LogicalScannerAccess != null)
                        {
                            LogicalScannerList = LogicalScannerAccess.EnumDevices();
                        }
                    }
                    );

                // Scanners are placed before printers here, but SortDeviceByPriority reorders the
                // result. If either list is null, Concat throws and the catch returns an empty
                // list.
                return LogicalScannerList.Concat(LogicalPrinterList).ToList();
            }
            catch (Exception ex)
            {
                // Any failure is logged at info level and yields an empty list, so the rebuild
                // produces no devices.
                DocumentDevicePortalLibrary.Common.Logger.WriteInfo(ex.ToString());
                return new List<LogicalDevice>();
            }
        }

        private async Task MakePhysicalDeviceList()
        {
            var LogicalDevList = await Task.Run(() => GetLogicalDeviceList());

            // Sorting first decides which entry heads each group, and so the order in which
            // physical devices are added.
            LogicalDevList = SortDeviceByPriority(LogicalDevList);
            
            // Each pass takes the head entry, gathers every entry whose port info matches it,
            // builds one device from the group and removes the group. Example: sorted [P1, S1,
            // P2], where P1 and S1 share port info, gives devices {P1, S1} and then {P2}.
            while (LogicalDevList.Count() > 0)
            {
                PhysicalDevice device = null;

                // Without port info there is nothing to group on, so the entry becomes a device of
                // its own.
                if (LogicalDevList[0].Portinfo == null)
                {
                    List<LogicalDevice> lst = new List<LogicalDevice>();
                    lst.Add(LogicalDevList[0]);
                    device = new PhysicalDevice(lst, PrintManager, ScanManager, ScanIconSettings, ImportantNoticeList);

                    device.AddUpdateDictionary();

                    Devices.Add(device);
                    LogicalDevList.RemoveAt(0);
                    continue;
                }

                // The group holds the entries that EqualsPortInfo reports as matching the current
                // head.
                List<LogicalDevice> physicalDeviceList = LogicalDevList.Where(n => LogicalDevList[0].EqualsPortInfo(n)).ToList();

                // If any member of the group is a job monitor, the job-monitor subclass is used
                // for the whole group.
                if (physicalDeviceList.Any(n => n.IsJobMonitor))
                {
                    device = new PhysicalDevice_JobMonitor(physicalDeviceList, PrintManager, ScanManager, ScanIconSettings, ImportantNoticeList);
                    device.AddUpdateDictionary();
                }
                else
                {
                    device = new PhysicalDevice(physicalDeviceList, PrintManager, ScanManager, ScanIconSettings, ImportantNoticeList);
                    device.AddUpdateDictionary();
                }

                Devices.Add(device);

                foreach (LogicalDevice lDevice in physicalDeviceList)
                {
                    LogicalDevList.Remove(lDevice);
                }
            }
        }

        /// <summary>
        /// Update tasks are started under the read lock but awaited after it is released. Combined
        /// status is published once, after every task completes. An exception from any task is
        /// logged, and in that case no status is published.
        /// </summary>
        public async Task UpdateAllDeviceStatus(bool bForceUpdate, bool bPrintProcessingUpdate)
        {
            if (Devices == null)
                return;

            try
            {
                var lstTask = new List<Task>();
                try
                {
                    rwlock.EnterReadLock();

                    foreach (PhysicalDevice device in Devices)
                    {
                        // Each device's update is started here but not awaited, so all devices
                        // update at the same time.
                        lstTask.Add(device.UpdateStatus(bForceUpdate, bPrintProcessingUpdate, false));
                    }
                }
                finally
                {
                    rwlock.ExitReadLock();
                }

                await Task.WhenAll(lstTask);
                UpdateNotifyStatus();
            }
            catch (Exception ex)
            {
                Common.Logger.WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateAllDeviceStatus: tasks are started under the read lock
        /// and awaited outside it, and failures are only logged.
        /// </summary>
        public async Task UpdateAllDeviceIdentification()
        {
            try
            {
                Common.Logger.WriteInfo("UpdateAllDeviceIdentification");

                var lstTask = new List<Task>();

                try
                {
                    rwlock.EnterReadLock();

                    if (this.Devices != null)
                    {
                        foreach (PhysicalDevice device in Devices)
                        {
                            lstTask.Add(device.UpdateInfoIdentification());
                        }
                    }
                }
                finally
                {
                    rwlock.ExitReadLock();
                }

                // Task.WhenAll on an empty list would finish at once anyway; the check simply
                // skips the await.
                if (lstTask.Count() > 0)
                {
                    await Task.WhenAll(lstTask);
                }
            }
            catch (Exception ex)
            {
                Common.Logger.WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// Orders by port type rank and then by Name. Example: [B(IPv6), A(other), C(IPv4)] becomes
        /// [C, B, A]. The query is deferred, so a null Portinfo throws inside ToList, within the
        /// try. The catch then returns the input unsorted.
        /// </summary>
        public static List<LogicalDevice> SortDeviceByPriority(List<LogicalDevice> lstDevice)
        {
            try
            {
                IOrderedEnumerable<LogicalDevice> sortedList =
                    lstDevice.OrderBy(device => MapPriority(device.Portinfo.Porttype))
                        .ThenBy(x => x.Name);
                return sortedList.ToList();
            }
            catch
            {
                // any error, no sort
                return lstDevice;
            }
        }

        /// <summary>
        /// Lower numbers sort first. All other port types share rank 8, so their order falls back
        /// to name.
        /// </summary>
        private static int MapPriority(PortType type)
        {
            switch (type)
            {
                case PortType.IPv4:
                    return 1;
                case PortType.IPv6:
                    return 2;
                default:
                    return 8;
            }
        }

        /// <summary>
        /// Collects non-null identifications in device order and drops any that compare equal with
        /// == to one already collected.
        /// </summary>
        public List<DocumentDevicePortalLibrary.Common.IdentificationInfo> GetIdentification()
        {
            List<DocumentDevicePortalLibrary.Common.IdentificationInfo> list = new List<DocumentDevicePortalLibrary.Common.IdentificationInfo>();
            try
            {
                rwlock.EnterReadLock();

                foreach (PhysicalDevice device in this.Devices)
                {
                    DocumentDevicePortalLibrary.Common.IdentificationInfo identification = device.GetDeviceInfoIdentification();

                    if (identification != null && !list.Any(n => n == identification))
                        list.Add(identification);
                }
            }
            finally
            {
                rwlock.ExitReadLock();
            }

            return list;
        }

        /// <summary>
        /// Returns the distinct non-empty production codes in device order. The string == used here
        /// is an ordinal, case-sensitive comparison.
        /// </summary>
        public List<string> GetProductionCode()
        {
            List<string> list = new List<string>();
            try
            {
                rwlock.EnterReadLock();

                foreach (PhysicalDevice device in this.Devices)
                {
                    string ProductionCode = device.GetProductionCode();

                    if (!string.IsNullOrEmpty(ProductionCode) && !list.Any(n => n == ProductionCode))
                        list.Add(ProductionCode);
                }
            }
            finally
            {
                rwlock.ExitReadLock();
            }

            return list;
        }

        #endregion

        #region Events

        /// <summary>
        /// EventStatus Update
        /// </summary>
        /// <param name="device"></param>
        /// <param name="isJobChange"></param>
        public void UpdateNotifyStatus(PhysicalDevice device = null, bool isJobChange = false)
        {
            DocumentDevicePortalLibrary.Common.Logger.WriteInfo("Devicelist UpdateNotifyStatus Start");

            // Fields that the helpers below leave untouched keep the defaults set by
            // EventDeviceArgs.
            EventDeviceArgs args = new EventDeviceArgs();

            try
            {
                rwlock.EnterReadLock();

                UpdateNotifyStatus_PrintJob(args.Status_PrintJob, device);
                UpdateNotifyStatus_ImportantNotice(args.Status_ImportantNotice, isJobChange);
            }
            finally
            {
                rwlock.ExitReadLock();
            }

            if (EventUpdateStatus != null)
            {
                DocumentDevicePortalLibrary.Common.Logger.WriteInfo("Devicelist UpdateNotifyStatus Call event");

                EventUpdateStatus(this, args);
            }

            DocumentDevicePortalLibrary.Common.Logger.WriteInfo("Devicelist UpdateNotifyStatus End");
        }

        /// <summary>
        /// UpdateNotifyStatus_ImportantNotice
        /// </summary>
        /// <param name="NoticeStatus"></param>
        /// <param name="isJobChange"></param>
        private void UpdateNotifyStatus_ImportantNotice(DeviceNotifyStatus_ImportantNotice NoticeStatus, bool isJobChange = false)
        {
            // With no devices, NoticeStatus is left exactly as EventDeviceArgs created it.
            if (Devices == null || Devices.Count <= 0)
                return;

            // IMPORTANCE_A takes precedence over IMPORTANCE_BC. If neither is present,
            // NotifyStatus keeps its initial value.
            bool bImportanceA = Devices.Any(x => x.NotifyInfo.NotifyStatus == DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.IMPORTANCE_A);
            bool bImportanceBC = Devices.Any(x => x.NotifyInfo.NotifyStatus == DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.IMPORTANCE_BC);

            if (bImportanceA)
            {
                NoticeStatus.NotifyStatus = DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.IMPORTANCE_A;
            }
            else if (bImportanceBC)
            {
                NoticeStatus.NotifyStatus = DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.IMPORTANCE_BC;
            }

            // A popup is requested only when some device has changed to an unread important notice
            // and the refresh did not come from a job change.
            NoticeStatus.bNeedPopup =
                Devices.Any(x => x.NotifyInfo.HasChangedToNotReadImportantNotice)
                && !isJobChange;
        }

        /// <summary>
        /// UpdateNotifyStatus_PrintJob
        /// </summary>
        /// <param name="e"></param>
        /// <param name="device"></param>
        private void UpdateNotifyStatus_PrintJob(DeviceNotifyStatus_PrintJob e, PhysicalDevice device = null)
        {
            // Counts are taken across all devices. Pending jobs, or processing jobs with an alert,
            // give Processing_NeedNotify. Processing without an alert gives Processing. Errors
            // with an alert give NonProcessing_NeedNotify and leave notifyStatus at NONE. Example:
            // 0 pending and 2 processing with no alert gives Processing and NEEDCHECK.
            Notify_PrintJobStatus printJobStatus = Notify_PrintJobStatus.NonProcessing;
            NotifyStatus notifyStatus = NotifyStatus.NONE;

            int nPendingCount = 0;
            int nProcessingCount = 0;
            int nErrorCount = 0;
            bool bIsSomeoneAlert = false;

            if (Devices != null && Devices.Count > 0)
            {
                //Get Pending count
                nPendingCount = Devices.Count(x => x.DeviceJobStatus == PrintJobStatus.PENDING);
                DocumentDevicePortalLibrary.Common.Logger.WriteInfo("pending job count : {0}", nPendingCount);
                nProcessingCount = Devices.Count(x => x.DeviceJobStatus == PrintJobStatus.PROCESSING);
                DocumentDevicePortalLibrary.Common.Logger.WriteInfo("processing job count : {0}", nProcessingCount);
                nErrorCount = Devices.Count(x => x.DeviceJobStatus == PrintJobStatus.ERROR);
                DocumentDevicePortalLibrary.Common.Logger.WriteInfo("error job count : {0}", nErrorCount);
                bIsSomeoneAlert = Devices.Any(x => x.VisibleAlert == Visibility.Visible);
            }

            if (nPendingCount > 0)
            {
                printJobStatus = Notify_PrintJobStatus.Processing_NeedNotify;
                notifyStatus = NotifyStatus.NEEDCHECK;
            }
            else if (nProcessingCount > 0 & bIsSomeoneAlert)
            {
                printJobStatus = Notify_PrintJobStatus.Processing_NeedNotify;
                notifyStatus = NotifyStatus.NEEDCHECK;
            }
            else if (nProcessingCount > 0 && !bIsSomeoneAlert)
            {
                printJobStatus = Notify_PrintJobStatus.Processing;
                notifyStatus = NotifyStatus.NEEDCHECK;
            }
            else if (nErrorCount > 0 & bIsSomeoneAlert)
            {
                printJobStatus = Notify_PrintJobStatus.NonProcessing_NeedNotify;
            }

            DocumentDevicePortalLibrary.Common.Logger.WriteInfo("Devicelist UpdateNotifyStatus_PrintJob notifyStatus : {0}", printJobStatus);

            if (e != null)
            {
                e.notifyStatus = notifyStatus;
                e.notifyPrintJobStatus = printJobStatus;
                // bUserNeedCheck reflects whether any device shows an alert, whichever branch was
                // taken above.
                e.bUserNeedCheck = bIsSomeoneAlert;
                e.device = device;
            }
        }

        /// <summary>
        /// Each device refreshes its notices first, then the combined status is republished. The
        /// second step takes its own read lock after the first has been released.
        /// </summary>
        public void UpdateImportantNotice()
        {
            UpdateImportantNoticeForEachDevice();
            UpdateNotifyStatus();
        }

        /// <summary>
        /// Update important Notice for each device.
        /// </summary>
        private void UpdateImportantNoticeForEachDevice()
        {
            try
            {
                rwlock.EnterReadLock();

                foreach (PhysicalDevice device in Devices)
                {
                    device.UpdateImportantNotice();
                }
            }
            finally
            {
                rwlock.ExitReadLock();
            }
        }

        #endregion

        /// <summary>
        /// Name matching uses ordinal, case-sensitive Equals. The break leaves only the inner loop,
        /// so every physical device that holds a matching logical device is marked once per call.
        /// </summary>
        public void SetDevceOnPrintProcessing(string TargetPrinter)
        {
            if (String.IsNullOrEmpty(TargetPrinter))
            {
                return;
            }

            try
            {
                rwlock.EnterReadLock();
                foreach (PhysicalDevice dev in Devices)
                {
                    foreach (LogicalDevice lDev in dev.RelatedLogicalDevices)
                    {
                        if (lDev.Name.Equals(TargetPrinter))
                        {
                            DocumentDevicePortalLibrary.Common.Logger.WriteInfo("Detect new job for device :{0}",
                                lDev.Name);
                            SetPhysicalDeviceOnPrintProcessing(dev);
                            break;
                        }
                    }
                }
            }
            finally
            {
                rwlock.ExitReadLock();
            }
        }

        /// <summary>
        /// Marks the device as print-processing and adds one to its new-job count for each
        /// detection.
        /// </summary>
        private static void SetPhysicalDeviceOnPrintProcessing(PhysicalDevice device)
        {
            device.bPrintProcessing = true;
            device.nCountNewJobs++;
        }

        #region dispose

        /// <summary>
        /// Makes repeated Dispose calls do nothing.
        /// </summary>
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The lock is released only on the explicit dispose path; in both cases the instance is
        /// then marked as disposed.
        /// </summary>
        protected virtual void Dispose(bool bDispose)
        {
            if (disposed)
                return;

            if (bDispose)
            {
                if (rwlock != null)
                    rwlock.Dispose();
            }

            disposed = true;
        }
        /// <summary>
        /// SupportsRecursion lets a thread that already holds the lock enter it again instead of
        /// getting a LockRecursionException. The field initializer runs before the constructor
        /// body, so the lock exists before the constructor subscribes to any event.
        /// </summary>
        System.Threading.ReaderWriterLockSlim rwlock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);
        #endregion
    }
}
