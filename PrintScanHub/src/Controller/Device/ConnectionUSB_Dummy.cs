/*
 * Implements the USB connection contract with fixed answers, except for printer status, which
 * DummyMethod fills from the logical device.
 */
using System.Windows.Threading;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using System.Collections.Generic;
using System.Windows;
using USBAccessLibrary;
namespace PrintScanHub.Controller.Device
{
    public class ConnectionUSB_Dummy : ConnetionUSBBase
    {
        public override bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice dev, bool detail)
        {
            if (null == printer || null == dev)
            {
                return false;
            }
            DummyMethod.GetPrinterStatusUSB(ref printer, dev);

            return true;
        }

        /// <summary>
        /// Reports SUCCESSFUL without touching the identification argument, so callers get back
        /// whatever they passed in.
        /// </summary>
        public override DEVICECONNECTIONRESULT GetDeviceIdentification(LogicalDevice dev, ref IdentificationInfo identfication)
        {
            return DEVICECONNECTIONRESULT.SUCCESSFUL;
        }	
        public override bool CheckSupportPrinter(string logicalPrinterName)
        {
            return true;
        }
        /// <summary>
        /// Clears ListStatus and reports success.
        /// </summary>
        public override bool GetListStatus(ref PrinterSetting printer, LogicalDevice dev)
        {
            printer.ListStatus = string.Empty;
            return true;
        }

        /// <summary>
        /// Always false, so callers never see a job list update over USB.
        /// </summary>
        public override bool UpdateJobList(PortInfo Port, List<LogicalDevice> logicalDevices, List<PrintJob> TargetJobList, List<PrintJob> StatusChangedJobList)
        {
            return false;
        }

        /// <summary>
        /// Returns an empty string for every key, unlike the network connection, which reads
        /// resources.
        /// </summary>
        public override string GetLocalize(string Uid)
        {
            return string.Empty;
        }
        readonly object objLock = new object();

    }


}
