using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.ImportantNotice;

namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// One machine: the printers and scanners that share a port. Its DeviceInfo pieces read the
    /// status, detail status, identification and (for a job monitor) the print jobs through the
    /// connection of the port type.
    /// </summary>
    public class PhysicalDevice : PropertyChangedBase
    {
        #region Event

        public delegate void PhysicalDeviceHandler(object sender, EventPhysicalDeviceArg e);

        /// <summary>
        /// Raised after a status update that changed the job state or found changed jobs.
        /// </summary>
        public static event PhysicalDeviceHandler EventJobchange;

        /// <summary>
        /// Raised after every status update of this device.
        /// </summary>
        public event PhysicalDeviceHandler EventUpdateChange;

        /// <summary>
        /// The job event is static, so this reports handlers attached for all devices together.
        /// </summary>
        public static bool IsEventHandlerRegistered()
        {
            return (EventJobchange != null) && (EventJobchange.GetInvocationList().Count() >= 1);
        }

        #endregion

        #region Enum

        /// <summary>
        /// Keys of the DeviceInfo pieces; DISPLAY is the status shown in the device list.
        /// </summary>
        public enum DEVINFO_TYPE
        {
            DISPLAY,
            DETAIL,
            IDENTIFICATION,
            PRINTJOB
        }

        #endregion

        #region Fields

        protected IPrintManager m_PrintManager;
        protected IScanIconSettings m_ScanIconSettings;
        protected ImportantNoticeList m_ImportantNoticeList;
        /// <summary>
        /// One status update per device at a time; UpdateStatus always releases it in finally.
        /// </summary>
        private readonly SemaphoreSlim m_UpdateLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Passed as the previous notify each time a new one is built.
        /// </summary>
        private ImportantNoticeNotify m_ImportantNoticeNotify;
        private LogicalDevice m_TargetScanner;

        #endregion

        #region Properties

        public List<LogicalDevice> RelatedLogicalDevices { get; private set; }

        /// <summary>
        /// Filled only by AddUpdateDictionary; until then every DeviceInfo getter gives its empty
        /// value.
        /// </summary>
        public Dictionary<DEVINFO_TYPE, DeviceInfo> DeviceInfoDictionary { get; private set; } = new Dictionary<DEVINFO_TYPE, DeviceInfo>();

        public DeviceNotifyInfo NotifyInfo { get; set; } = new DeviceNotifyInfo();

        /// <summary>
        /// A field rather than a property because properties cannot be passed by ref, and each
        /// DeviceInfo.Update takes it by ref.
        /// </summary>
        public PrinterSetting Printer = new PrinterSetting();

        public bool bPrintProcessing { get; set; }

        public int nCountNewJobs { get; set; }

        public bool IsNeedSetBfirst { get; set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// The port address, or the first device name where there is none; kept as the default
        /// device and as the key of the chosen scanner.
        /// </summary>
        public string PhysicalDeviceID { get; private set; }

        public string DeviceId { get; private set; }

        public string ScanToPcType { get; private set; }

        public DeviceFunction DeviceFunction { get; private set; }

        public List<LogicalDevice> ListScanners { get; private set; }

        public LogicalDevice TargetScanner
        {
            get { return m_TargetScanner; }
            set
            {
                m_TargetScanner = value;
                OnPropertyChanged("TargetScanner");
            }
        }

        /// <summary>
        /// The icon of the device, as the print manager gives it.
        /// </summary>
        public object IconUri { get; private set; }

        /// <summary>
        /// Lower-case alias of IconUri; both return the same object.
        /// </summary>
        public object iconUri
        {
            get { return this.IconUri; }
        }

        public PrintJobStatus DeviceJobStatus
        {
            get
            {
                DeviceInfo_PrintJob info = GetDeviceInfo<DeviceInfo_PrintJob>(DEVINFO_TYPE.PRINTJOB);
                return (info == null) ? PrintJobStatus.NONE : info.DeviceJobStatus;
            }
        }

        public Visibility VisibleAlert
        {
            get
            {
                DeviceInfo_PrintJob info = GetDeviceInfo<DeviceInfo_PrintJob>(DEVINFO_TYPE.PRINTJOB);
                return (info == null) ? Visibility.Collapsed : info.VisibleAlert;
            }
        }

        #endregion

        #region Constructor

        public PhysicalDevice(List<LogicalDevice> relatedLogicalDevices, IPrintManager printManager, IScanManager scanManager,
            IScanIconSettings scanIconSettings, ImportantNoticeList importantNoticeList)
        {
            // OrderBy on a bool puts printers (false) before scanners (true); the sort is stable,
            // so each group keeps its input order. A null list throws.
            this.RelatedLogicalDevices = relatedLogicalDevices.OrderBy(n => IsScanner(n)).ToList();
            this.m_PrintManager = printManager;
            this.m_ScanIconSettings = scanIconSettings;
            this.m_ImportantNoticeList = importantNoticeList;

            this.ListScanners = relatedLogicalDevices.Where(n => IsScanner(n)).ToList();
            bool hasPrinter = relatedLogicalDevices.Any(n => !IsScanner(n));
            // Example: one printer and two scanners give MFP; scanners alone give SCAN; an empty
            // list gives NONE.
            if (hasPrinter)
            {
                this.DeviceFunction = (this.ListScanners.Count > 0) ? DeviceFunction.MFP : DeviceFunction.PRINTER;
            }
            else
            {
                this.DeviceFunction = (this.ListScanners.Count > 0) ? DeviceFunction.SCAN : DeviceFunction.NONE;
            }

            // Prefers the first printer's name, then the first device, then empty for an empty
            // list.
            LogicalDevice first = relatedLogicalDevices.FirstOrDefault(n => !IsScanner(n)) ?? relatedLogicalDevices.FirstOrDefault();
            this.DisplayName = (first == null) ? string.Empty : first.Name;
            PortInfo port = this.getPortInfo();
            // An empty port text also falls back to the display name, so two portless devices with
            // one name share an id.
            this.PhysicalDeviceID = (port != null && !string.IsNullOrEmpty(port.ToString())) ? port.ToString() : this.DisplayName;
            // By IsScanner, any device with a non-empty DeviceId is a scanner, so this id always
            // comes from one.
            LogicalDevice withId = relatedLogicalDevices.FirstOrDefault(n => !string.IsNullOrEmpty(n.DeviceId));
            this.DeviceId = (withId == null) ? string.Empty : withId.DeviceId;
            LogicalDevice withScanToPc = relatedLogicalDevices.FirstOrDefault(n => !string.IsNullOrEmpty(n.ScanToPc));
            this.ScanToPcType = (withScanToPc == null) ? string.Empty : withScanToPc.ScanToPc;

            // A saved choice replaces the first scanner only when that scanner is still in the
            // list; with no scanners this stays null.
            this.TargetScanner = this.ListScanners.FirstOrDefault();
            if (this.m_ScanIconSettings != null)
            {
                ScanIconSettingData chosen = this.m_ScanIconSettings.GetScanIconByPhysicalDeviceID(this.PhysicalDeviceID);
                if (chosen != null)
                {
                    this.TargetScanner = this.ListScanners.FirstOrDefault(n => n.DeviceId == chosen.ScanDeviceId) ?? this.TargetScanner;
                }
            }

            if (this.m_PrintManager != null)
            {
                // An icon failure is logged and leaves IconUri null, so construction still
                // succeeds.
                try
                {
                    this.IconUri = this.m_PrintManager.GetIcon(relatedLogicalDevices, this.DeviceFunction);
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the DeviceInfo pieces of a device that has a printer: status, detail status and
        /// identification.
        /// </summary>
        public virtual void AddUpdateDictionary()
        {
            LogicalDevice printer = GetPrinter();
            // Without a printer nothing is added, so a plain device with no printer has no status
            // pieces and no notice.
            if (printer == null)
            {
                return;
            }
            this.DeviceInfoDictionary[DEVINFO_TYPE.DISPLAY] = new DeviceInfo_Status();
            this.DeviceInfoDictionary[DEVINFO_TYPE.DETAIL] = new DeviceInfo_DetailStatus();
            // The connection may be null here when the port type has none.
            this.DeviceInfoDictionary[DEVINFO_TYPE.IDENTIFICATION] = new DeviceInfo_Identification(printer, GetConnection());
            this.UpdateImportantNotice();
        }

        /// <summary>
        /// Reads the device through its connection. With bPrintProcessingUpdate only a device that
        /// is printing is read, and only its jobs; bUpdateDetail adds the detail status and the
        /// identification. An update that comes while one runs is dropped unless bForceUpdate.
        /// </summary>
        public async Task UpdateStatus(bool bForceUpdate, bool bPrintProcessingUpdate = false, bool bUpdateDetail = false)
        {
            // A job-only poll skips a device that is not printing, before taking the lock.
            if (bPrintProcessingUpdate && !this.bPrintProcessing)
            {
                return;
            }
            if (!bForceUpdate)
            {
                // WaitAsync(0) returns false at once while another update holds the lock, so the
                // call is dropped rather than queued.
                if (!await m_UpdateLock.WaitAsync(0))
                {
                    return;
                }
            }
            else
            {
                // A forced update waits for the running one, then reads again.
                await m_UpdateLock.WaitAsync();
            }

            try
            {
                // Device reads run on a pool thread; the notify step and the events below follow
                // once they finish.
                await Task.Run(() =>
                {
                    IConnection connection = GetConnection();
                    if (connection == null)
                    {
                        // Without a connection nothing is read, but the job notify step below
                        // still runs.
                        return;
                    }
                    // PRINTJOB is always read, and last.
                    var types = new List<DEVINFO_TYPE>();
                    if (!bPrintProcessingUpdate)
                    {
                        types.Add(DEVINFO_TYPE.DISPLAY);
                    }
                    if (bUpdateDetail)
                    {
                        types.Add(DEVINFO_TYPE.DETAIL);
                        types.Add(DEVINFO_TYPE.IDENTIFICATION);
                    }
                    types.Add(DEVINFO_TYPE.PRINTJOB);

                    foreach (DEVINFO_TYPE type in types)
                    {
                        DeviceInfo info;
                        // Types with no entry are skipped, so a device without job monitoring
                        // never reads jobs.
                        if (this.DeviceInfoDictionary.TryGetValue(type, out info))
                        {
                            info.Update(this.RelatedLogicalDevices, connection, ref this.Printer);
                        }
                    }
                });

                DeviceInfo_PrintJob jobInfo = GetDeviceInfo<DeviceInfo_PrintJob>(DEVINFO_TYPE.PRINTJOB);
                if (jobInfo != null)
                {
                    bool changed = jobInfo.UpdateNotify();
                    this.NotifyInfo.Update(jobInfo, m_ImportantNoticeNotify);
                    // The job event fires when the job state changed or any job changed its
                    // status.
                    if ((changed || (jobInfo.StatusChangedJobs != null && jobInfo.StatusChangedJobs.Count > 0)) && EventJobchange != null)
                    {
                        EventJobchange(this, new EventPhysicalDeviceArg() { physicalDevice = this });
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the lock is released and
                // EventUpdateChange still fires.
                Logger.WriteError(ex);
            }
            finally
            {
                m_UpdateLock.Release();
            }

            // Raised outside the lock, also after a failed or connectionless update, but not when
            // the update was dropped above.
            if (EventUpdateChange != null)
            {
                EventUpdateChange(this, new EventPhysicalDeviceArg() { physicalDevice = this });
            }
        }

        public async Task UpdateInfoIdentification()
        {
            DeviceInfo info;
            IConnection connection = GetConnection();
            if (connection != null && this.DeviceInfoDictionary.TryGetValue(DEVINFO_TYPE.IDENTIFICATION, out info))
            {
                // Reads identification only: no lock, no notify step and no events.
                await Task.Run(() => info.Update(this.RelatedLogicalDevices, connection, ref this.Printer));
            }
        }

        public IdentificationInfo GetDeviceInfoIdentification()
        {
            DeviceInfo_Identification info = GetDeviceInfo<DeviceInfo_Identification>(DEVINFO_TYPE.IDENTIFICATION);
            return (info == null) ? null : info.Identificationinfo;
        }

        public string GetProductionCode()
        {
            IdentificationInfo info = GetDeviceInfoIdentification();
            return (info == null) ? null : info.ProductionCode;
        }

        /// <summary>
        /// Takes this device's notices from the notice list and works out the notification again.
        /// </summary>
        public void UpdateImportantNotice()
        {
            // Until identification gives a production code, this is null and the notify is built
            // from no notices.
            List<ImportantNoticeInfo> notices = GetImportantNoticeInfo();
            m_ImportantNoticeNotify = new ImportantNoticeNotify(notices, m_ImportantNoticeNotify);
            this.NotifyInfo.Update(GetDeviceInfo<DeviceInfo_PrintJob>(DEVINFO_TYPE.PRINTJOB), m_ImportantNoticeNotify);
        }

        /// <summary>
        /// The pages of this device's unread notices.
        /// </summary>
        public IEnumerable<string> GetImportantNoticeURL()
        {
            List<ImportantNoticeInfo> notices = GetImportantNoticeInfo();
            if (notices == null)
            {
                return new List<string>();
            }
            // Only unread notices are listed; a null notice list gives an empty result, never
            // null.
            return notices.Where(n => !n.bRead).Select(n => n.Notice.RelateURL).ToList();
        }

        public void ReadImportantNotice()
        {
            List<ImportantNoticeInfo> notices = GetImportantNoticeInfo();
            if (notices != null)
            {
                // ToList passes a new list holding the same notices, not the list itself.
                m_ImportantNoticeList.ReadImportantNotice(GetProductionCode(), notices.ToList());
            }
        }

        public PortInfo getPortInfo()
        {
            // The printer's port wins over a scanner's; with no devices the result is null.
            LogicalDevice device = GetPrinter() ?? this.RelatedLogicalDevices.FirstOrDefault();
            return (device == null) ? null : device.Portinfo;
        }

        public string getIpAddress()
        {
            PortInfo port = getPortInfo();
            // USB and NONE ports give an empty string, not the port text.
            if (port != null && (port.Porttype == PortType.IPv4 || port.Porttype == PortType.IPv6))
            {
                return port.ToString();
            }
            return string.Empty;
        }

        public string GetPrinterName()
        {
            LogicalDevice printer = GetPrinter();
            return (printer == null) ? this.DisplayName : printer.Name;
        }

        public string GetLocation()
        {
            LogicalDevice printer = GetPrinter();
            if (printer == null || m_PrintManager == null)
            {
                return string.Empty;
            }
            return m_PrintManager.GetLocation(printer);
        }

        public bool CheckSupportPrinter()
        {
            return (m_PrintManager != null) && m_PrintManager.CheckSupportPrinter(GetPrinterName());
        }

        /// <summary>
        /// True while every printer of the device is still installed.
        /// </summary>
        public async Task<bool> CheckRemovePrinter()
        {
            return await Task.Run(() =>
            {
                if (m_PrintManager == null)
                {
                    // Without a print manager it reports true.
                    return true;
                }
                // Names must match exactly and case-sensitively. A device with no printers gives
                // true, since All over an empty set is true.
                List<string> installed = m_PrintManager.GetListPrinter() ?? new List<string>();
                return this.RelatedLogicalDevices.Where(n => !IsScanner(n)).All(n => installed.Contains(n.Name));
            });
        }

        public string GetDeviceInfoStatus()
        {
            DeviceInfo_Status info = GetDeviceInfo<DeviceInfo_Status>(DEVINFO_TYPE.DISPLAY);
            return (info == null) ? string.Empty : info.DeviceStatus;
        }

        public string GetDeviceInfoDetailStatus()
        {
            DeviceInfo_DetailStatus info = GetDeviceInfo<DeviceInfo_DetailStatus>(DEVINFO_TYPE.DETAIL);
            return (info == null) ? string.Empty : info.ListStatus;
        }

        public List<PrintJob> GetPrintJobList()
        {
            DeviceInfo_PrintJob info = GetDeviceInfo<DeviceInfo_PrintJob>(DEVINFO_TYPE.PRINTJOB);
            return (info == null) ? null : info.PrintJobList;
        }

        public List<PrintJob> GetStatusChangedJobs()
        {
            DeviceInfo_PrintJob info = GetDeviceInfo<DeviceInfo_PrintJob>(DEVINFO_TYPE.PRINTJOB);
            return (info == null) ? null : info.StatusChangedJobs;
        }

        /// <summary>
        /// Marks the failed jobs as seen (or not) by the user.
        /// </summary>
        public void PrintJobStatusChecked(bool bChecked)
        {
            List<PrintJob> jobs = GetPrintJobList();
            if (jobs == null)
            {
                return;
            }
            // Only ERROR jobs change; jobs in other states keep their flag.
            foreach (PrintJob job in jobs.Where(n => n.Status == PrintJobStatus.ERROR))
            {
                job.bUserChecked = bChecked;
            }
        }

        /// <summary>
        /// Works out the job state and the notification again from the jobs held.
        /// </summary>
        public void SetNotify()
        {
            DeviceInfo_PrintJob info = GetDeviceInfo<DeviceInfo_PrintJob>(DEVINFO_TYPE.PRINTJOB);
            if (info != null)
            {
                info.UpdateNotify();
            }
            // NotifyInfo is refreshed even without print-job info, so a notice alone still sets
            // the status.
            this.NotifyInfo.Update(info, m_ImportantNoticeNotify);
        }

        /// <summary>
        /// Chooses the scanner of this device and keeps the choice.
        /// </summary>
        public void SetTargetScanner(string deviceId)
        {
            // An id not among this device's scanners changes nothing and saves nothing.
            LogicalDevice scanner = this.ListScanners.FirstOrDefault(n => n.DeviceId == deviceId);
            if (scanner == null)
            {
                return;
            }
            this.TargetScanner = scanner;
            if (m_ScanIconSettings != null)
            {
                // Stored under PhysicalDeviceID, the key the constructor reads the choice back
                // with.
                m_ScanIconSettings.SetDefaultScanIconData(this.PhysicalDeviceID, deviceId);
                m_ScanIconSettings.SaveScanIconData();
            }
        }

        protected T GetDeviceInfo<T>(DEVINFO_TYPE type) where T : DeviceInfo
        {
            DeviceInfo info;
            // A missing key and a piece of another type both give null.
            return this.DeviceInfoDictionary.TryGetValue(type, out info) ? info as T : null;
        }

        protected IConnection GetConnection()
        {
            PortInfo port = getPortInfo();
            return (port == null) ? null : DeviceConnectionFactory.GetDeviceConnection(port.Porttype, m_PrintManager);
        }

        private List<ImportantNoticeInfo> GetImportantNoticeInfo()
        {
            // Notices are keyed by production code, so they exist only after identification has
            // been read.
            string code = GetProductionCode();
            if (m_ImportantNoticeList == null || string.IsNullOrEmpty(code))
            {
                return null;
            }
            return m_ImportantNoticeList.GetImportantNoticeInfo(code);
        }

        private LogicalDevice GetPrinter()
        {
            return this.RelatedLogicalDevices.FirstOrDefault(n => !IsScanner(n));
        }

        /// <summary>
        /// Scanners carry their WIA device id; printers carry none.
        /// </summary>
        private static bool IsScanner(LogicalDevice device)
        {
            // A printer with a device id counts as a scanner here; DeviceFunction, GetPrinter and
            // the ordering follow this test, not GetDeviceCategory alone.
            return device.GetDeviceCategory() == "SCANNER" || !string.IsNullOrEmpty(device.DeviceId);
        }

        #endregion
    }

    /// <summary>
    /// A device whose printer supports job monitoring: it also reads its print jobs.
    /// </summary>
    public class PhysicalDevice_JobMonitor : PhysicalDevice
    {
        public PhysicalDevice_JobMonitor(List<LogicalDevice> relatedLogicalDevices, IPrintManager printManager, IScanManager scanManager,
            IScanIconSettings scanIconSettings, ImportantNoticeList importantNoticeList)
            : base(relatedLogicalDevices, printManager, scanManager, scanIconSettings, importantNoticeList)
        {
        }

        public override void AddUpdateDictionary()
        {
            // Added before base runs, so the PRINTJOB entry exists even when base returns early
            // for lack of a printer, and UpdateImportantNotice in base already sees it.
            this.DeviceInfoDictionary[DEVINFO_TYPE.PRINTJOB] = new DeviceInfo_PrintJob();
            base.AddUpdateDictionary();
        }
    }
}
