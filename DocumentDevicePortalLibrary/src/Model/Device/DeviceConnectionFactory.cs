using DocumentDevicePortalLibrary.Common;
namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceConnectionFactory
    {
        public static IConnection GetDeviceConnection(PortType portType, IPrintManager printManager)
        {
            if (printManager == null)
                return null;

            // IPv4 and IPv6 ports both use the network connection; any other type apart from
            // USB gives null.
            if (portType == PortType.IPv4 || portType == PortType.IPv6)
            {
                return printManager.Connection_Net;
            }
            else if (portType == PortType.USB)
            {
                return printManager.Connection_Usb;
            }
            return null;
        }
    }
}
