/*
 * Declares per-URL proxy checks returning bool or SERVERSTATUS, plus a save reporting success.
 */
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.Common
{
    public interface IProxy
    {
        bool CheckBypassedProxy(string Url);
        SERVERSTATUS CheckProxy(string Url);
        bool SaveProxyToCredential();
    }
}
