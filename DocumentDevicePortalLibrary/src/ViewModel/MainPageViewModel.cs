using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.ViewModel
{
    /// <summary>
    /// The home page: the device list and its refresh.
    /// </summary>
    public class MainPageViewModel : PropertyChangedBase
    {
        public DeviceListViewModel DeviceListVM { get; private set; }

        public MainPageViewModel(DeviceList deviceList)
        {
            this.DeviceListVM = new DeviceListViewModel(deviceList);
        }

        /// <summary>
        /// Builds the device list again from the managers the list was made with (the callers
        /// pass the same ones); the status shows the update while it runs.
        /// </summary>
        public async Task Update(IPrintManager printManager, IScanManager scanManager)
        {
            this.DeviceListVM.Status = DeviceList_Status.PROGRESS;
            try
            {
                await this.DeviceListVM.DeviceList.Update();
            }
            finally
            {
                this.DeviceListVM.Status = DeviceList_Status.End;
            }
        }
    }
}
