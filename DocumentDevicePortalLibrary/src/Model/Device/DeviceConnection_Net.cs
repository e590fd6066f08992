/*
 * An empty type whose only member is a constructor that does nothing.
 */
namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceConnection_Net
    {
        public DeviceConnection_Net()
        {
        }
    }
}
