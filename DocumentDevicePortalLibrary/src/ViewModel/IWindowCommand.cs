using System.Windows.Input;

namespace DocumentDevicePortalLibrary.ViewModel
{
    /// <summary>
    /// Commands the view binds to for showing the window, showing it for a warning, and exiting the
    /// application.
    /// </summary>
    public interface IWindowCommand
    {
        ICommand ShowWindowCommand();

        /// <summary>
        /// Open when an important window
        /// </summary>
        ICommand ShowWindowWithWarningCommand();

        /// <summary>
        /// Close Application
        /// </summary>
        ICommand ExitApplicationCommand();
    }
}
