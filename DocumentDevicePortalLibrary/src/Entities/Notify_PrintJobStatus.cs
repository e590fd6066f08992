/*
 * Odd values mark the NeedNotify variants; 2 and 3 are processing.
 */
namespace DocumentDevicePortalLibrary.Entities
{
    public enum Notify_PrintJobStatus
    {
        NonProcessing = 0,
        NonProcessing_NeedNotify = 1,
        Processing = 2,
        Processing_NeedNotify = 3
    }
}
