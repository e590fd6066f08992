namespace PrintScanHub.Common
{
    /// <summary>
    /// The tray icon's frame animation (OEMString.ICON_TRAY_PROCESSING_* and ICON_TRAY_PENDING_*).
    /// NotifyIcon holds one in a field that nothing sets or reads, so it has no members.
    /// </summary>
    public class Animation
    {
    }
}
