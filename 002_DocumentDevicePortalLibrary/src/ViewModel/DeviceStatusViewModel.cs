using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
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
        }
    }
}
