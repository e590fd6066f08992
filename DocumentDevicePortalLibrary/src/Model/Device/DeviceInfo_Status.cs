/*
 * Holds a device's status text, refreshed by Update from the printer status the connection returns
 * for the first related logical device. An empty or null status counts as a failed update, and
 * Initialize resets the status to that empty state.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using System;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceInfo_Status : DeviceInfo
    {
        public string deviceStatus;
        public string DeviceStatus
        {
            get
            {
                return deviceStatus;
            }
            set
            {
                deviceStatus = value;
            }
        }

        /// <summary>
        /// Returns false if the list is empty (index 0 throws and is caught), if the query throws,
        /// or if the status comes back empty or null.
        /// </summary>
        public override bool Update(List<LogicalDevice> RelatedLogicalDevices, IConnection devcon, ref PrinterSetting printer)
        {
            bool result = true;
            try
            {
                devcon.GetPrinterStatus(ref printer, RelatedLogicalDevices[0], true);
                // The status is stored before it is checked, so a failed update still overwrites
                // the previous value with the empty or null one.
                this.DeviceStatus = printer.Status;
                Logger.WriteInfo("DeviceStatus :{0}", this.DeviceStatus);
                if ((this.DeviceStatus == string.Empty) || (this.DeviceStatus == null))
                {
                    return false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        public override void  Initialize()
        {
            this.DeviceStatus = string.Empty;
        }
    }
}
