/*
 * Base class for parts of a device's information: subclasses override Update to refresh from a
 * connection and report success, while the base Update always returns true and Initialize does
 * nothing.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceInfo
    {
        public virtual bool Update(List<LogicalDevice> RelatedLogicalDevices, IConnection devcon, ref PrinterSetting printer)
        {
            return true;
        }
        public virtual void Initialize()
        {

        }
    }
}
