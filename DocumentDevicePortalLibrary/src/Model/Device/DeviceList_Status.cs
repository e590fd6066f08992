/*
 * Update states of a device list; PROGRESS shares the value of OnUpdating, and Active and End both
 * equal AfterUpdating.
 */
namespace DocumentDevicePortalLibrary.Model.Device
{
    public enum DeviceList_Status
    {
        OnUpdating,
        AfterUpdating,
        INIT,
        PROGRESS = OnUpdating,
        Active = AfterUpdating,
        End = AfterUpdating
    }
}
