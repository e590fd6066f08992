/*
 * Update states of status info; UPDATING shares the value of OnUpdatingByManual, which is 1.
 */
namespace DocumentDevicePortalLibrary.Model.Device
{
    public enum StatusInfo_State
    {
        BeforeUpdating,
        OnUpdatingByManual,
        AfterUpdating,
        UPDATING = OnUpdatingByManual
    }
}
