/*
 * Supplies the tray icon's bindable state. The tooltip and menu text raise change notifications
 * through PropertyChangedBase, while the three command properties forward each read to the
 * IWindowCommand given in the constructor. Disposing this object disposes the AppNotifyInfo it
 * currently holds.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;
using System;
using System.Windows.Input;


namespace DocumentDevicePortalLibrary.ViewModel
{
    public class NotifyIconViewModel:PropertyChangedBase,IDisposable
    {
        /// <summary>
        /// The constructor supplies this; every command getter calls into it, so a null argument
        /// makes those getters throw.
        /// </summary>
        private IWindowCommand Command = null;
        private string tooltiptext = "";
        private string openAppMenuItemText = "";
        /// <summary>
        /// Starts as a fresh instance, so AppInfo is non-null until a caller sets it; Dispose
        /// releases whichever instance is held at that time.
        /// </summary>
        private AppNotifyInfo appInfo = new AppNotifyInfo();

        public NotifyIconViewModel(IWindowCommand command)
        {
            Command = command;
        }

        public string ToolTipText
        {
            get { return tooltiptext; }
            set
            {
                tooltiptext = value;

                OnPropertyChanged("ToolTipText");
            }
        }

        public string OpenAppMenuItemText
        {
            get { return openAppMenuItemText; }
            set
            {
                openAppMenuItemText = value;

                OnPropertyChanged("OpenAppMenuItemText");
            }
        }

        public AppNotifyInfo AppInfo
        {
            get
            {
                return appInfo;
            }
            set
            {
                appInfo = value;
                OnPropertyChanged("AppInfo");
            }
        }

        public ICommand ShowWindowCommand
        {
            get
            {
                return Command.ShowWindowCommand();
            }
        }

        public ICommand ShowWindowWithWarningCommand
        {
            get
            {
                return Command.ShowWindowWithWarningCommand();
            }
        }

        public ICommand ExitApplicationCommand
        {
            get
            {
                return Command.ExitApplicationCommand();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the disposing path releases appInfo; a call with false does nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                appInfo.Dispose();
            }
        }
    }
}
