/*
 * Talks to networked printers over SNMP through native library calls, reading identification,
 * device status, a detailed status list, low-toner alerts and job lists. SetTargerPrinter runs
 * first in each device operation: it resolves the community name, probes the device on a
 * time-limited worker thread, and writes the answering SNMP version and access type back onto the
 * LogicalDevice. Later reads pass that version along, and the identification read picks its OIDs
 * from the stored access type. GetDeviceIdentification, GetListStatus and UpdateJobList serialize
 * on one shared lock, while the status path does not take it. Status text is built by intersecting
 * three SNMP table walks and reading the row with the smallest parsed index.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using NetAccessLibrary;
using PrintScanHub.Common;
using PrintScanHub.Controller.DataObject;
using PrintScanHub.OEM;
using PrintScanHub.Properties;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;

namespace PrintScanHub.Controller.Device
{
    public class Connection_Net : ConnectionNetBase
    {
        /// <summary>
        /// Taken by GetDeviceIdentification, GetListStatus and UpdateJobList so their probes and
        /// job list updates on this instance do not overlap. The GetPrinterStatus path does not
        /// lock.
        /// </summary>
        private readonly object objLock = new object();

        /// <summary>
        /// The SNMP operation passed as the last argument of a MIB set (PiSetOperation_To_Device).
        /// </summary>
        public enum SNMP_TYPE
        {
            CMD_SET = 1
        }

        public Connection_Net()
        {
        }

        #region Device Status

        /// <summary>
        /// This function gets the printer status from the IP address.
        /// </summary>
        /// <param name="printer">The printer.</param>
        /// <param name="logicalDevice">The device.</param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        private bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice logicalDevice)
        {
            // HandleProcessCorruptedStateExceptions lets the AccessViolationException handler
            // below catch faults raised inside native SNMP code. Without it, .NET Framework does
            // not deliver such corrupted-state exceptions to catch blocks.
            try
            {
                // The probe and status read are wrapped in a delegate and run only if UpdateStatus
                // invokes it. A failed probe makes the delegate return null rather than a status
                // string.
                Func<string> getString = () =>
                {
                    string community;
                    int VersionSNMP = 0;
                    bool ret_bool = SetTargerPrinter(logicalDevice, out community, ref VersionSNMP);
                    if (false == ret_bool)
                    {
                        return null;
                    }

                    string printerStatus = null;
                    // The boolean result is not checked. If any table walk is empty,
                    // GetStatusFromMIB returns true without setting printerStatus, so null comes
                    // back here as well.
                    GetStatusFromMIB(logicalDevice.Portinfo.ToString(), community, ref printerStatus, VersionSNMP);
                    return printerStatus;
                };

                return printer.UpdateStatus(string.Empty, getString);
            }
            catch (AccessViolationException ecx)
            {
                Logger.WriteError(ecx);
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Starts from "public" and replaces it only when stored SNMP settings exist for this
        /// device name and category and require a community. The stored value is Base64-decoded
        /// before use. Returns true only in that replaced case.
        /// </summary>
        private bool GetCommunityName(LogicalDevice logicalDevice, out string communityName)
        {
            communityName = "public";

            SNMPSettingData snmpData = ComunityCtrl.GetCommunityById(logicalDevice.Name, logicalDevice.GetDeviceCategory());
            if ((snmpData != null) && (snmpData.IsNeedCommunity))
            {
                communityName = Common.Utilities.Base64Decode(snmpData.CommunityName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether the device can be accessed with SNMP version 1, version 2 or not at all.
        /// Set Targer Printer (use mib access dll)
        /// </summary>
        /// <param name="logicalDevice">The printer</param>
        /// <param name="community">Community</param>
        /// <param name="resultVersion">The SNMP version the device answered with</param>
        /// <returns>true if the device can be accessed</returns>
        public bool SetTargerPrinter(LogicalDevice logicalDevice, out string community, ref int resultVersion)
        {
            Logger.WriteInfo(LogMessage.SetTargerPrinter, logicalDevice.Name, logicalDevice.Portinfo.ToString());

            // The boolean result is ignored, so community is either the default or the decoded
            // stored value.
            GetCommunityName(logicalDevice, out community);
            Logger.WriteInfo(LogMessage.COMMUNITY_VALUE);

            // Filled by the probe: 1 maps to NbDevice, 2 to OBDevice, and anything else, including
            // a timed-out probe that leaves 0, maps to NONE.
            int accessDeviceType = 0;
            // Using MultiThread to avoid hang process
            var result = CheckConnectDevice(logicalDevice.Portinfo.ToString(), community, logicalDevice.VersionSNMP, ref resultVersion, ref accessDeviceType);

            // On failure the stored version is reset to 0, so the next probe of this device passes
            // 0 instead of the last version that answered.
            if (!result)
            {
                Logger.WriteInfo(LogMessage.SetTargerPrinter_1);
                logicalDevice.VersionSNMP = 0;
                return false;
            }

            // Stored so later calls for this device pass the answering version as nSNMPVersion to
            // the probe.
            logicalDevice.VersionSNMP = resultVersion;
            switch (accessDeviceType)
            {
                case 1:
                    logicalDevice.AccessDeviceType = AccessDeviceType.NbDevice;
                    break;
                case 2:
                    logicalDevice.AccessDeviceType = AccessDeviceType.OBDevice;
                    break;
                default:
                    logicalDevice.AccessDeviceType = AccessDeviceType.NONE;
                    break;
            }

            // These checks run after the probe, so VersionSNMP and AccessDeviceType are already
            // updated on the device even when they return false.
            string printIP = logicalDevice.Portinfo.ToString();
            if (string.IsNullOrEmpty(printIP))
            {
                Logger.WriteInfo(LogMessage.SetTargerPrinter_3);
                return false;
            }

            // An empty community can only come from a stored setting that decodes to an empty
            // string, since the default is "public".
            if (string.IsNullOrEmpty(community))
            {
                Logger.WriteInfo(LogMessage.SetTargerPrinter_4);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the native connection probe on a background thread and waits at most 5000 ms. The
        /// version and device type reach the caller only through the captured locals copied out at
        /// the end.
        /// </summary>
        private bool CheckConnectDevice(string szIn_Address, string community, int nSNMPVersion, ref int resultVersion, ref int AccessDeviceType)
        {
            var result = false;
            int __resultVersion = 0;
            int __AccessDeviceType = 0;
            try
            {
                // The lambda writes to captured locals. Reading them after Join is safe because
                // Join completing guarantees the thread's writes are visible.
                Thread checkThread = new Thread((ThreadStart)(() =>
                {
                    int version = 0;
                    int deviceType = 0;
                    try
                    {
                        result = NativeMethods.PiCheckConnectPrinter(szIn_Address, community, nSNMPVersion, ref version, ref deviceType);
                        __resultVersion = version;
                        __AccessDeviceType = deviceType;
                    }
                    catch (Exception)
                    {
                        // Exceptions are swallowed inside the thread because an unhandled
                        // exception on a worker thread terminates the process.
                        result = false;
                    }
                    return;
                }));
                checkThread.Name = "PIGetInfoFromAddress";
                checkThread.IsBackground = true;
                checkThread.Start();
                // On timeout the thread keeps running in the background but cannot keep the
                // process alive. The ref outputs keep the caller's values, and false is returned.
                bool blnResult = checkThread.Join(5000);
                if (!blnResult)
                {
                    return false;
                }
            }
            catch (AccessViolationException ecx)
            {
                Logger.WriteError(ecx);
                return false;
            }
            catch (Exception ex)
            {
                // A general exception is logged and execution falls through, so whatever the
                // thread had written is still returned.
                Logger.WriteError(ex);
            }
            resultVersion = __resultVersion;
            AccessDeviceType = __AccessDeviceType;
            return result;
        }

        /// <summary>
        /// This function gets the identification for the device
        /// </summary>
        /// <param name="dev">The device</param>
        /// <param name="identfication">The identfication</param>
        /// <returns>The result</returns>
        public override DEVICECONNECTIONRESULT GetDeviceIdentification(LogicalDevice dev, ref IdentificationInfo identfication)
        {
            lock (objLock)
            {
                // Null arguments return before the probe, so no device state is touched.
                if (identfication == null || dev == null)
                    return DEVICECONNECTIONRESULT.Argument_Null;

                string community;
                var VersionSNMP = 0;
                // A failed probe also reports Argument_Null, making it indistinguishable from a
                // null argument.
                if (SetTargerPrinter(dev, out community, ref VersionSNMP))
                {
                    string FirmVersionMIB = "1.3.6.1.4.1.297.1.111.1.121.960.1.1";
                    string ProductCodeMIB = "1.3.6.1.4.1.297.1.111.1.121.960.1.2";
                    string SerialNumberMib = "1.3.6.1.4.1.297.1.111.1.121.960.1.3";
                    // The alternative OID set, with a ".0" instance suffix, is used only when both
                    // device kinds are supported and the probe classified this device as OBDevice.
                    // Otherwise the default set applies to every device.
                    if (Constants.bIsSupportOB && Constants.bIsSupportNB)
                    {
                        if (dev.AccessDeviceType == AccessDeviceType.OBDevice)
                        {
                            FirmVersionMIB = "1.3.6.1.4.1.297.2.9999.960.1.1.0";
                            ProductCodeMIB = "1.3.6.1.4.1.297.2.9999.960.1.2.0";
                            SerialNumberMib = "1.3.6.1.4.1.297.2.9999.960.1.3.0";
                        }
                        Logger.WriteInfo("AccessDeviceType of {0} : {1}", dev.Name, dev.AccessDeviceType);
                        Logger.WriteInfo("firmware version oid : {0}", FirmVersionMIB);
                        Logger.WriteInfo("product code oid : {0}", ProductCodeMIB);
                        Logger.WriteInfo("serial number oid : {0}", SerialNumberMib);
                    }

                    string FirmVersion = Connection_Net_withMIB.GetMIBWithIPAddress(dev.Portinfo.ToString(), community, FirmVersionMIB, VersionSNMP);
                    string ProductCode = Connection_Net_withMIB.GetMIBWithIPAddress(dev.Portinfo.ToString(), community, ProductCodeMIB, VersionSNMP);
                    string SerialNumber = Connection_Net_withMIB.GetMIBWithIPAddress(dev.Portinfo.ToString(), community, SerialNumberMib, VersionSNMP);

                    // Error_MIB is returned only when all three reads are empty. A device
                    // answering just its serial number still counts as Success, with the other two
                    // fields empty.
                    if (string.IsNullOrEmpty(SerialNumber) && string.IsNullOrEmpty(FirmVersion) && string.IsNullOrEmpty(ProductCode))
                    {
                        return DEVICECONNECTIONRESULT.Error_MIB;
                    }

                    identfication.UpdateStatus(ProductCode, SerialNumber, FirmVersion);
                    return DEVICECONNECTIONRESULT.Success;
                }
                else
                {
                    return DEVICECONNECTIONRESULT.Argument_Null;
                }
            }
        }

        /// <summary>
        /// This function gets the status of the device
        /// </summary>
        /// <param name="printer">The printer</param>
        /// <param name="dev">The device</param>
        /// <param name="detail">The detail</param>
        /// <returns>true/false</returns>
        public override bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice dev, bool detail)
        {
            // Null arguments return false without clearing Status.
            if ((printer == null) || (dev == null))
            {
                return false;
            }

            // Status is cleared before the port and name checks, so a device missing either ends
            // with an empty status and false.
            printer.Status = string.Empty;
            if ((dev.Portinfo == null) || string.IsNullOrEmpty(dev.Portinfo.ToString()) || string.IsNullOrEmpty(dev.Name))
            {
                return false;
            }

            return GetPrinterStatus(ref printer, dev);
        }

        /// <summary>
        /// This function checks if the device OS / KEY is supported for printing.
        /// </summary>
        /// <param name="NameOS">The OS name</param>
        /// <returns>true/false</returns>
        public override bool CheckSupportPrinter(string NameOS)
        {
            // Every OS name is accepted; nothing is checked.
            return true;
        }

        /// <summary>
        /// This function checks if the device supported detail status
        /// </summary>
        /// <param name="printer">The printer</param>
        /// <param name="dev">The device</param>
        /// <returns>true/false</returns>
        public override bool GetListStatus(ref PrinterSetting printer, LogicalDevice dev)
        {
            // A null printer throws at the first ListStatus assignment inside the try, and that
            // exception is caught and returns false.
            lock (objLock)
            {
                string strListStatus = string.Empty;
                try
                {
                    // The initial value is overwritten, because SetTargerPrinter always assigns
                    // its out parameter.
                    string community = "public";
                    // Cleared first so every early return leaves an empty list rather than an
                    // earlier device's text.
                    printer.ListStatus = strListStatus;
                    int VersionSNMP = 0;
                    if (!SetTargerPrinter(dev, out community, ref VersionSNMP))
                    {
                        printer.IsConnected = false;
                        return false;
                    }

                    // The native call writes into this builder, whose capacity of 3100 matches the
                    // byte buffer used for the sysOID read.
                    StringBuilder sb = new StringBuilder(3100);
                    NetLib.PiGetListStatus(dev.Portinfo.ToString(), community, sb, VersionSNMP);
                    strListStatus = sb.ToString();

                    // If "Ready/Stanby" was the whole list, removing it leaves an empty string.
                    // The sysOID check is then skipped, and ListStatus is set to empty while the
                    // method still returns true.
                    if (!string.IsNullOrEmpty(strListStatus) && strListStatus.Contains("Ready/Stanby"))
                    {
                        strListStatus = strListStatus.Replace("Ready/Stanby", string.Empty);
                    }

                    Logger.WriteInfo("ListStatus : {0}", strListStatus);

                    if (!string.IsNullOrEmpty(strListStatus))
                    {
                        byte[] bytesOut = new byte[3100];
                        int nOutSize = 0;
                        int nFuncRet = NetLib.Printer_GetMib_From_Address(dev.Portinfo.ToString(), community, "1.3.6.1.2.1.1.2.0", bytesOut, ref nOutSize, VersionSNMP);

                        // Defaults to supported, so a failed sysOID read keeps the native list
                        // text.
                        bool bIsSupportedDetailStatus = true;
                        if (nFuncRet == 1)
                        {
                            // Only the first nOutSize bytes are decoded, using the system default
                            // code page.
                            string strSysOID = Encoding.Default.GetString(bytesOut, 0, nOutSize);
                            Logger.WriteInfo("Device : {0} have sysOID : {1}", dev.Name, strSysOID ?? string.Empty);

                            bIsSupportedDetailStatus = IndividualDeviceModels.IsSupportedDetailStatus(strSysOID);
                            Logger.WriteInfo("IsSupportedDetailStatus : {0}", bIsSupportedDetailStatus);
                        }
                        else
                        {
                            Logger.WriteInfo("Device can't get sysOID");
                        }

                        // For models outside the supported set, the list text is replaced by a
                        // localized resource string.
                        if (!bIsSupportedDetailStatus)
                        {
                            Logger.WriteInfo("Set UID_DEVICE_DETAIL_STATE_CLICK_BUTTON");
                            strListStatus = Resources.UID_DEVICE_DETAIL_STATE_CLICK_BUTTON;
                        }

                        Array.Clear(bytesOut, 0, bytesOut.Length);
                    }

                    sb.Clear();
                    sb = null;

                    printer.ListStatus = strListStatus;

                    return true;
                }
                catch (AccessViolationException ecx)
                {
                    Logger.WriteError(ecx);
                    return false;
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Walks three SNMP columns, keeps the indices present in all three, and reads the row with
        /// the smallest parsed index. Returns true without setting printerStatus when any walk is
        /// empty.
        /// </summary>
        public static bool GetStatusFromMIB(string ipAddress, string community, ref string printerStatus, int VersionSNMP)
        {
            List<PrinterOid> rowsOfStatus = Connection_Net_withMIB.GetNextMIBWithIPAddress(ipAddress, community, "1.3.6.1.2.1.25.3.2.1.5", VersionSNMP);
            List<PrinterOid> rowsOfState = Connection_Net_withMIB.GetNextMIBWithIPAddress(ipAddress, community, "1.3.6.1.2.1.25.3.5.1.1", VersionSNMP);
            List<PrinterOid> rowsOfResults = Connection_Net_withMIB.GetNextMIBWithIPAddress(ipAddress, community, "1.3.6.1.2.1.25.3.5.1.2", VersionSNMP);

            List<PrinterOid> commonList = new List<PrinterOid>();
            List<string> commonIndexList = new List<string>();

            if ((rowsOfStatus.Count > 0) && (rowsOfState.Count > 0) && (rowsOfResults.Count > 0))
            {
                // The longer list is passed as the first argument to GetListIndexCommon, and the
                // same ordering rule is used in the second intersection.
                if (rowsOfStatus.Count > rowsOfState.Count)
                {
                    commonList = StatusUtilties.GetListIndexCommon(rowsOfStatus, rowsOfState);
                }
                else
                {
                    commonList = StatusUtilties.GetListIndexCommon(rowsOfState, rowsOfStatus);
                }

                // If the first intersection is empty the third column is not consulted, and the
                // empty commonIndexList check below returns false.
                if (commonList.Count > 0)
                {
                    if (rowsOfResults.Count > commonList.Count)
                    {
                        commonList = StatusUtilties.GetListIndexCommon(rowsOfResults, commonList);
                    }
                    else
                    {
                        commonList = StatusUtilties.GetListIndexCommon(commonList, rowsOfResults);
                    }
                }

                foreach (PrinterOid oid in commonList)
                {
                    commonIndexList.Add(oid.index);
                }

                int firstIndex = 0;
                int indexSub = 0;
                string strSub = string.Empty;
                List<int> sortIndexList = new List<int>();

                if (commonIndexList.Count == 0)
                {
                    return false;
                }

                // Only the text after the first dot is parsed. For example, "1.5" gives 5 and "7"
                // gives 7, while "1.2.3" leaves "2.3", which fails TryParse and adds 0.
                foreach (string mib in commonIndexList)
                {
                    firstIndex = mib.IndexOf(".");
                    if (firstIndex > -1)
                    {
                        strSub = mib.Substring(firstIndex + 1);
                        int.TryParse(strSub, out indexSub);
                        sortIndexList.Add(indexSub);
                        continue;
                    }

                    strSub = mib.Substring(0);
                    int.TryParse(strSub, out indexSub);
                    sortIndexList.Add(indexSub);
                }

                if (sortIndexList.Count == 0)
                {
                    return false;
                }

                // After sorting, the smallest value wins; indices "1.5" and "1.2" give row 2.
                sortIndexList.Sort();
                int printIndex = sortIndexList[0];

                // Row OIDs append the parsed number rather than the original index string, so an
                // index "1.5" is read back as row 5.
                string mibStatus = "1.3.6.1.2.1.25.3.2.1.5." + printIndex;
                string mibState = "1.3.6.1.2.1.25.3.5.1.1." + printIndex;
                string mibResult = "1.3.6.1.2.1.25.3.5.1.2." + printIndex;

                byte[] resultBytes = new byte[3100];
                int resultSize = 0;

                string printerDetectedErrorState = Connection_Net_withMIB.GetMIBWithIPAddress(ipAddress, community, mibStatus, VersionSNMP);
                string printerDeviceState = Connection_Net_withMIB.GetMIBWithIPAddress(ipAddress, community, mibState, VersionSNMP);

                // The third value is fetched as raw bytes rather than as a string, because
                // GetStringStatus takes it as a byte buffer.
                int funcResult = NetLib.Printer_GetMib_From_Address(ipAddress, community, mibResult, resultBytes, ref resultSize, VersionSNMP);

                // Either a zero return code or an empty payload ends the read with false, leaving
                // printerStatus unset.
                if ((funcResult == 0) || (resultSize <= 0))
                {
                    return false;
                }

                bool bRet = StatusUtilties.GetStringStatus(ipAddress, community, resultBytes, printerDetectedErrorState, printerDeviceState, ref printerStatus, VersionSNMP);

                Array.Clear(resultBytes, 0, resultBytes.Length);
                return bRet;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when an alert row in the supplies-low group has a matching alert code
        /// in the same row. Missing arguments or any exception return false.
        /// </summary>
        public static bool IsELowToner(string ipAddress, string community, int VersionSNMP)
        {
            try
            {
                if (string.IsNullOrEmpty(ipAddress) || string.IsNullOrEmpty(community))
                {
                    return false;
                }

                // Each entry pairs a row index with the value of the alert group column.
                List<PrinterOid> alertGroups = Connection_Net_withMIB.GetNextMIBWithIPAddress(ipAddress, community, "1.3.6.1.2.1.43.18.1.1.4", VersionSNMP);
                foreach (var alertGroup in alertGroups)
                {
                    Logger.WriteInfo(string.Format("IsELowToner alertGroup.index = {0}", alertGroup.index));
                    Logger.WriteInfo(string.Format("IsELowToner alertGroup.value = {0}", alertGroup.value));

                    //Only check suppliesLow
                    if (alertGroup.value == "11")
                    {
                        // The alert code column is walked again for every matching group row, so
                        // several such rows cost several walks.
                        List<PrinterOid> alertCodes = Connection_Net_withMIB.GetNextMIBWithIPAddress(ipAddress, community, "1.3.6.1.2.1.43.18.1.1.7", VersionSNMP);
                        foreach (var alertCode in alertCodes)
                        {
                            Logger.WriteInfo(string.Format("IsELowToner alertCode.index = {0}", alertCode.index));
                            Logger.WriteInfo(string.Format("IsELowToner alertCode.value = {0}", alertCode.value));

                            //if alertCodes is dictedTonerLow or markerSupplyMissing then return true (E-low/toner)
                            if (alertCode.index == alertGroup.index)
                            {
                                if (alertCode.value == "9"
                                    || alertCode.value == "13")
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        #endregion Device Status

        #region Job List

        /// <summary>
        /// This function updates the job lists of the devices on the port
        /// </summary>
        /// <param name="Port">The software port (%USB%, %NETIP%, %WINSPOOLUSB%, %WINSPOOLNET%)</param>
        /// <param name="logicalDevices">The device information</param>
        /// <param name="TargetJobList">The in-out private job task list</param>
        /// <param name="StatusChangedJobList">The in-out job task list</param>
        /// <returns>The connection result</returns>
        public override bool UpdateJobList(PortInfo Port, List<LogicalDevice> logicalDevices, List<PrintJob> TargetJobList, List<PrintJob> StatusChangedJobList)
        {
            // A null or empty logicalDevices list throws before the probe, and the exception is
            // caught here as a false result.
            lock (objLock)
            {
                try
                {
                    if (TargetJobList == null || StatusChangedJobList == null)
                        return false;

                    string community;
                    var VersionSNMP = 0;
                    // Only the first device is probed. Its community and version are then used for
                    // every device passed to the job list update.
                    if (SetTargerPrinter(logicalDevices[0], out community, ref VersionSNMP))
                    {
                        // The shared per-application dictionary is created on first use and then
                        // passed into every later update.
                        if (App.AllDeviceJobInfoDictionary == null)
                            App.AllDeviceJobInfoDictionary = new Dictionary<string, JobInfo>();
                        var ret = pjlm.UpdateJobList(logicalDevices, Port, community, TargetJobList, StatusChangedJobList, VersionSNMP, App.AllDeviceJobInfoDictionary);
                        return ret;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                    return false;
                }
            }

        }

        #endregion Job List

        /// <summary>
        /// Looks up the key under Resources.Culture, and ResourceManager returns null for a key
        /// that does not exist.
        /// </summary>
        public override string GetLocalize(string Uid)
        {
            return Resources.ResourceManager.GetString(Uid, Resources.Culture);
        }

        /// <summary>
        /// One job list accessor per connection, used only inside the objLock section of
        /// UpdateJobList.
        /// </summary>
        private PrintJobListMibAccessEx pjlm = new PrintJobListMibAccessEx();
    }
}
