using System.Linq;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.ViewModel
{
    /// <summary>
    /// The device list as the home page shows it: the selected device, the default device and
    /// the state of the list's update.
    /// </summary>
    public class DeviceListViewModel : PropertyChangedBase
    {
        #region Fields

        private PhysicalDevice m_CurrentDevice;
        private DeviceList_Status m_Status = DeviceList_Status.INIT;
        private string m_DefaultDeviceID;

        #endregion

        #region Properties

        public DeviceList DeviceList { get; private set; }

        public PhysicalDevice CurrentDevice
        {
            get { return m_CurrentDevice; }
            set
            {
                m_CurrentDevice = value;
                OnPropertyChanged("CurrentDevice");
            }
        }

        public DeviceList_Status Status
        {
            get { return m_Status; }
            set
            {
                m_Status = value;
                OnPropertyChanged("Status");
            }
        }

        #endregion

        public DeviceListViewModel(DeviceList deviceList)
        {
            this.DeviceList = deviceList;
        }

        #region Methods

        /// <summary>
        /// Marks the list as updating; false when an update is already running.
        /// </summary>
        public bool BeforeUpdate()
        {
            if (this.Status == DeviceList_Status.PROGRESS)
            {
                return false;
            }
            this.Status = DeviceList_Status.PROGRESS;
            return true;
        }

        /// <summary>
        /// Keeps the default device and selects it.
        /// </summary>
        public void SetDefaultDevice(string physicalDeviceID)
        {
            m_DefaultDeviceID = physicalDeviceID;
            this.CurrentDevice = GetDefaultDeviceViewModel() as PhysicalDevice;
        }

        /// <summary>
        /// The default device, or the first one when it is not in the list.
        /// </summary>
        public object GetDefaultDeviceViewModel()
        {
            if (this.DeviceList == null || this.DeviceList.Devices == null)
            {
                return null;
            }
            return this.DeviceList.Devices.FirstOrDefault(n => n.PhysicalDeviceID == m_DefaultDeviceID)
                ?? this.DeviceList.Devices.FirstOrDefault();
        }

        #endregion
    }
}
