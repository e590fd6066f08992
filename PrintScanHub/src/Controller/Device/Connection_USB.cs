using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using USBAccessLibrary;

namespace PrintScanHub.Controller.Device
{
    /// <summary>
    /// Connection to a USB printer through USBAccessLib: its status report (written to a file and
    /// read into PrinterStatusProperties) gives the status, the toners and the trays. USB printers
    /// give no identification, detail status or job list.
    /// </summary>
    public class Connection_USB : ConnetionUSBBase
    {
        private readonly object objLock = new object();

        public Connection_USB()
        {
        }

        #region Device Status

        /// <summary>
        /// The printer is supported when USBAccessLib can reach it and reads its device ID.
        /// </summary>
        public override bool CheckSupportPrinter(string logicalPrinterName)
        {
            lock (objLock)
            {
                int stsType;
                return SetTargetPrinter(logicalPrinterName, out stsType);
            }
        }

        /// <summary>
        /// The status of the printer; with detail, its toner and tray rows too.
        /// </summary>
        public override bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice dev, bool detail)
        {
            if ((printer == null) || (dev == null))
            {
                return false;
            }

            lock (objLock)
            {
                try
                {
                    PrinterStatusProperties properties = null;
                    int stsType = 0;
                    Func<string> getString = () =>
                    {
                        if (!SetTargetPrinter(dev.Name, out stsType))
                        {
                            return null;
                        }

                        properties = ReadPrinterStatus(detail);
                        string printerStatus = null;
                        return PrinterUtil.GetStatus(properties, ref printerStatus) ? printerStatus : null;
                    };

                    if (!printer.UpdateStatus(string.Empty, getString))
                    {
                        return false;
                    }

                    if (detail)
                    {
                        List<DetailStatus> lstToner = new List<DetailStatus>();
                        List<DetailStatus> lstTray = new List<DetailStatus>();
                        PrinterUtil.GetTonner(properties, ref lstToner, stsType);
                        PrinterUtil.GetTrayStatus(properties, ref lstTray);
                        lstToner.AddRange(lstTray);
                        printer.DetailStatus = lstToner;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Makes the printer the target of USBAccessLib and reads its status type (STSID).
        /// </summary>
        private bool SetTargetPrinter(string printerName, out int stsType)
        {
            stsType = 0;
            if (string.IsNullOrEmpty(printerName) || !USBLib.PiSetTargetPrinter(printerName))
            {
                return false;
            }

            USBLib.PiSetLanguage(Resources.UID_USBSTATUS_LCID);
            int[] STSID = new int[1];
            StringBuilder MFG = new StringBuilder(256);
            StringBuilder CLS = new StringBuilder(256);
            if (!USBLib.PiCheckSupportPrinter(ref STSID, MFG, CLS))
            {
                return false;
            }

            stsType = STSID[0];
            return true;
        }

        /// <summary>
        /// The status report of the target printer; null when it cannot be written or read.
        /// </summary>
        private static PrinterStatusProperties ReadPrinterStatus(bool detail)
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            try
            {
                if (!USBLib.PiGetPrinterStatus(fileName, detail) || !File.Exists(fileName))
                {
                    return null;
                }

                return JsonParser.Parse<PrinterStatusProperties>(File.ReadAllText(fileName));
            }
            finally
            {
                Common.Utilities.DeleteFile(fileName);
            }
        }

        /// <summary>
        /// USB printers give no identification; the one kept from before stays.
        /// </summary>
        public override DEVICECONNECTIONRESULT GetDeviceIdentification(LogicalDevice dev, ref IdentificationInfo identfication)
        {
            return DEVICECONNECTIONRESULT.SUCCESSFUL;
        }

        /// <summary>
        /// USB printers give no detail status list.
        /// </summary>
        public override bool GetListStatus(ref PrinterSetting printer, LogicalDevice dev)
        {
            printer.ListStatus = string.Empty;
            return true;
        }

        #endregion Device Status

        /// <summary>
        /// USB printers give no job list.
        /// </summary>
        public override bool UpdateJobList(PortInfo Port, List<LogicalDevice> logicalDevices, List<PrintJob> TargetJobList, List<PrintJob> StatusChangedJobList)
        {
            return false;
        }

        public override string GetLocalize(string Uid)
        {
            return Resources.ResourceManager.GetString(Uid, Resources.Culture);
        }
    }
}
