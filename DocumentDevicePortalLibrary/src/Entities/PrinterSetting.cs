using System;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The printer state read from a device: status text, detail status and connection.
    /// </summary>
    public class PrinterSetting
    {
        public string Status { get; set; } = string.Empty;

        public string ListStatus { get; set; } = string.Empty;

        public string Location { get; set; } = string.Empty;

        public bool IsConnected { get; set; }

        public List<DetailStatus> DetailStatus { get; set; } = new List<DetailStatus>();

        /// <summary>
        /// Sets Status to initStatus, then to what getStatus reads from the device. A null
        /// answer means the device could not be reached: IsConnected is cleared and false returned.
        /// </summary>
        public bool UpdateStatus(string initStatus, Func<string> getStatus)
        {
            this.Status = initStatus;
            string status = (getStatus == null) ? null : getStatus();
            if (status == null)
            {
                this.IsConnected = false;
                return false;
            }
            this.Status = status;
            this.IsConnected = true;
            return true;
        }
    }
}
