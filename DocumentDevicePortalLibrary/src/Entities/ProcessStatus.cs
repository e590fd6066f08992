/*
 * Explicit values start at zero, so a default ProcessStatus is ProcessNeedConfirm.
 */
namespace DocumentDevicePortalLibrary.Entities
{
    public enum ProcessStatus
    {
        ProcessNeedConfirm = 0,
        ProcessNoConfirm = 1,
        Error = 2,
        Normal = 3
    }
}
