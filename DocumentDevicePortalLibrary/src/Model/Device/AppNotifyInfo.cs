using System;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// The tray icon's model. It follows the device list's status event, keeps the summary state
    /// and hands each notification on through EventNotifyView.
    /// </summary>
    public class AppNotifyInfo : PropertyChangedBase, IDisposable
    {
        #region Event

        public delegate void NotifyViewHandler(object sender, EventAppNoticeArgs e);

        public event NotifyViewHandler EventNotifyView;

        #endregion

        #region Fields

        private string m_IconSource;
        private NotifyStatus m_NotifyStatus = NotifyStatus.NONE;
        private bool m_BUserNeedCheck;
        private bool m_Disposed;

        #endregion

        #region Properties

        public string IconSource
        {
            get { return m_IconSource; }
            set
            {
                m_IconSource = value;
                OnPropertyChanged("IconSource");
            }
        }

        public NotifyStatus NotifyStatus
        {
            get { return m_NotifyStatus; }
            set
            {
                m_NotifyStatus = value;
                OnPropertyChanged("NotifyStatus");
            }
        }

        public bool BUserNeedCheck
        {
            get { return m_BUserNeedCheck; }
            set
            {
                m_BUserNeedCheck = value;
                OnPropertyChanged("BUserNeedCheck");
            }
        }

        #endregion

        /// <summary>
        /// The handler stays attached until Dispose; an instance that is not disposed keeps
        /// receiving status updates.
        /// </summary>
        public AppNotifyInfo()
        {
            DeviceList.EventUpdateStatus += DeviceList_EventUpdateStatus;
        }

        #region Methods

        /// <summary>
        /// Takes the print-job state and, when a popup is asked for, the importance of the notice.
        /// </summary>
        public void DeviceList_EventUpdateStatus(object sender, EventDeviceArgs e)
        {
            // A null argument leaves the properties unchanged and raises no event.
            if (e == null)
            {
                return;
            }
            // Any non-null argument must carry both Status_PrintJob and Status_ImportantNotice;
            // neither is checked before use.
            this.NotifyStatus = e.Status_PrintJob.notifyStatus;
            this.BUserNeedCheck = e.Status_PrintJob.bUserNeedCheck;

            // Stays NONE unless a popup is asked for and the notice status is A or BC; a PRINTJOB
            // or NONE notice status leaves it NONE.
            APP_NOTIFYSTATUS_IMPORTANCE importance = APP_NOTIFYSTATUS_IMPORTANCE.NONE;
            if (e.Status_ImportantNotice.bNeedPopup)
            {
                if (e.Status_ImportantNotice.NotifyStatus == DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.IMPORTANCE_A)
                {
                    importance = APP_NOTIFYSTATUS_IMPORTANCE.IMPORTANCE_A;
                }
                else if (e.Status_ImportantNotice.NotifyStatus == DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.IMPORTANCE_BC)
                {
                    importance = APP_NOTIFYSTATUS_IMPORTANCE.IMPORTANCE_BC;
                }
            }

            // Raised even when importance is NONE, so listeners also get plain status updates.
            if (EventNotifyView != null)
            {
                EventNotifyView(this, new EventAppNoticeArgs() { PopupImportance = importance, DeviceArgs = e });
            }
        }

        public void Dispose()
        {
            // The flag makes a second Dispose do nothing, so the handler is removed only once.
            if (!m_Disposed)
            {
                DeviceList.EventUpdateStatus -= DeviceList_EventUpdateStatus;
                m_Disposed = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// What the tray icon shows: the importance of a notice to pop up and the device list's state.
    /// </summary>
    public class EventAppNoticeArgs : EventArgs
    {
        public APP_NOTIFYSTATUS_IMPORTANCE PopupImportance { get; set; } = APP_NOTIFYSTATUS_IMPORTANCE.NONE;

        public EventDeviceArgs DeviceArgs { get; set; }
    }
}
