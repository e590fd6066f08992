/*
 * Two update states of a logical device list: OnUpdating has value 0 and AfterUpdating has value
 * 1.
 */
namespace DocumentDevicePortalLibrary.Model.Device
{
    public enum LogicalDeviceList_Status
    {
        OnUpdating,
        AfterUpdating
    }
}
