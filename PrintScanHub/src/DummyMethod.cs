/*
 * Simulates printers, scanners and their print jobs from two XML files, so device queries can be
 * answered without real hardware. CreateInstance must run first: it loads the device file into the
 * DummyData singleton and the job file into the DummyJobList singleton, and the lookups and
 * enumerations read those lists. Lookups match a logical device to a dummy entry by comparing the
 * entry's icon name with the device name and the dummy device's port with the device's port text.
 * They then copy status, connection, identification, location or icon into the caller's objects.
 * UpdateJobList_Dummy refreshes a job list from the loaded job file or with random jobs, then
 * reports which jobs are new or changed status.
 */
using DocumentDevicePortalLibrary.Entities;
using System.IO;
using PrintScanHub.Common;
using System.Collections.Generic;
using DocumentDevicePortalLibrary.Model;
using System;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.Common;
using System.Xml;
using System.Linq;
using System.Windows.Media.Imaging;
using PrintScanHub.Controller.Device;
using PrintScanHub.OEM;
using Visibility = DocumentDevicePortalLibrary.Common.Visibility;

namespace PrintScanHub
{
    #region Public Classes

    /// <summary>
    /// Class DummyMethod
    /// </summary>
    public class DummyMethod
    {
        #region Public Fields
        /// <summary>
        /// Full path of the dummy device XML, resolved against the application path when the type
        /// is initialized; IsSupportDummyDevice and CreateInstance both read it.
        /// </summary>
        public static string PathFileDummy = Utilities.GetCurrentPathApp("DummyDeviceData\\PrintScanHubDummyDevice.xml");

        /// <summary>
        /// Full path of the dummy job list XML; when it yields a non-empty list,
        /// UpdateJobList_Dummy replays those jobs instead of generating random ones.
        /// </summary>
        public static string PathdummyJobList = Utilities.GetCurrentPathApp("DummyDeviceData\\DummyJobList.xml");
        #endregion

        #region Public Functions

