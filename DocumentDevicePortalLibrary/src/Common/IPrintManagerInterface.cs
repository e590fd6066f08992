/*
 * Declares three Visibility states and a print-manager contract that holds separate network and
 * USB connections and answers device, icon, printer-list, support and location queries.
 */
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Common
{
    public enum Visibility
    {
        Collapsed = 0,
        Hidden = 1,
        Visible = 2,
    }

    public interface IPrintManager
    {
        IConnection Connection_Net { get; set; }
        IConnection Connection_Usb { get; set; }
        List<LogicalDevice> EnumDevices();
        /// <summary>
        /// Returns object rather than an image type, so callers must cast the result.
        /// </summary>
        object GetIcon(List<LogicalDevice> dev, DeviceFunction func);
        string GetDeviceFunction(DeviceFunction enumDev);
        List<string> GetListPrinter();

        bool CheckSupportPrinter(string NameOS);

        string GetLocation(LogicalDevice dev);
    }
}
