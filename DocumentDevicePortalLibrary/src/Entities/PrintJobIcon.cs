/*
 * Implicit values run 0 to 3, so a default PrintJobIcon is None.
 */
namespace DocumentDevicePortalLibrary.Entities
{
    public enum PrintJobIcon
    {
        None,
        Warning,
        Info,
        Error,
    }
}
