/*
 * Declares scanner enumeration with an optional flag that defaults to false, an asynchronous
 * per-device check and a scanner-name list.
 */
using DocumentDevicePortalLibrary.Model.Device;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DocumentDevicePortalLibrary.Common
{
    public interface IScanManager
    {
        List<LogicalDevice> EnumDevices(bool checkRm = false);
        Task<bool> CheckRemoveDriver(string deviceID);
        List<string> GetListScanner();
    }
}
