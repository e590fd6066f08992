/*
 * Abstract print-manager contract: subclasses supply the network and USB connections along with
 * printer enumeration, support checks, function names, icons, the printer list and location
 * lookup. It holds no state or logic of its own.
 */
using System.Collections.Generic;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.OEM;

namespace PrintScanHub.Controller.Device
{
    public abstract class PrintManagerBase : IPrintManager
    {
        public abstract IConnection Connection_Usb { get; set; }
        public abstract List<LogicalDevice> EnumDevices();
        public abstract bool CheckSupportPrinter(string NameOS);
        public abstract string GetDeviceFunction(DeviceFunction enumDev);
        public abstract object GetIcon(List<LogicalDevice> dev, DeviceFunction func);
        public abstract IConnection Connection_Net { get; set; }
        public abstract List<string> GetListPrinter();
        public abstract string GetLocation(LogicalDevice dev);
    }
}
