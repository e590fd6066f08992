// Stand-in for Hardcodet.NotifyIcon.Wpf's BalloonIcon (not served by NuGet here): the symbol shown
// in a balloon tip.
namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// The symbol of a balloon tip.
    /// </summary>
    public enum BalloonIcon
    {
        Info,
        Warning,
        Error
    }
}
