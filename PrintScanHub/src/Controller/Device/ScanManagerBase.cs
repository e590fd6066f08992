/*
 * Abstract scan-manager contract. Callers using this type get checkRm defaulted to false, because
 * default argument values follow the declared type at the call site.
 */
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PrintScanHub.Controller.Device
{
    public abstract class ScanManagerBase : IScanManager
    {
        public abstract Task<bool> CheckRemoveDriver(string deviceID);

        public abstract List<DocumentDevicePortalLibrary.Model.Device.LogicalDevice> EnumDevices(bool checkRm = false);

        public abstract List<string> GetListScanner();

  
    }
}
