/*
 * Declares showing an icon for a notify state at a given importance, plus KillThreadBefore.
 */
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.Common
{
    public interface IThreading
    {
        void DisplayIcon(Notify_PrintJobStatus job, APP_NOTIFYSTATUS_IMPORTANCE im);

        void KillThreadBefore();
    }
}
