/*
 * Declares what a device connection offers: status and job-list queries that fill caller-held
 * objects, an identification lookup with a result code, string lookup by Uid, and access to an
 * IIdentification store.
 */
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Common
{
    public interface IConnection
    {
        /// <summary>
        /// The printer argument is passed by ref, so an implementation may replace the caller's
        /// object as well as fill it.
        /// </summary>
        bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice dev, bool detail);
        bool CheckSupportPrinter(string NameOS);
        bool GetListStatus(ref PrinterSetting printer, LogicalDevice dev);

        DEVICECONNECTIONRESULT GetDeviceIdentification(LogicalDevice dev, ref IdentificationInfo identficatio);

        /// <summary>
        /// Only a bool comes back; the two job lists are caller-supplied objects that an
        /// implementation can add to.
        /// </summary>
        bool UpdateJobList(PortInfo Port,
                            List<LogicalDevice> logicalDevices,
                            List<PrintJob> TargetJobList,
                            List<PrintJob> StatusChangedJobList);

        string GetLocalize(string Uid);

        IIdentification IIdentification { get; } 
    }
}