        /// <summary>
        /// Checks if the dummy device is support
        /// </summary>
        /// <returns>The dummy device support</returns>
        public static bool IsSupportDummyDevice()
        {
            // Dummy mode is on only when the device file exists and
            // App.FuncManager.bValidImportantNotice is set; a missing file alone turns it off.
            return File.Exists(PathFileDummy) && App.FuncManager.bValidImportantNotice;
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        public static void CreateInstance()
        {
            // Clearing first means that when deserialization gives null or a null list, the device
            // list ends up empty rather than keeping entries from an earlier call.
            DummyData.Instance.ListDummyDevice.Clear();
            DummyData dummyDev = Utilities.ConvertXmlToObject<DummyData>(PathFileDummy);
            if (dummyDev != null && dummyDev.ListDummyDevice != null)
            {
                // The singleton takes the deserialized list object itself, so later lookups
                // iterate the entries in file order.
                DummyData.Instance.ListDummyDevice = dummyDev.ListDummyDevice;
            }

            // Same reset-then-replace pattern for jobs; an empty job list here later sends
            // UpdateJobList_Dummy down the random job path.
            DummyJobList.Instance.ListDummyJoblist.Clear();
            DummyJobList jobDev = Utilities.ConvertXmlToObject<DummyJobList>(PathdummyJobList);
            if (jobDev != null && jobDev.ListDummyJoblist != null)
            {
                DummyJobList.Instance.ListDummyJoblist = jobDev.ListDummyJoblist;
            }
        }

        /// <summary>
        /// Gets the status of the printer.
        /// </summary>
        /// <param name="NameOS">The name os</param>
        /// <param name="ipAddress">The ip address</param>
        /// <param name="printer">The printer info</param>
        public static void GetStatus(ref PrinterSetting printer, string NameOS, string ipAddress)
        {
            // Starts from the unknown resource text so a device with no dummy entry still shows a
            // status; IsConnected keeps the caller's value in that case.
            printer.Status = Properties.Resources.UID_MNG_TONER_UNKNOWN;

            // Each dummy device is checked against its printer entries and then its scanner
            // entries; the first entry whose icon name equals NameOS and whose device port equals
            // ipAddress wins and ends the search. Both comparisons are ordinal and case-sensitive.
            foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
            {
                foreach (var item in dummyDevice.ListPrinter)
                {
                    if (item.IconName.Equals(NameOS) && dummyDevice.Port.Equals(ipAddress))
                    {
                        printer.Status = dummyDevice.Status;
                        // Only the exact text "True" counts as connected; "true" or an empty value
                        // gives false.
                        printer.IsConnected = dummyDevice.DeviceConnected == "True" ? true : false;
                        return;
                    }
                }

                // Scanner entries of a device are tried only after none of its printer entries
                // matched; the same fields are copied.
                foreach (var item in dummyDevice.ListScanner)
                {
                    if (item.IconName.Equals(NameOS) && dummyDevice.Port.Equals(ipAddress))
                    {
                        printer.Status = dummyDevice.Status;
                        printer.IsConnected = dummyDevice.DeviceConnected == "True" ? true : false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the status of the printer.
        /// </summary>
        /// <param name="NameOS">The name os</param>
        /// <param name="ipAddress">The ip address</param>
        /// <param name="printer">The printer info</param>
        public static void GetListStatus(ref PrinterSetting printer, string NameOS, string ipAddress)
        {
            // Reset so that finding nothing, or an entry with no detail lines, leaves an empty
            // string rather than text from an earlier call.
            printer.ListStatus = string.Empty;
            foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
            {
                foreach (var item in dummyDevice.ListPrinter)
                {
                    if (item.IconName.Equals(NameOS) && dummyDevice.Port.Equals(ipAddress))
                    {
                        // A matching entry with no detail lines stops the whole search with
                        // ListStatus empty; later devices are not examined.
                        if (dummyDevice.DetailStatus.Count() < 1)
                            return;

                        // Joins the detail lines with a newline between them and none after the
                        // last; for example ["Paper jam", "Toner low"] gives "Paper jam\nToner
                        // low".
                        for (int i = 0; i < dummyDevice.DetailStatus.Count; i++)
                        {
                            if (i == dummyDevice.DetailStatus.Count - 1)
                                printer.ListStatus += dummyDevice.DetailStatus[i];
                            else
                                printer.ListStatus += dummyDevice.DetailStatus[i] + "\n";
                        }
                        return;
                    }
                }

                // Scanner entries use the same matching and joining as the printer loop above.
                foreach (var item in dummyDevice.ListScanner)
                {
                    if (item.IconName.Equals(NameOS) && dummyDevice.Port.Equals(ipAddress))
                    {
                        if (dummyDevice.DetailStatus.Count() < 1)
                            return;

                        for (int i = 0; i < dummyDevice.DetailStatus.Count; i++)
                        {
                            if (i == dummyDevice.DetailStatus.Count - 1)
                                printer.ListStatus += dummyDevice.DetailStatus[i];
                            else
                                printer.ListStatus += dummyDevice.DetailStatus[i] + "\n";
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the identification information.
        /// </summary>
        /// <param name="identificationinfo">The identificationinfo</param>
        /// <param name="dev">The logical device</param>
        /// <returns>
        /// The device connection result
        /// </returns>
        public static DEVICECONNECTIONRESULT GetIentificationInfo(ref IdentificationInfo identificationinfo, LogicalDevice dev)
        {
            // The result separates three cases: a connected entry with identification (OK), a
            // matched entry that is not connected (NOK_CONNECTION), and either a connected entry
            // with all identification fields blank or no matching entry at all
            // (ERROR_INVALID_IDENTIFICATIONINFORMATION).
            foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
            {
                foreach (var item in dummyDevice.ListPrinter)
                {
                    if ( item.IconName.Equals(dev.Name) && dummyDevice.Port.Equals(dev.PortStr))
                    {                       
                        // Only the exact text "True" counts as connected; anything else returns
                        // NOK_CONNECTION without touching identificationinfo.
                        if(dummyDevice.DeviceConnected.Equals("True"))
                        {
                            // identificationinfo is updated before the blank check, so even the
                            // error result leaves those blank values in it.
                            identificationinfo.UpdateStatus(dummyDevice.ProductionCode, dummyDevice.SerialNo, dummyDevice.FWVersion);
                            // The error needs production code, serial number and firmware version
                            // all null or empty; one non-empty value is enough for OK.
                            if (string.IsNullOrEmpty(dummyDevice.ProductionCode) && string.IsNullOrEmpty(dummyDevice.SerialNo) && string.IsNullOrEmpty(dummyDevice.FWVersion))
                                return DEVICECONNECTIONRESULT.ERROR_INVALID_IDENTIFICATIONINFORMATION;
                            return DEVICECONNECTIONRESULT.OK;
                        }
                    return DEVICECONNECTIONRESULT.NOK_CONNECTION;
                    }
                }

                foreach (var item in dummyDevice.ListScanner)
                {
                    // Scanner entries compare the dummy port against the string form of
                    // dev.Portinfo rather than dev.PortStr, so the port text in the XML must match
                    // what PortInfo.ToString produces for that scanner.
                    if (item.IconName.Equals(dev.Name) && dummyDevice.Port.Equals(dev.Portinfo.ToString())) 
                    {                       
                        if (dummyDevice.DeviceConnected.Equals("True"))
                        {
                            identificationinfo.UpdateStatus(dummyDevice.ProductionCode, dummyDevice.SerialNo, dummyDevice.FWVersion);
                            if (string.IsNullOrEmpty(dummyDevice.ProductionCode) && string.IsNullOrEmpty(dummyDevice.SerialNo) && string.IsNullOrEmpty(dummyDevice.FWVersion))
                                return DEVICECONNECTIONRESULT.ERROR_INVALID_IDENTIFICATIONINFORMATION;
                            return DEVICECONNECTIONRESULT.OK;
                        }
                    return DEVICECONNECTIONRESULT.NOK_CONNECTION;
                    }

                }
            }
            // Reached when no printer or scanner entry matched the device name and port.
            return DEVICECONNECTIONRESULT.ERROR_INVALID_IDENTIFICATIONINFORMATION;
        }


        /// <summary>
        /// Gets the printer information.
        /// </summary>
        ///  <param name="printer">The printer setting</param>
        /// <param name="dev">The logical device</param>
        public static void GetPrinterInfo(ref PrinterSetting printer, LogicalDevice dev)
        {           
            // Copies the Location of a matching printer entry; scanner entries are not searched,
            // and Location stays unchanged when nothing matches.
            foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
            {
                foreach (var p in dummyDevice.ListPrinter)
                {
                    if (p.IconName.Equals(dev.Name) && dummyDevice.Port.Equals(dev.PortStr))
                    {
                        printer.Location = p.Location;
                        // break leaves only the current device's printer list; the outer loop
                        // continues, so a later device with a matching entry sets Location again.
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Enums the printer.
        /// </summary>
        /// <param name="listDevice">The list device.</param>
        public static void EnumPrinter(ref List<LogicalDevice> listDevice)
        {
            // Appends one LogicalDevice per printer entry of every dummy device, in file order,
            // without clearing the caller's list first.
            foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
            {
                foreach (var p in dummyDevice.ListPrinter)
                {
                    try
                    {
                        LogicalDevice logicalDevice = new LogicalDevice();
                        // Enum.Parse is case-sensitive and throws when PDLType is null or names no
                        // DeviceType member; the empty catch then skips only this printer and
                        // enumeration goes on.
                        logicalDevice.Devicetype = (DeviceType)System.Enum.Parse(typeof(DeviceType), p.PDLType);
                        logicalDevice.Name = p.IconName;
                        logicalDevice.PortStr = dummyDevice.Port;
                        logicalDevice.DriverName = p.DriverName;
                        // The access type depends only on Constants.bIsSupportNB, not on whether
                        // the port is USB.
                        logicalDevice.AccessDeviceType = Constants.bIsSupportNB ? AccessDeviceType.NetworkDevice : AccessDeviceType.NetworkDeviceIpv4;

                        PortInfo portInfo;
                        // A port string containing Constants.MODE_USB becomes a USB PortInfo
                        // carrying the whole string; anything else goes to
                        // PrinterCtrl.CheckIpAddress.
                        if (logicalDevice.PortStr.Contains(Constants.MODE_USB))
                        {
                            portInfo = new PortInfo(PortType.USB, string.Empty, string.Empty, logicalDevice.PortStr);
                        }
                        else
                        {
                            portInfo = PrinterCtrl.CheckIpAddress(logicalDevice.PortStr);
                        }

                        // Falls back to an UNKNOWN PortInfo with empty fields when CheckIpAddress
                        // returns null, so Portinfo is never null for enumerated printers.
                        if (portInfo == null)
                            logicalDevice.Portinfo = new PortInfo(PortType.UNKNOWN, string.Empty, string.Empty, string.Empty);
                        else
                            logicalDevice.Portinfo = portInfo;

                        logicalDevice.IconUri = p.IconUri;
                        // JobMonitoring must be exactly "True" for the device to be job-monitored.
                        logicalDevice.IsJobMonitor = p.JobMonitoring == "True" ? true : false;
                        listDevice.Add(logicalDevice);
                    }
                    catch
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Enums the scanner.
        /// </summary>
        /// <param name="listDevice">The list device.</param>
        public static void EnumScanner(ref List<LogicalDevice> listDevice)
        {
            // Appends one scanner LogicalDevice per scanner entry, in file order, without clearing
            // the caller's list.
            foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
            {
                foreach (var s in dummyDevice.ListScanner)
                {
                    try
                    {
                        PortInfo portInfo = null;
                        // ConnectType is upper-cased with the invariant culture, so "net", "Net"
                        // and "NET" all take the network branch; a null ConnectType throws and the
                        // catch below skips the entry.
                        switch (s.ConnectType.ToUpperInvariant())
                        {
                            case "NET":
                                portInfo = PrinterCtrl.CheckIpAddress(dummyDevice.Port);
                                break;
                            case "USB":
                                portInfo = new PortInfo(PortType.USB, string.Empty, string.Empty, dummyDevice.Port);
                                break;
                            default:
                                // Any other connection type, including an empty string, gets an
                                // UNKNOWN port with empty fields.
                                portInfo = new PortInfo(PortType.UNKNOWN, string.Empty, string.Empty, string.Empty);
                                break;
                        }

                        // Unlike printers, scanners are built through the LogicalDevice
                        // constructor with DeviceType.Scanner; driver name and job monitoring are
                        // not read from the XML for them.
                        LogicalDevice logicalDevice = new LogicalDevice(DeviceType.Scanner,
                            s.IconName,
                            null,
                            portInfo,
                            s.DeviceID,
                            s.ScanToPcType);

                        listDevice.Add(logicalDevice);
                    }
                    catch
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Gets the status of device printer USB.
        /// </summary>
        /// <param name="printer">The printer setting</param>
        /// <param name="dev">The logical device</param>
        public static void GetPrinterStatusUSB(ref PrinterSetting printer, LogicalDevice dev)
        {
            // Status starts as the unknown resource text, and IsConnected is set only when a
            // printer entry matches; scanner entries are not consulted here.
            printer.Status = Properties.Resources.UID_MNG_TONER_UNKNOWN;

            foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
            {
                foreach (var item in dummyDevice.ListPrinter)
                {
                    if (item.IconName.Equals(dev.Name) && dummyDevice.Port.Equals(dev.PortStr))
                    {
                        printer.Status = dummyDevice.Status;
                        printer.IsConnected = dummyDevice.DeviceConnected == "True" ? true : false;
                        // break only ends this device's printer loop, so a later matching device
                        // overwrites Status and IsConnected.
                        break;
                    }
                }
            }

            try
            {
                // A status with exactly one comma is treated as chain and link and translated
                // through the USB status table; for example " 12 , 3 " gives chain "12" and link
                // "3" after trimming. Any other shape keeps the raw dummy status.
                string[] statusParts = printer.Status.Split(',');

                if (statusParts.Length == 2)
                {
                    string conditionChain = statusParts[0].Trim();
                    string conditionLink = statusParts[1].Trim();

                    // The message language id is read from resources; an empty value falls back to
                    // "0x0009", the same id the second lookup below uses.
                    string lcid = Properties.Resources.UID_USBSTATUS_LCID;
                    if (string.IsNullOrEmpty(lcid))
                        lcid = "0x0009";

                    Logger.WriteInfo("USB status message(Language): {0}", lcid);

                    XmlDocument statusTable = new XmlDocument();

                    // The relative path is resolved against the process's current directory, not
                    // through Utilities.GetCurrentPathApp; a missing file throws and the catch
                    // keeps the raw status.
                    statusTable.Load(@".\USBAccessLib\STS_85h\status_table.xml");
                    // Selects the message for the configured lcid under the status element whose
                    // chain and link attributes equal the parsed values.
                    string searchsring = string.Format("root / status_table / status[@chain = '{0}'][@link = '{1}'] / message[@lcid = '{2}']",
                        conditionChain, conditionLink, lcid);
                    XmlNode chosenmessage = statusTable.SelectSingleNode(searchsring);

                    if (chosenmessage == null)
                    {
                        // If the table has no message in the configured language for this status,
                        // the lookup is repeated with "0x0009".
                        searchsring = string.Format("root / status_table / status[@chain = '{0}'][@link = '{1}'] / message[@lcid = '{2}']",
                       conditionChain, conditionLink, "0x0009");
                        chosenmessage = statusTable.SelectSingleNode(searchsring);
                    }


                    // When neither lookup finds a message, printer.Status keeps the raw
                    // "chain,link" text.
                    if (chosenmessage != null)
                    {
                        printer.Status = chosenmessage.InnerText;
                        Logger.WriteInfo("USB status message: " + chosenmessage.InnerText);
                    }
                }
            }
            catch { }

            // Detail Status
            List<DetailStatus> lstStatus = new List<DetailStatus>();

            // The detail list below is fixed sample data: the same four toner rows and three tray
            // rows are returned for every device, whatever its dummy status.
            DetailStatus detailCyan = new DetailStatus();
            // The toner name key is built from the upper-cased color, so "cyan" becomes
            // "UID_MNG_TONER_CYAN", read in the resources' current culture.
            detailCyan.Name = Properties.Resources.ResourceManager.GetString("UID_MNG_TONER_" + "cyan".ToUpperInvariant(), Properties.Resources.Culture);
            detailCyan.TonerColor = "#15A3D3";
            detailCyan.VisibleHyphen = Visibility.Collapsed;
            detailCyan.Status = Properties.Resources.UID_DDS_TONER_NORMAL;
            detailCyan.VisibleToner = Visibility.Visible;
            detailCyan.VisibleAlert = Visibility.Collapsed;
            // Cyan shows full at 100 with normal status and no alert icon.
            detailCyan.TonerValue = 100;
            lstStatus.Add(detailCyan);

            DetailStatus detailMagenta = new DetailStatus();
            detailMagenta.VisibleHyphen = Visibility.Collapsed;
            detailMagenta.Name = Properties.Resources.ResourceManager.GetString("UID_MNG_TONER_" + "magenta".ToUpperInvariant(), Properties.Resources.Culture);
            detailMagenta.TonerColor = "#CE318D";
            // Magenta shows a low level of 10 with the replace-toner status and the error icon.
            detailMagenta.TonerValue = 10;
            detailMagenta.Status = Properties.Resources.UID_DDS_TONER_REPLACE_TONER;
            detailMagenta.VisibleToner = Visibility.Visible;
            detailMagenta.imgAlert = OEMString.ICON_MESSAGE_ERROR;
            detailMagenta.VisibleAlert = Visibility.Visible;
            lstStatus.Add(detailMagenta);


            DetailStatus detailYellow = new DetailStatus();
            detailYellow.VisibleHyphen = Visibility.Collapsed;
            detailYellow.Name = Properties.Resources.ResourceManager.GetString("UID_MNG_TONER_" + "yellow".ToUpperInvariant(), Properties.Resources.Culture);
            detailYellow.TonerColor = "#EADB52";
            // Yellow shows 50 with the change-toner-request status and the warning icon.
            detailYellow.TonerValue = 50;
            detailYellow.imgAlert = OEMString.ICON_MESSAGE_WARNING;
            detailYellow.Status = Properties.Resources.UID_DDS_TONER_CHANGE_TONER_REQUEST;
            detailYellow.VisibleToner = Visibility.Visible;
            detailYellow.imgAlert = OEMString.ICON_MESSAGE_WARNING;
            detailYellow.VisibleAlert = Visibility.Visible;
            lstStatus.Add(detailYellow);


            DetailStatus detailBlack = new DetailStatus();
            detailBlack.VisibleHyphen = Visibility.Collapsed;
            detailBlack.Name = Properties.Resources.ResourceManager.GetString("UID_MNG_TONER_" + "black".ToUpperInvariant(), Properties.Resources.Culture);
            detailBlack.TonerColor = "#000000";
            detailBlack.TonerValue = 0;
            detailBlack.Status = Properties.Resources.UID_MNG_TONER_UNKNOWN;
            // Black hides its toner bar, so its value of 0 is not shown; it carries the unknown
            // status and the error icon.
            detailBlack.VisibleToner = Visibility.Collapsed;
            detailBlack.imgAlert = OEMString.ICON_MESSAGE_ERROR;
            detailBlack.VisibleAlert = Visibility.Visible;
            lstStatus.Add(detailBlack);

            // Tray 1 shows only its name and normal status, with toner bar, alert and hyphen all
            // collapsed.
            DetailStatus detailTray1 = new DetailStatus();
            detailTray1.Name = Properties.Resources.ResourceManager.GetString("UID_DDS_TONER_TRAY1", Properties.Resources.Culture);
            detailTray1.VisibleToner = Visibility.Collapsed;
            detailTray1.VisibleAlert = Visibility.Collapsed;
            detailTray1.VisibleHyphen = Visibility.Collapsed;
            detailTray1.Status = Properties.Resources.UID_DDS_TONER_NORMAL;
            lstStatus.Add(detailTray1);

            DetailStatus detailTray2 = new DetailStatus();
            detailTray2.VisibleToner = Visibility.Collapsed;
            detailTray2.VisibleAlert = Visibility.Collapsed;
            detailTray2.VisibleHyphen = Visibility.Collapsed;
            detailTray2.Name = Properties.Resources.ResourceManager.GetString("UID_DDS_TONER_TRAY2", Properties.Resources.Culture);
            detailTray2.imgAlert = OEMString.ICON_MESSAGE_ERROR;
            // Tray 2's alert is made visible after the earlier collapse, so it shows the error
            // icon with the set-paper status.
            detailTray2.VisibleAlert = Visibility.Visible;
            detailTray2.Status = Properties.Resources.UID_DDS_TONER_SET_PAPER;
            lstStatus.Add(detailTray2);

            DetailStatus detailTrayMPF = new DetailStatus();
            detailTrayMPF.VisibleToner = Visibility.Collapsed;
            detailTrayMPF.VisibleAlert = Visibility.Collapsed;
            detailTrayMPF.VisibleHyphen = Visibility.Collapsed;
            detailTrayMPF.Name = Properties.Resources.ResourceManager.GetString("UID_DDS_TONER_MPF", Properties.Resources.Culture);
            detailTrayMPF.imgAlert = OEMString.ICON_MESSAGE_ERROR;
            // The MPF tray likewise ends with a visible error icon, here with the unknown status.
            detailTrayMPF.VisibleAlert = Visibility.Visible;
            detailTrayMPF.Status = Properties.Resources.UID_MNG_TONER_UNKNOWN;
            lstStatus.Add(detailTrayMPF);

            // Replaces any detail list the caller's object already held.
            printer.DetailStatus = lstStatus;
        }


        /// <summary>
        /// Gets the icon of the first listed printer that has a dummy icon.
        /// </summary>
        /// <param name="bmpImg">The bitmap image.</param>
        /// <param name="lstDev">The list device.</param>
        public static void GetIcon(ref BitmapImage bmpImg, List<LogicalDevice> lstDev)
        {
            // Looks for the first printer-type device in lstDev, skipping Scanner and MFP_SCAN,
            // that has a matching dummy printer entry; an exception is logged and bmpImg keeps the
            // value it had before the failing step.
            try
            {
                foreach (LogicalDevice dev in lstDev)
                {
                    if (dev.Devicetype != DeviceType.Scanner && dev.Devicetype != DeviceType.MFP_SCAN)
                    {
                        foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
                        {
                            foreach (var item in dummyDevice.ListPrinter)
                            {
                                if (item.IconName.Equals(dev.Name) && dummyDevice.Port.Equals(dev.PortStr))
                                {
                                    // The icon path from the XML is relative and is resolved
                                    // against the application path before loading.
                                    string iconUri = Utilities.GetCurrentPathApp(item.IconUri);
                                    bmpImg = Utilities.ConvertBitmapImage(iconUri);
                                    break;
                                }
                            }
                        }

                        // Stops at the first device whose lookup left bmpImg non-null; a device
                        // with no match moves on to the next. The test reads bmpImg itself, so a
                        // non-null image passed in also ends the loop after the first printer-type
                        // device.
                        if (bmpImg != null)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }


        /// <summary>
        ///  Gets the printer information in USB Mode. 
        /// </summary>
        /// <param name="printer">The printer setting</param>
        /// <param name="dev">The logical device</param>
        public static void GetPrinterInfoUSB(ref PrinterSetting printer, LogicalDevice dev)
        {
            // Same lookup as GetPrinterInfo: copies Location from the matching printer entry and
            // leaves it unchanged when none matches.
            foreach (var dummyDevice in DummyData.Instance.ListDummyDevice)
            {
                foreach (var p in dummyDevice.ListPrinter)
                {
                    if (p.IconName.Equals(dev.Name) && dummyDevice.Port.Equals(dev.PortStr))
                    {
                        printer.Location = p.Location;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Refreshes TargetJobList in place and fills StatusChangedJobList with jobs that are new
        /// or changed status, returning true when there is at least one. Job file data is replayed
        /// when any was loaded; otherwise random activity is simulated.
        /// </summary>
        public static bool UpdateJobList_Dummy(PortInfo Port,List<PrintJob> TargetJobList,
                List<PrintJob> StatusChangedJobList)
        {
            // Snapshot of the jobs before the update, used as the baseline for the change
            // comparison.
            List<PrintJob> _tempList = null;

            //Clone

            if (TargetJobList != null)
            {
                // Copying each job, not just the list, matters for the random path, which edits a
                // job in place; without it that job's old and new status would be read from the
                // same object.
                _tempList = Clone(TargetJobList);
            }

            if (DummyJobList.Instance.ListDummyJoblist!=null && 
                DummyJobList.Instance.ListDummyJoblist.Count > 0)
            {
                // Port.ToString() must equal a job file entry's Port text exactly, otherwise
                // GetJobs leaves the target list empty; Port must be non-null on this path.
                GetJobs(Port.ToString(), TargetJobList);
            }

            else
            {
                // With no job file data, one running job is finished and new random jobs are
                // appended.
                updateJobByRandom(TargetJobList);
            }

            // A null TargetJobList gives a null snapshot and makes getChangedJobs return false
            // without touching StatusChangedJobList.
            return getChangedJobs(TargetJobList,_tempList,StatusChangedJobList);
        }

        /// <summary>
        /// Simulates one polling step: finishes at most one job and appends one or two random ones,
        /// so the list grows on each call unless job generation fails.
        /// </summary>
        private static void updateJobByRandom(List<PrintJob> TargetJobList)
        {
            if (TargetJobList == null)
            {
                return;
            }

            // Only the first job whose Status is Printing or Queueing is finished; others stay as
            // they are until later calls.
            PrintJob finJob = TargetJobList.Find(
                target => target.Status == PrintJobStatus.Printing 
                || target.Status==PrintJobStatus.Queueing);

            if (finJob != null)
            {
                // Marks the job finished through StatusDetail and stamps its end time with the
                // current local time.
                finJob.StatusDetail = PrintJobStatusDetail.Finish;
                finJob.JobTimeEnd = DateTime.Now;
            }

            List<PrintJob> List = AutoCreateRandomJob();

            // New jobs go to the end of the list; their fresh client IDs make getChangedJobs
            // report each of them as new.
            TargetJobList.AddRange(List);
        }

        /// <summary>
        /// Random Jobs
        /// </summary>
        /// <returns></returns>
        private static List<PrintJob> AutoCreateRandomJob()
        {
            // Builds one or two jobs with fields drawn at random from fixed sample lists; any
            // exception is logged and an empty list is returned.
            try
            {
                List<PrintJob> tempJobList = new List<PrintJob>();
                // Random.Next(n) returns 0 to n-1, so every index drawn below is in range for its
                // list.
                Random rand = new Random();

                //Random Job qty.
                var qty = new List<int>() { 1, 2 };
                var jobTimeSeconds = new List<int>() { 1, 2, 3, 4, 5 };

                //Random job name
                var JobName = new List<string>()
                {
                    "Ariel Doc",
                    "Ariel Excel",
                    "Ariel Image",
                    "Ariel JobMonitoringSpecify Spec",
                    "各デバイスのジョブステータス : デバイスリスト内のデバイス毎に表示するステータス",
                    "Abced",
                    "This is a test.",
                    "temp.txt",
                    "adesa.docx",
                    "printjob.pptx"
                };

                //Random Address info
                var AddressInfo = new List<string>() { "(201) 555-0126",
                                                        "(202) 555-0127",
                                                        "(203) 555-0128" };
                var TrayOrFilingNo = new List<string>() { "センタートレイ",
                                                            "フィニッシャートレイ",
                                                            "サイドトレイ"};

                //Random Admin Level
                var AdminLevel = new List<string>() {   "レベル1",
                                                        "レベル2",
                                                        "レベル3",
                                                        "レベル4",
                                                        "レベル5" };

                //Random Progress Value
                var arrProgressVal = new List<string>()
                                        {
                                            "0",
                                            "1",
                                            "2",
                                            "3",
                                            "4",
                                            "5"
                                        };

                //Random Page Remain
                var arrTotalPages = new List<string>()
                {
                    "0", 
                    "1",
                    "2",
                    "3"
                };
                // For example, drawing index 1 from qty yields 2 jobs.
                int QuantityOfJob = qty[rand.Next(qty.Count)];

                // Job kind and status detail are drawn by index over every value the enums define,
                // so adding an enum member changes what can be generated.
                Array jobKind = System.Enum.GetValues(typeof(JobKind));

                Array JobStatus = System.Enum.GetValues(typeof(PrintJobStatusDetail));

                for (int i = 0; i < QuantityOfJob; i++)
                {
                    PrintJob printJob = new PrintJob();

                    //Randomize Document Name
                    int valRandomizeDocName = rand.Next(JobName.Count);

                    //Randomize Address Information
                    int valRandomizeAddress = rand.Next(AddressInfo.Count);

                    //Randomize Tray Information
                    int valRandomizeTrayInfo = rand.Next(TrayOrFilingNo.Count);

                    //Randomize time
                    int timeIndex = rand.Next(jobTimeSeconds.Count);

                    //Randomize Admin Level
                    int valRandomizeAdminLevel = rand.Next(AdminLevel.Count);

                    //Randomize Progress Value
                    int valRandomizeProgVal = rand.Next(arrProgressVal.Count);

                    //Randomize Total Pages
                    int valRandomizeTotalPages = rand.Next(arrTotalPages.Count);

                    //Random Job Kind
                    var randomJobKind = (JobKind)jobKind.GetValue(rand.Next(jobKind.Length));
                    //Random Job Status
                    var randomStatusDetail = (PrintJobStatusDetail)JobStatus.GetValue(rand.Next(JobStatus.Length));

                    DateTime currentTime = DateTime.Now;
                    // Time stamps lie 1 to 5 seconds after now; index 2 gives now plus 3 seconds.
                    currentTime = currentTime.AddSeconds(jobTimeSeconds[timeIndex]);

                    // Queued, Printing and PrintSuspending jobs get only a start time; every other
                    // detail gets only an end time.
                    if (randomStatusDetail == PrintJobStatusDetail.Queued ||
                        randomStatusDetail == PrintJobStatusDetail.Printing ||
                        randomStatusDetail == PrintJobStatusDetail.PrintSuspending)
                    {
                        printJob.JobTimeStart = currentTime;
                    }
                    else
                    {
                        printJob.JobTimeEnd = currentTime;
                    }

                    // Scan jobs take an entry from the address list; every other kind takes a tray
                    // name.
                    if (randomJobKind == JobKind.scan)
                    {
                        printJob.AddressInfo = AddressInfo[valRandomizeAddress].ToString();
                    }
                    else
                    {
                        printJob.AddressInfo = TrayOrFilingNo[valRandomizeTrayInfo].ToString();
                    }

                    printJob.PrintDocumentName = JobName[valRandomizeDocName].ToString();
                    printJob.JobKind = randomJobKind;
                    printJob.StatusDetail = randomStatusDetail;
                    // Each job gets a new client ID, which is the key getChangedJobs matches on.
                    printJob.JobClientID = getJCID();
                    // Status is read after StatusDetail has been set; when it reports Processing,
                    // the job gets a random eco level, sent sheet count and impression count, and
                    // otherwise the unknown eco level and empty counts.
                    if (printJob.Status == PrintJobStatus.Processing)
                    {
                        printJob.EcoLevel = AdminLevel[valRandomizeAdminLevel].ToString();
                    }
                    else
                    {
                        printJob.EcoLevel = Constants.VALUE_ECO_LEVEL_UNKNOWN;
                    }

                    if (printJob.Status == PrintJobStatus.Processing)
                    {
                        printJob.SendSheets = arrProgressVal[valRandomizeProgVal].ToString();

                    }
                    else
                    {
                        printJob.SendSheets = "";
                    }

                    if (printJob.Status == PrintJobStatus.Processing)
                    {
                        printJob.SendImpressions = arrTotalPages[valRandomizeTotalPages].ToString();

                    }
                    else
                    {
                        printJob.SendImpressions = "";
                    }

                    tempJobList.Add(printJob);
                }

                return tempJobList;
            }
            catch (Exception ex)
            {
                // Returning an empty list means updateJobByRandom then appends nothing.
                Logger.WriteError(ex);
                return new List<PrintJob>();
            }
        }

        /// <summary>
        /// Clones the specified printer job list.
        /// </summary>
        /// <param name="oldList">The printer job list.</param>
        private static List<PrintJob> Clone(List<PrintJob> oldList)
        {
            // Each job is rebuilt through the PrintJob constructor taking the original job;
            // oldList must not be null, which UpdateJobList_Dummy checks before calling.
            List<PrintJob> list = oldList.Select(pj => new PrintJob(pj)).ToList();
            return list;
        }

        /// <summary>
        /// Fills StatusChangedJobs with current jobs that are missing from OldList or whose Status
        /// differs there, matching by JobClientID; jobs that disappeared are not reported. Returns
        /// true when at least one job was added.
        /// </summary>
        private static bool getChangedJobs(List<PrintJob> PrintJobList, List<PrintJob> OldList, List<PrintJob> StatusChangedJobs)
        {
            bool bChanged = false;

            if (PrintJobList == null || StatusChangedJobs == null)
                return bChanged;

            // The output list is cleared first, so it holds only the result of this comparison.
            StatusChangedJobs.Clear();

            // Without a baseline every current job counts as changed; an empty old list and three
            // current jobs gives all three and true.
            if (OldList == null || OldList.Count() == 0)
            {
                StatusChangedJobs.AddRange(PrintJobList);
                bChanged = true;
            }
            else if (OldList != null)
            {
                // For example, old jobs A and B and current jobs A with a different status plus a
                // new C: A and C are reported, B is ignored, and the result is true.
                foreach (var updatejob in PrintJobList)
                {
                    bool hasChanged = false;

                    //if job is inserted to joblist
                    var job = OldList.Find(target => target.JobClientID == updatejob.JobClientID);
                    if (job != null)
                    {
                        //insert if the status has changed
                        if (job.Status != updatejob.Status)
                        {
                            hasChanged = true;
                        }
                        else
                        {
                            // An unchanged job takes the old copy's bUserChecked, so rebuilding
                            // job objects on refresh keeps the user's check mark.
                            updatejob.bUserChecked = job.bUserChecked;
                        }
                    }
                    else
                        hasChanged = true;

                    if (hasChanged)
                    {
                        StatusChangedJobs.Add(updatejob);
                        bChanged = true;
                    }
                }
            }

            return bChanged;
        }

        /// <summary>
        /// Client ID for random jobs: a fixed prefix followed by a new GUID, so IDs do not repeat
        /// between calls.
        /// </summary>
        private static string getJCID()
        {
            return "03D5210AAF010." + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Getting jobs
        /// </summary>
        /// <param name="ipAddress">Target IP Address</param>
        /// <param name="listJob">Target list jobs</param>
        /// <returns>
        /// Result <c>true</c> if succeeded; otherwise <c>false</c>.
        /// </returns>
        private static bool GetJobs(string ipAddress, List<PrintJob> listJob)
        {
            // Rebuilds listJob from the job file entries whose Port equals ipAddress; a null list
            // returns false, and true is returned otherwise, even when nothing matched.
            if (listJob == null)
                return false;

            // Cleared first, so jobs absent from the file for this port disappear from the
            // caller's list.
            listJob.Clear();

            foreach (DummyPhysicalDevice jobDev in DummyJobList.Instance.ListDummyJoblist)
            {
                // The port comparison is ordinal and case-sensitive; several entries with the same
                // port all contribute their jobs, in file order.
                if (jobDev.Port.Equals(ipAddress))
                {
                    foreach (Job job in jobDev.JobList)
                    {
                        PrintJob item = new PrintJob();

                        item.PrinterName = job.PrinterName;

                        JobKind jobKind = JobKind.none;
                        // The parse is case-sensitive; text naming no JobKind member leaves
                        // jobKind at default(JobKind), since Enum.TryParse writes the default on
                        // failure.
                        System.Enum.TryParse(job.JobKind, out jobKind);
                        item.JobKind = jobKind;

                        item.AddressInfo = job.AddressInfo;

                        item.PrintDocumentName = job.PrintDocumentName;

                        PrintJobStatusDetail statusDetail = PrintJobStatusDetail.UNKNOWN;
                        // Same rule for the status detail: unparsable text yields
                        // default(PrintJobStatusDetail).
                        System.Enum.TryParse<PrintJobStatusDetail>(job.Status, out statusDetail);
                        item.StatusDetail = statusDetail;

                        // JobTime is taken as a count of 100-nanosecond ticks, so 10000000 gives
                        // one second.
                        item.JobTime = new TimeSpan(job.JobTime);

                        // DateTime.Parse uses the current culture and throws on empty or malformed
                        // text; nothing here catches it, so the exception reaches the caller of
                        // UpdateJobList_Dummy with listJob partly rebuilt.
                        item.JobTimeStart = DateTime.Parse(job.JobTimeStart);

                        item.JobTimeEnd = DateTime.Parse(job.JobTimeEnd);

                        // The file's JCID becomes the client ID, so replayed jobs keep stable IDs
                        // across refreshes and getChangedJobs can match them to the previous
                        // snapshot.
                        item.JobClientID = job.JCID;

                        item.EcoLevel = job.EcoLevel;

                        item.SendSheets = job.SendSheets;

                        item.SendImpressions = job.SendImpressions;

                        listJob.Add(item);
                    }
                }
            }

            return true;
        }

        #endregion
    }
    #endregion
}
