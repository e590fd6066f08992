/*
 * Event arguments that carry a device's print job notification and its important notice
 * notification. Both parts are created with default values, so a handler finds them non-null
 * unless a sender sets them to null.
 */
using System;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class EventDeviceArgs : EventArgs
    {
        public DeviceNotifyStatus_PrintJob Status_PrintJob { get; set; } = new DeviceNotifyStatus_PrintJob();

        public DeviceNotifyStatus_ImportantNotice Status_ImportantNotice { get; set; } = new DeviceNotifyStatus_ImportantNotice();

    }

    public class DeviceNotifyStatus_PrintJob
    {
        public NotifyStatus notifyStatus { get; set; }

        public Notify_PrintJobStatus notifyPrintJobStatus { get; set; }

        public bool bUserNeedCheck { get; set; }

        public PhysicalDevice device { get; set; }
    }

    public class DeviceNotifyStatus_ImportantNotice
    {
        public bool bNeedPopup { get; set; }

        /// <summary>
        /// Starts at NONE, so an unset notice means no important notice state.
        /// </summary>
        public DeviceNotifyInfo.DEVICE_NOTIFYSTATUS NotifyStatus { get; set; } = DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.NONE;

    }
}
