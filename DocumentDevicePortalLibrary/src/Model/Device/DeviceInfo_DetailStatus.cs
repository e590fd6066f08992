/*
 * Fetches the list status of the first related logical device through the connection and keeps it
 * in ListStatus.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using System;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceInfo_DetailStatus : DeviceInfo
    {
        public string ListStatus { get; set; }
        public override bool Update(List<LogicalDevice> RelatedLogicalDevices, IConnection devcon, ref PrinterSetting printer)
        {
            bool ret = false;
            try
            {
                ret = devcon.GetListStatus(ref printer, RelatedLogicalDevices[0]);
                this.ListStatus = printer.ListStatus;

                // True only when the connection call succeeded and a non-empty status came back.
                // An empty device list or a null connection throws inside the try, is logged and
                // gives false.
                return (!(this.ListStatus == string.Empty || this.ListStatus == null)) && ret;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }
    }
}
