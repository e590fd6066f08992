/*
 * Combines a device's print-job state and its important-notice state into one notification status
 * and a progress-ring visibility, for binding through property-change events. Update stores the
 * notice notifier and the print-job flag, then works out both displayed values on a fresh scratch
 * instance. The print job is applied first and the important notice second, so an active notice
 * overrides a print-job alert. With neither present, the status is NONE.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.ImportantNotice;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceNotifyInfo : PropertyChangedBase
    {
        private DEVICE_NOTIFYSTATUS notifyStatus = DEVICE_NOTIFYSTATUS.NONE;
        /// <summary>
        /// Starts at the type's default value until the first Update sets it.
        /// </summary>
        private Visibility progressringVisibility;


        public Visibility ProgressingVisibility
        {
            get
            {
                return progressringVisibility;
            }
            set
            {
                progressringVisibility = value;
                OnPropertyChanged("ProgressingVisibility");   
            }
        }

        public DEVICE_NOTIFYSTATUS NotifyStatus
        {
            get
            {
                return this.notifyStatus;
            }
            set
            {
                this.notifyStatus = value;
                OnPropertyChanged("NotifyStatus");
            }
        }


        public ImportantNoticeNotify ImportantNoticeNotify { get; private set; }
        /// <summary>
        /// True for any alert visibility other than Hidden. UpdateByPrintJob, by contrast, sets
        /// PRINTJOB only for Visible.
        /// </summary>
        public bool HasPrintJobNotify { get; private set; }

        /// <summary>
        /// Reading this has a side effect: IsChangedToNotRead copies Importance into
        /// PreviousImportance. A true result is therefore returned at most once per notifier
        /// instance, and later reads give false.
        /// </summary>
        public bool HasChangedToNotReadImportantNotice
        {
            get
            {
                return (this.ImportantNoticeNotify != null) && (this.ImportantNoticeNotify.IsChangedToNotRead());
            }
        }

        /// <summary>
        /// Both arguments may be null. A null print job clears HasPrintJobNotify, and a null
        /// notifier leaves only the print-job contribution.
        /// </summary>
        public void Update(DeviceInfo_PrintJob DevInfoPrintJob, ImportantNoticeNotify INNotify)
        {
            this.ImportantNoticeNotify = INNotify;

            if (DevInfoPrintJob == null)
            {
                this.HasPrintJobNotify = false;
            }
            else
            {
                this.HasPrintJobNotify = (DevInfoPrintJob.visibleAlert != Visibility.Hidden);
            }

            this.UpdateVisibility(DevInfoPrintJob, INNotify);
        }

        /// <summary>
        /// A new DeviceNotifyInfo starts with NotifyStatus NONE and a default visibility, so values
        /// from an earlier Update cannot carry over. Each public property is then set once, raising
        /// exactly one change notification each.
        /// </summary>
        private void UpdateVisibility(DeviceInfo_PrintJob DevInfoPrintJob, ImportantNoticeNotify INNotify)
        {
            DeviceNotifyInfo DevNotifyInfo = new DeviceNotifyInfo();

            this.UpdateByPrintJob(DevInfoPrintJob, DevNotifyInfo);

            // Must run after UpdateByPrintJob so it can overwrite the status. For example, a
            // visible print-job alert together with an importance-A notice ends as IMPORTANCE_A.
            this.UpdateByImportantNotify(INNotify, DevNotifyInfo);

            this.ProgressingVisibility = DevNotifyInfo.ProgressingVisibility;
            this.NotifyStatus = DevNotifyInfo.NotifyStatus;
        }
        private void UpdateByPrintJob(DeviceInfo_PrintJob DevInfoPrintJob, DeviceNotifyInfo DevNotifyInfo)
        {
            if (DevInfoPrintJob != null)
            {
                // The progress visibility is copied whatever the alert state is. With no print job
                // it stays at the scratch instance's default.
                DevNotifyInfo.ProgressingVisibility = DevInfoPrintJob.VisibleProgressing;

                if (DevInfoPrintJob.visibleAlert == Visibility.Visible)
                {
                    DevNotifyInfo.NotifyStatus = DEVICE_NOTIFYSTATUS.PRINTJOB;
                }
            }
        }
        private void UpdateByImportantNotify(ImportantNoticeNotify INNotify, DeviceNotifyInfo DevNotifyInfo)
        {
            if ((INNotify != null) && (INNotify.IsNotifyOn))
            {
                if (INNotify.Importance == ImportantNotice.ImportantNotice.IMPORTANCE.A)
                {
                    DevNotifyInfo.NotifyStatus = DEVICE_NOTIFYSTATUS.IMPORTANCE_A;
                }
                else
                {
                    // Any active importance other than A, including unknown values, maps to
                    // IMPORTANCE_BC.
                    DevNotifyInfo.NotifyStatus = DEVICE_NOTIFYSTATUS.IMPORTANCE_BC;
                }
            }
        }

        /// <summary>
        /// Has four distinct values, 0 to 3. Each later name is an alias sharing one of those
        /// values, so, for example, BAD and CheckImpNotice compare equal to IMPORTANCE_A and cannot
        /// be told apart at run time.
        /// </summary>
        public enum DEVICE_NOTIFYSTATUS
        {
            IMPORTANCE_A = 0,
            IMPORTANCE_BC,
            PRINTJOB,
            NONE,
            BAD = IMPORTANCE_A,
            WARNING = IMPORTANCE_BC,
            CheckImpNotice = IMPORTANCE_A,
            UpdateImpNotice = IMPORTANCE_BC,
            CheckMntTimer = PRINTJOB,
            NOTIFY_SNMPERROR = NONE
        }
    }
}
