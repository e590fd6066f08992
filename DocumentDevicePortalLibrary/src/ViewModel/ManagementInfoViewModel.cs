using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.ViewModel
{
    /// <summary>
    /// Holds one printer's details for display and refreshes them when the device raises
    /// EventUpdateChange; each property setter raises change notification by its own name.
    /// </summary>
    public class ManagementInfoViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Guards only the CheckSupportPrinter call in IsDeviceStatusVisibility; updateLock guards
        /// StatusInfoState writes and displayLock the event handler.
        /// </summary>
        object mLock = new object();
        private object updateLock = new object();
        private object displayLock = new object();

        #region "Private validables"

        PrinterSetting printer;
        private string deviceName;
        private object iconPrint;

        private string displayIpAddress;

        private string location;
        private string status;
        private string detailStatus;
        private ObservableCollection<PrintJob> jobList;
        private string serialno;
        private string fwversion;

        private Visibility visibleIpAddress = Visibility.Visible;

        /// <summary>
        /// 3 while the job list is empty, 2 once it holds jobs, as set in the event handler.
        /// </summary>
        private int rowSpanListStatus = 3;

        #endregion
        #region "Validable public"


        /// <summary>
        ///  Gets the printer.
        /// </summary>
        /// <value>
        ///  This parameter uses for printer.
        /// </value>
        public PrinterSetting Printer
        {
            // Read-only here; set only in PhysicalDevice_EventUpdateChange, so it stays null until
            // the first update event arrives.
            get { return printer; }
        }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                deviceName = value;
                this.OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        ///  Gets or sets the icon.
        /// </summary>
        /// <value>
        ///  This parameter uses for icon.
        /// </value>
        public object IconPrint
        {
            get { return iconPrint; }
            set
            {
                iconPrint = value;
                this.OnPropertyChanged("IconPrint");

            }
        }

        /// <summary>
        /// Gets or sets the visible ip address.
        /// </summary>
        /// <value>
        /// The visible ip address.
        /// </value>
        public Visibility VisibleIpAddress
        {
            get { return visibleIpAddress; }
            set
            {
                visibleIpAddress = value;
                this.OnPropertyChanged("VisibleIpAddress");
            }
        }
        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        /// <value>
        /// The ip address.
        /// </value>
        public string DisplayIpAddress
        {
            get { return displayIpAddress; }
            set
            {
                displayIpAddress = value;
                this.OnPropertyChanged("DisplayIpAddress");
            }
        }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public string Location
        {
            get { return location; }
            set
            {
                location = value;
                this.OnPropertyChanged("Location");
            }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                this.OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Gets or sets the detail status.
        /// </summary>
        /// <value>
        /// The detail status.
        /// </value>
        public string DetailStatus
        {
            get { return detailStatus; }
            set
            {
                detailStatus = value;
                this.OnPropertyChanged("DetailStatus");
            }
        }

        /// <summary>
        /// Gets or sets the job list.
        /// </summary>
        /// <value>
        /// The job list.
        /// </value>
        public ObservableCollection<PrintJob> JobList
        {
            // Replaced only in the constructor; afterwards UpdateJobList clears and refills this
            // same collection, so bindings keep one instance.
            get
            {
                return jobList;
            }
            private set
            {
                jobList = value;
                this.OnPropertyChanged("JobList");
            }
        }

        /// <summary>
        /// Gets or sets the serial no.
        /// </summary>
        /// <value>
        /// The serial no.
        /// </value>
        public string SerialNo
        {
            get { return serialno; }
            set
            {
                serialno = value;
                this.OnPropertyChanged("SerialNo");
            }
        }

        /// <summary>
        /// Gets or sets the f w version.
        /// </summary>
        /// <value>
        /// The f w version.
        /// </value>
        public string FWVersion
        {
            get { return fwversion; }
            set
            {
                fwversion = value;
                this.OnPropertyChanged("FWVersion");
            }
        }

        /// <summary>
        /// Gets or sets the row span list status.
        /// </summary>
        /// <value>
        /// The row span list status.
        /// </value>
        public int RowSpanListStatus
        {
            get { return rowSpanListStatus; }
            set
            {
                rowSpanListStatus = value;
                this.OnPropertyChanged("RowSpanListStatus");
            }
        }

        private PhysicalDevice _targetDev;
        public PhysicalDevice TargetDevice
        {
            get
            {
                return _targetDev;
            }
            // The three visibility properties are computed from the target device, so they are
            // re-announced whenever it changes.
            set
            {
                _targetDev = value;
                OnPropertyChanged("TargetDevice");
                OnPropertyChanged("IsPushScanVisibility");
                OnPropertyChanged("IsDeviceStatusVisibility");
                OnPropertyChanged("IsSNMPVisibility");
            }
        }

        /// <summary>
        /// True only when the device reports ScanToPcType exactly "2"; null, empty or any other
        /// value hides push scan.
        /// </summary>
        public bool IsPushScanVisibility
        {
            get
            {
                if (this.TargetDevice != null)
                {
                    string tmpScanToPcType = this.TargetDevice.ScanToPcType;
                    if (!string.IsNullOrEmpty(tmpScanToPcType) && tmpScanToPcType.Equals("2"))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True only for IPv4 or IPv6 ports; USB, NONE or a null port info gives false.
        /// </summary>
        public bool IsSNMPVisibility
        {
            get
            {
                if (this.TargetDevice != null)
                {
                    // 指定デバイスの接続情報取得        
                    PortInfo tmpConnectInfo = this.TargetDevice.getPortInfo();
                    if (tmpConnectInfo != null)
                    {
                        if (tmpConnectInfo.Porttype.Equals(PortType.IPv4) ||
                            tmpConnectInfo.Porttype.Equals(PortType.IPv6))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Null port info, NONE, or USB with a DeviceId give false; USB without a DeviceId asks the
        /// device; any other port type, or no target device, gives true.
        /// </summary>
        public bool IsDeviceStatusVisibility
        {
            get
            {
                if (this.TargetDevice != null)
                {
                    // 指定デバイスの接続情報取得        
                    PortInfo tmpConnectInfo = this.TargetDevice.getPortInfo();
                    string tmpDeviceID = this.TargetDevice.DeviceId; // DeviceIdは、デバイス単位に設定される
                    if (tmpConnectInfo != null)
                    {
                        if (tmpConnectInfo.Porttype.Equals(PortType.USB) && !string.IsNullOrEmpty(tmpDeviceID))
                        {
                            // USBの多重接続なので、[デバイスステータス]：非表示に
                            return false;
                        }
                        else if (tmpConnectInfo.Porttype.Equals(PortType.USB) && string.IsNullOrEmpty(tmpDeviceID))
                        {
                            // If the support check throws, the status is still shown rather than
                            // hidden.
                            try
                            {
                                lock (this.mLock)
                                {
                                    // USB単一接続で、未登録プリンターは、ドライバ情報からステータス情報が取得できるときだけ表示
                                    return this.TargetDevice.CheckSupportPrinter();
                                }
                            }
                            catch
                            {
                                return true;
                            }
                        }


                        else if (tmpConnectInfo.Porttype.Equals(PortType.NONE))
                        {
                            // USB/IP共に同一デバイスがなだった場合は、[デバイスステータス]：非表示に
                            return false;
                        }
                    }
                    else
                    {
                        // 何らかの理由でポート情報が取得できなかったら、理由の内容が分からないので非表示に
                        return false;
                    }
                }

                // Reached for IPv4/IPv6 and when no device is set.
                return true;
            }
        }

        /// <summary>
        /// Gets the state of the status information.
        /// </summary>
        /// <value>
        /// The state of the status information.
        /// </value>
        public StatusInfo_State StatusInfoState
        {
            get { return statusInfoState; }
            private set
            {
                statusInfoState = value;
                this.OnPropertyChanged("StatusInfoState");

            }
        }
        private StatusInfo_State statusInfoState;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementInfoViewModel"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public ManagementInfoViewModel(PhysicalDevice device)
        {
            // Any failure is logged and leaves a partly built object; a null device leaves JobList
            // null, so UpdateJobList would fail until a device is given.
            try
            {
                if (device == null)
                {
                    return;
                }
                this.IconPrint = device.IconUri;

                // Targetの設定
                this.TargetDevice = device;

                // IPアドレス非表示判定
                 PortType portType = this.TargetDevice.getPortInfo().Porttype;
                // Assumes getPortInfo returns non-null here; a null result throws and is caught
                // below, which skips creating JobList and subscribing to updates.
                if (portType == PortType.USB ||
                    portType == PortType.NONE)
                {
                    this.VisibleIpAddress = Visibility.Collapsed;
                }

                this.JobList = new ObservableCollection<PrintJob>();

                // 事項登録
                this.TargetDevice.EventUpdateChange += this.PhysicalDevice_EventUpdateChange;
            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        public void ExecuteManagementFinishEvent()
        {
            // Throws if the constructor got a null device, since TargetDevice is then null.
            this.TargetDevice.EventUpdateChange -= PhysicalDevice_EventUpdateChange;
        }
        /// <summary>
        /// Updates the foreground.
        /// </summary>
        /// <returns></returns>
        public async Task UpdateManagementinfoForeground()
        {
            // Refreshes with callFromManagement false, so name, address and location are also
            // reloaded.
            if (this.TargetDevice != null)
            {
                await UpdateInForeground(this.TargetDevice, false, false);
            }

        }

        /// <summary>
        /// Clears the data.
        /// </summary>
        /// <param name="callFromManagement">Whether the call comes from the management screen.</param>
        private void ClearData(bool callFromManagement = false)
        {
            if (!callFromManagement)
            {
                DeviceName = String.Empty;
                DisplayIpAddress = String.Empty;
                Location = String.Empty;
            }

            Status = String.Empty;
            DetailStatus = String.Empty;

            SerialNo = String.Empty;
            FWVersion = String.Empty;
        }


        /// <summary>
        /// Updates the in foreground.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="callFromManagement">Whether the call comes from the management screen.</param>
        /// <param name="bPrintProcessingUpdate">印刷プロセス起動中画面からの更新フラグ</param>
        public async Task UpdateInForeground(PhysicalDevice device, bool callFromManagement, bool bPrintProcessingUpdate)
        {
            lock (this.updateLock)
            {
                // Marks a manual refresh in progress so BeforeUpdate reports true and the refresh
                // button can be dimmed until the update finishes.
                this.StatusInfoState = StatusInfo_State.OnUpdatingByManual;
            }
            Logger.WriteInfo("UpdateStatus Dimout Refresh Button :{0}", device.DisplayName);
            try
            {
                await UpdateInBackground(device, callFromManagement, bPrintProcessingUpdate);
            }
            finally
            {
                lock (this.updateLock)
                {
                    // Reached whether or not the update completes, so the refresh button is
                    // enabled again.
                    this.StatusInfoState = StatusInfo_State.AfterUpdating;
                    Logger.WriteInfo("UpdateStatus Enable Refresh Button :{0}", device.DisplayName);
                }
            }
        }

        /// <summary>
        /// Befores the update.
        /// </summary>
        /// <returns></returns>
        public bool BeforeUpdate()
        {
            if (this.StatusInfoState == StatusInfo_State.OnUpdatingByManual)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the in background.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="callFromManagement">Whether the call comes from the management screen.</param>
        /// <param name="bPrintProcessingUpdate">印刷プロセス起動中画面からの更新フラグ</param>
        public async Task UpdateInBackground(PhysicalDevice device, bool callFromManagement, bool bPrintProcessingUpdate)
        {
            // With bPrintProcessingUpdate true nothing is cleared and Update does no device query,
            // so only the name, address and location step can run.
            if (!bPrintProcessingUpdate)
            {
                this.ClearData(callFromManagement);
            }

            if (!callFromManagement)
            {
                DeviceName = device.GetPrinterName();
                DisplayIpAddress = device.getIpAddress();
                Location = device.GetLocation();
            }

            // 取得した情報を非同期に取得する
            await Task.Run(() => this.Update(device, bPrintProcessingUpdate));
        }

        /// <summary>
        /// Handles the EventUpdateChange event of the PhysicalDevice control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DocumentDevicePortalLibrary.Model.Device.EventPhysicalDeviceArg"/> instance containing the event data.</param>
        public void PhysicalDevice_EventUpdateChange(object sender, EventPhysicalDeviceArg e)
        {
            // Events from other devices are ignored; the device list raises this for every device.
            if (TargetDevice != e.physicalDevice)
                return;

            lock (this.displayLock)
            {
                // ポート情報取得
                PortInfo tmpportInfo = this.TargetDevice.getPortInfo();

                printer = this.TargetDevice.Printer;

                // you can get statusinfo
                if (tmpportInfo != null)
                {
                    if (tmpportInfo.Porttype == PortType.IPv4 || tmpportInfo.Porttype == PortType.IPv6)
                    {
                        // An empty or null status also blanks the detail status rather than
                        // leaving an old value.
                        this.Status = e.physicalDevice.GetDeviceInfoStatus();

                        if (this.Status != null && this.Status != string.Empty)
                        {
                            this.DetailStatus = e.physicalDevice.GetDeviceInfoDetailStatus();
                        }
                        else
                        {
                            this.DetailStatus = string.Empty;
                        }

                        this.VisibleIpAddress = Visibility.Visible;

                        List<PrintJob> tmpPrintJoblist = e.physicalDevice.GetPrintJobList();

                        this.UpdateJobList(tmpPrintJoblist);
                        // With no jobs the status area takes 3 rows, otherwise 2 so the job list
                        // gets space.
                        this.RowSpanListStatus = (tmpPrintJoblist == null || tmpPrintJoblist.Count == 0)
                            ? 3
                            : 2;

                        // A null identification keeps the previous serial number and firmware
                        // values.
                        IdentificationInfo tmpIdentification = e.physicalDevice.GetDeviceInfoIdentification();
                        if (tmpIdentification != null)
                        {
                            this.SerialNo = tmpIdentification.SerialNo;
                            this.FWVersion = tmpIdentification.FWVersion;
                        }

                        // Network ports stop here; the USB branch below sets only Status.
                        return;
                    }
                }

                // USB
                if (tmpportInfo != null && tmpportInfo.Porttype == PortType.USB)
                {
                    this.Status = e.physicalDevice.Printer.Status;
                }
            }
        }

        /// <summary>
        /// 更新履歴リストの作成
        /// </summary>
        /// <param name="JobListModelSide">The job list model side.</param>
        private void UpdateJobList(List<PrintJob> JobListModelSide)
        {
            try
            {
                // Cleared first, so a null or empty model list leaves an empty display list.
                JobList.Clear();
                if (JobListModelSide == null || JobListModelSide.Count == 0)
                {
                    return;
                }
                // Caps the display at 1000 jobs; extra jobs are dropped.
                foreach (PrintJob job in JobListModelSide.Take(1000))
                {
                    JobList.Add(job);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                // Raised even after a failure, so the view re-reads whatever the list holds.
                this.OnPropertyChanged("JobList");
            }
        }

        /// <summary>
        /// Updates the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="bPrintProcessingUpdate">印刷プロセス起動中画面からの更新フラグ</param>
        public async Task Update(PhysicalDevice device, bool bPrintProcessingUpdate)
        {
            // With bPrintProcessingUpdate true no status query is made.
            if (!bPrintProcessingUpdate)
            {
                await device.UpdateStatus(false, bPrintProcessingUpdate, true);
            }
        }
    }
}
