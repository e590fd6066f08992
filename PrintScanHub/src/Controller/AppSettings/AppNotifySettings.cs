namespace PrintScanHub.Controller.AppSettings
{
    /// <summary>
    /// Which monitors are on, as AppNotifyMgr last set them; the tray icon shows only their
    /// balloons.
    /// </summary>
    public static class AppNotifySettings
    {
        public static bool IsAutoUpdate_PrintJob;

        public static bool IsAutoUpdate_ImportanceNotice;
    }
}
