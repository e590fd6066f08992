using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.ViewModel
{
    /// <summary>
    /// The device status window: the status of one device and its refresh.
    /// </summary>
    public class DeviceStatusViewModel : PropertyChangedBase
    {
        private string m_Status;
        private bool m_IsEnableRefresh = true;

        public PhysicalDevice Device { get; private set; }

        /// <summary>
        /// The toner and tray rows of the device (PhysicalDevice.Printer is a field, which a view cannot bind).
        /// </summary>
        public List<DetailStatus> DetailStatus
        {
            get { return this.Device.Printer.DetailStatus; }
        }

        public string Status
        {
            get { return m_Status; }
            set
            {
                m_Status = value;
                OnPropertyChanged("Status");
            }
        }

        public bool IsEnableRefresh
        {
            get { return m_IsEnableRefresh; }
            set
            {
                m_IsEnableRefresh = value;
                OnPropertyChanged("IsEnableRefresh");
            }
        }

        public DeviceStatusViewModel(PhysicalDevice device)
        {
            this.Device = device;
        }

        /// <summary>
        /// Reads the device with its detail status (waiting for an update that runs) and shows
        /// the status read.
        /// </summary>
        public async Task Update()
        {
            await this.Device.UpdateStatus(true, false, true);
            this.Status = this.Device.Printer.Status;
            OnPropertyChanged("Device");
            OnPropertyChanged("DetailStatus");
        }
    }
}
