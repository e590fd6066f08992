/*
 * Abstract base for USB connections: it fixes IIdentification to null and leaves every device
 * operation to subclasses.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using System.Collections.Generic;

namespace PrintScanHub.Controller.Device
{
    public abstract class ConnetionUSBBase : IConnection
    {
        /// <summary>
        /// Always null and not virtual. Code that reaches a USB connection through IConnection must
        /// therefore handle a missing identification store, whereas the network base returns a
        /// controller.
        /// </summary>
        public IIdentification IIdentification
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// These signatures match the network base, so either kind of connection can be used
        /// through IConnection.
        /// </summary>
        public abstract bool CheckSupportPrinter(string NameOS);
        public abstract DocumentDevicePortalLibrary.Model.Device.DEVICECONNECTIONRESULT GetDeviceIdentification(DocumentDevicePortalLibrary.Model.Device.LogicalDevice dev, ref IdentificationInfo identficatio);
        public abstract bool GetListStatus(ref PrinterSetting printer, DocumentDevicePortalLibrary.Model.Device.LogicalDevice dev);
        public abstract string GetLocalize(string Uid);
        public abstract bool GetPrinterStatus(ref PrinterSetting printer, DocumentDevicePortalLibrary.Model.Device.LogicalDevice dev, bool detail);
        public abstract bool UpdateJobList(DocumentDevicePortalLibrary.Model.Device.PortInfo Port, System.Collections.Generic.List<DocumentDevicePortalLibrary.Model.Device.LogicalDevice> logicalDevices, List<PrintJob> TargetJobList, List<PrintJob> StatusChangedJobList);
    }
}
