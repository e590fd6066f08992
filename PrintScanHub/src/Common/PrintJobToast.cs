namespace PrintScanHub.Common
{
    /// <summary>
    /// The tray icon's balloons (NotifyIcon): how long each one is held before the next may
    /// replace it.
    /// </summary>
    public class PrintJobToast
    {
        /// <summary>
        /// Milliseconds that a balloon stays up before the next one is shown.
        /// </summary>
        public int DisplayTIme { get; } = 5000;
    }
}
