/*
 * Lists the installed Windows print queues, keeps those whose driver is recognised as supported,
 * and builds a LogicalDevice for each, with its port resolved to USB, IPv4 (TCP), IPv6 or OTHER.
 * CheckAddressPrinter picks a resolution path from the port string. WSD ports go through native
 * lookups and fall back to a static per-port history of the last good address. Other network ports
 * are read from the registry and then resolved by DNS. CheckIpAddress then turns the text address
 * into a PortInfo. GetIcon finds an icon per device from a cached PNG under the app data folder or
 * from a native icon-path lookup, depending on the Windows version. The static buffers iconPath
 * and ipAddressWSD and the WsdHistory map are shared by every instance and reused on each call.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.Common;
using PrintScanHub.OEM;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Printing;
using System.Text;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Runtime.ExceptionServices;
using PrintScanHub.Properties;
using PrintScanHub.Enum;
using static PrintScanHub.Common.NativeMethods;

namespace PrintScanHub.Controller.Device
{
    public class PrinterCtrl : PrintManagerBase
    {
        /// <summary>
        /// Output buffer for NativeMethods.getIconPath in FuncDiscovery, with room for 4096
        /// characters. FuncDiscovery clears it before each lookup so text from an earlier printer
        /// cannot leak into the next result.
        /// </summary>
        public static StringBuilder iconPath = new StringBuilder(4096);

        /// <summary>
        /// IP addresso of Wsd printer
        /// </summary>
        public static StringBuilder ipAddressWSD = new StringBuilder(512);

        /// <summary>
        /// For save history IP address if found by WS-Discovery
        /// </summary>
        private static Dictionary<string, string> WsdHistory = new Dictionary<string, string>();

        /// <summary>
        /// Object Connection over network
        /// </summary>
        private DocumentDevicePortalLibrary.Common.IConnection connection_Net;

        /// <summary>
        /// Property of Connection_Net
        /// </summary>
        public override DocumentDevicePortalLibrary.Common.IConnection Connection_Net
        {
            get
            {
                // The connection is created lazily on first read. A value assigned through the
                // setter is returned as is. Assigning null makes the next read create a fresh
                // Connection_Net.
                if (connection_Net == null)
                {
                    connection_Net = new Connection_Net();
                }

                return connection_Net;
            }
            set { connection_Net = value; }
        }

        /// <summary>
        /// Object Connection of USB
        /// </summary>
        private DocumentDevicePortalLibrary.Common.IConnection connection_Usb;

        /// <summary>
        /// Property of Connection_Usb
        /// </summary>
        public override DocumentDevicePortalLibrary.Common.IConnection Connection_Usb
        {
            get
            {
                // Same lazy pattern as Connection_Net. CheckSupportPrinter reads this property, so
                // a replacement assigned here changes how support is checked.
                if (connection_Usb == null)
                {
                    connection_Usb = new Connection_USB();
                }

                return connection_Usb;
            }
            set { connection_Usb = value; }
        }

        /// <summary>
        /// This function returns list printer was added in operating system
        /// </summary>
        /// <returns>List<string></returns>
        public override List<LogicalDevice> EnumDevices()
        {
            List<LogicalDevice> lstLogicalDevice = new List<LogicalDevice>();
            // The parameterless PrintServer targets the local print server. Only local queues and
            // printer connections are requested from it below.
            PrintServer prnServer = new PrintServer();

            //Get all others printers
            PrintQueueCollection queues = prnServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });

            //Get list dirvers supported SNMP
            DeviceUtilities.GetListDriversInfo();

            // Each queue is matched against the installed printer names by FullName, so only
            // printers present in both lists are examined. The work grows with the number of
            // queues times the number of installed printers.
            foreach (var queue in queues)
            {
                foreach (string name in PrinterSettings.InstalledPrinters)
                {
                    if (!queue.FullName.Equals(name))
                    {
                        continue;
                    }

                    // Each printer has its own try block, so a failure on one printer is logged
                    // and enumeration continues with the next.
                    try
                    {
                        Logger.WriteInfo(LogMessage.EnumDevices, name);

                        //Check whether printer is supported
                        DeviceType devType = DeviceType.NONE;
                        bool isSupport_JobMonitorPrt = false;
                        // The model-name check runs first. Only when it fails does
                        // CheckPrinterSupport run, and only that call can set
                        // isSupport_JobMonitorPrt. A printer accepted by the model-name check
                        // therefore always gets IsJobMonitor false.
                        bool isSupport = DeviceUtilities.CheckSupportPrinterByModelName(queue.QueueDriver.Name, ref devType);

                        if (!isSupport)
                        {
                            isSupport = DeviceUtilities.CheckPrinterSupport(queue.QueueDriver.Name, name, ref devType, out isSupport_JobMonitorPrt);
                        }

                        if (!isSupport)
                        {
                            // Unsupported printers are skipped silently, without any log entry
                            // beyond the EnumDevices info line.
                            continue;
                        }

                        //Gathers all to LogicalDev class
                        LogicalDevice logDev = CreateLogicalDevList(queue, name, devType, isSupport_JobMonitorPrt);

                        if (logDev != null)
                        {
                            //Set Informations for IP address board
                            string community = string.Empty;
                            int snmpVersion = -1;
                            // The community and SNMP version returned here are not used; the call
                            // runs for its effect on logDev.
                            new Connection_Net().SetTargerPrinter(logDev, out community, ref snmpVersion);

                            // The device is added only after SetTargerPrinter returns normally. If
                            // that call throws, the catch below logs the error and the printer is
                            // left out of the list.
                            lstLogicalDevice.Add(logDev);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex);
                    }
                }
            }

            if (queues != null)
            {
                // The queue collection is disposed before the server that produced it.
                queues.Dispose();
            }

            //Dispose print server, if not there has exception at line CompPreFuncAgt.CheckPrinterSupport
            if (prnServer != null)
            {
                prnServer.Dispose();
            }

            return lstLogicalDevice;
        }

        /// <summary>
        /// Function create LogicalDevice list from printer
        /// </summary>
        /// <param name="queue">A queue of printer</param>
        /// <returns>LogicalDevice</returns>
        public LogicalDevice CreateLogicalDevList(PrintQueue queue, string printerName, DocumentDevicePortalLibrary.Model.Device.DeviceType devType, bool isSupportedJobMon)
        {
            // Null input returns null instead of throwing. EnumDevices treats a null result as "do
            // not add".
            if (queue == null || printerName == null)
            {
                return null;
            }

            LogicalDevice logDev = new LogicalDevice();
            logDev.Devicetype = devType;
            logDev.Name = printerName;
            logDev.PortStr = queue.QueuePort.Name;
            logDev.DriverName = queue.QueueDriver.Name;
            // A name containing a backslash, as in the "\\server\printer" form of a printer
            // connection, marks the device as shared. This flag chooses the shared branches in
            // CheckAddressPrinter.
            logDev.IsShared = logDev.Name.Contains("\\");
            logDev.ServerName = queue.HostingPrintServer.Name;

            Logger.WriteInfo(LogMessage.IS_SHARED_PRINTER, logDev.Name, logDev.IsShared);

            // The printer name, not the driver name, is what FuncDiscovery later passes to the
            // native icon-path lookup.
            logDev.ModelNameGetIcon = printerName;

            PortInfo portInfo = CheckAddressPrinter(logDev.PortStr, printerName, logDev.IsShared);

            // Address resolution returns null on any failure. The fallback OTHER PortInfo carries
            // the raw port string, so Portinfo is never null after this method. An OTHER port type
            // also disables the icon cache key in GetIconSaved and FuncDiscovery.
            if (portInfo == null)
            {
                logDev.Portinfo = new PortInfo(PortType.OTHER, string.Empty, string.Empty, string.Empty, logDev.PortStr);
            }
            else
            {
                logDev.Portinfo = portInfo;
            }

            // No icon is attached here. Icons are fetched later through GetIcon.
            logDev.IconUri = null;
            logDev.IsJobMonitor = isSupportedJobMon;

            return logDev;
        }

        /// <summary>
        /// This function get port object from port string.
        /// </summary>
        /// <param name="portName">Port name</param>
        /// <param name="PrinterName">The is used if that printer is shared printer.</param>
        /// <returns>PortInfo</returns>
        [HandleProcessCorruptedStateExceptions]
        public static PortInfo CheckAddressPrinter(string portName, string PrinterName, bool isShare = false)
        {
            // Stays null unless a branch resolves an address, so every failure path, including
            // caught exceptions, returns null.
            PortInfo port = null;

            try
            {
                Logger.WriteInfo(LogMessage.CheckAddressPrinter, portName);

                // A null or empty port name returns null at once, and the caller then builds an
                // OTHER PortInfo.
                if (string.IsNullOrEmpty(portName))
                {
                    return port;
                }

                // The USB marker is tested before the WSD marker, so a port name containing both
                // is treated as USB. A USB PortInfo keeps the port name itself, because no address
                // lookup is done.
                if (portName.Contains(Constants.MODE_USB))
                {
                    port = new PortInfo(PortType.USB, string.Empty, string.Empty, portName, "");
                }
                else if (portName.Contains(Constants.MODE_WSD))
                {
                    // The shared buffer is cleared before the native call writes into it, so a
                    // failed lookup cannot return the previous printer's address.
                    ipAddressWSD.Clear();

                    if (!isShare)
                    {
                        // For a local WSD port, the two-step native lookup is tried first. The
                        // getIpAddress call below is used only when that lookup yields an empty
                        // string.
                        string strIPWsd = GetIPAddressFromWsdPortByAddresoDll(PrinterName, portName);
                        
                        if (!string.IsNullOrEmpty(strIPWsd))
                        {
                            port = CheckIpAddress(strIPWsd);
                        }
                        else
                        {
                            // Close call to get IP from WSD
                            bool isSucceed = NativeMethods.getIpAddress(portName, Constants.KEY_IPADDRESS, ipAddressWSD);
                            string strIp = ipAddressWSD.ToString();
                            Logger.WriteInfo(LogMessage.CheckAddressPrinter_1, isSucceed, strIp);

                            if (isSucceed)
                            {
                                port = CheckIpAddress(strIp);

                                // Records the last address that resolved for this port,
                                // overwriting any earlier one. The empty-map and missing-key
                                // branches both add an entry, so this block acts as a single
                                // dictionary assignment.
                                if (WsdHistory.Count == 0)
                                {
                                    WsdHistory.Add(portName, strIp);
                                }
                                else
                                {
                                    if (WsdHistory.ContainsKey(portName))
                                    {
                                        WsdHistory[portName] = strIp;
                                    }
                                    else
                                    {
                                        WsdHistory.Add(portName, strIp);
                                    }
                                }
                            }
                            else
                            {
                                //Check IP Address in history
                                if (WsdHistory.Count == 0)
                                {
                                    return port;
                                }

                                if (WsdHistory.ContainsKey(portName))
                                {
                                    string ipAddressInHis = WsdHistory[portName];
                                    port = CheckIpAddress(ipAddressInHis);
                                }
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            Logger.WriteInfo(LogMessage.UNC_SHARENAME_INPUT_ADDRESSO, PrinterName);
                            Logger.WriteInfo(LogMessage.PORT_STRING_INPUT_ADDRESSO, portName);

                            StringBuilder sb = new StringBuilder();
                            // A shared WSD printer is resolved from both the port string and the
                            // UNC printer name. The result goes through CheckIpAddress, so an
                            // empty or non-address string yields null.
                            NativeMethods.GetIPAddressFromPortAndPrinter(portName, PrinterName, sb);

                            string strIP = sb.ToString();

                            Logger.WriteInfo(LogMessage.PORT_STRING_OUTPUT_ADDRESSO, strIP);
                            port = CheckIpAddress(strIP);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteError(ex);
                        }
                    }
                }
                else
                {
                    if (!isShare)
                    {
                        // A non-shared standard port is looked up under the GET_PORT_FROM_REGISTRY
                        // key plus the port name. If that key does not exist, nothing is resolved
                        // and the method returns null.
                        RegistryKey lm = Registry.LocalMachine.OpenSubKey(Constants.GET_PORT_FROM_REGISTRY + portName, RegistryKeyPermissionCheck.Default, RegistryRights.QueryValues);

                        if (lm != null)
                        {
                            string hostname = (string)lm.GetValue(Constants.VALUE_HOSTNAME, string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);

                            string ipAddress = (string)lm.GetValue(Constants.VALUE_IPADDRESS, string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);

                            portName = !string.IsNullOrEmpty(hostname) ? hostname : ipAddress;

                            portName = GetAddressDhcp(portName);
                            Logger.WriteInfo("Port after ping DHCP: {0}", portName);

                            port = CheckIpAddress(portName);
                        }
                    }
                    else
                    {
                        try
                        {
                            Logger.WriteInfo(LogMessage.PORT_STRING_INPUT_ADDRESSO, portName);

                            StringBuilder sb = new StringBuilder();
                            // For a shared non-WSD printer only the port string is used. As in the
                            // other branches, the result is validated by CheckIpAddress.
                            Enum.ConnectionType connectionType = NativeMethods.GetIPAddressFromPort(portName, sb);
                            string strIP = sb.ToString();

                            Logger.WriteInfo(LogMessage.PORT_STRING_OUTPUT_ADDRESSO, strIP);
                            port = CheckIpAddress(strIP);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteError(ex);
                        }
                    }
                }
            }
            catch (AccessViolationException ex)
            {
                // The HandleProcessCorruptedStateExceptions attribute lets an access violation
                // raised inside the native address calls reach this catch on .NET Framework.
                // Without it the process would terminate, and with it the method logs and returns
                // null.
                Logger.WriteError(ex);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            return port;
        }

        /// <summary>
        /// Gets the IPaddress from WSD port and printer by addreso dll.
        /// </summary>
        /// <param name="portName">Name of the port.</param>
        /// <returns></returns>
        private static string GetIPAddressFromWsdPortByAddresoDll(string printerName, string portName)
        {
            // The lookup tries port plus printer name first, then port alone. A ConnectionType of
            // NONE marks a failed attempt. Both calls write into the same builder.
            try
            {
                Logger.WriteInfo(LogMessage.PORT_STRING_INPUT_ADDRESSO, printerName);
                Logger.WriteInfo(LogMessage.PORT_STRING_INPUT_ADDRESSO, portName);

                StringBuilder sb = new StringBuilder();

                //Fist get the IP address from port
                Enum.ConnectionType connectionType = NativeMethods.GetIPAddressFromPortAndPrinter(portName, printerName, sb);

                if (connectionType != Enum.ConnectionType.NONE)
                {
                    return sb.ToString();
                }

                //Get by print clusters service
                connectionType = NativeMethods.GetIPAddressFromPort(portName, sb);

                if (connectionType != Enum.ConnectionType.NONE)
                {
                    return sb.ToString();
                }

                // An empty string means both native attempts failed, and CheckAddressPrinter then
                // falls back to getIpAddress.
                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// This function gets IP address from DHCP.
        /// </summary>
        /// <param name="portName">Port string from registry</param>
        /// <returns>String IP address</returns>
        public static string GetAddressDhcp(string portName)
        {
            // Always returns a string and never throws. It returns the resolved address, or the
            // input unchanged when it cannot be resolved.
            try
            {
                IPAddress iPAddress;
                //System maybe get IP address already
                if (IPAddress.TryParse(portName, out iPAddress))
                {
                    return portName;
                }

                // Dns.GetHostEntry throws for an unknown host. The catch then returns the original
                // name, and CheckIpAddress turns that name into null.
                IPHostEntry hostEntry = Dns.GetHostEntry(portName);

                IPAddress[] addr = hostEntry.AddressList;
                // Only the first address returned by DNS is used. That address may be IPv6, in
                // which case CheckIpAddress produces an IPV6 PortInfo.
                string IPAddr = (addr.Count() > 0) ? addr[0].ToString() : string.Empty;

                return string.IsNullOrEmpty(IPAddr) ? portName : IPAddr;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return portName;
            }
        }

        /// <summary>
        /// This function checks whether printer port is USB or WSD or TCP.
        /// </summary>
        /// <param name="portAddress">Port name</param>
        /// <returns>PortInfo</returns>
        public static PortInfo CheckIpAddress(string portAddress)
        {
            // A string that is not an IP literal, such as a host name, makes IPAddress.Parse throw
            // a FormatException. That is logged as a warning and null is returned. Any other
            // exception, including the one for null input, also ends in null.
            try
            {
                Logger.WriteInfo(LogMessage.CheckIpAddress, portAddress);

                IPAddress iPAddress = IPAddress.Parse(portAddress);
                if (iPAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    // IPv4 addresses fill the second PortInfo argument and are typed TCP.
                    return new PortInfo(PortType.TCP, portAddress, string.Empty, string.Empty, "");
                }

                if (iPAddress.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    // A zone index is dropped before storing. For example, "fe80::1%12" becomes
                    // "fe80::1", placed in the third PortInfo argument.
                    if (portAddress.Contains("%"))
                    {
                        portAddress = portAddress.Remove(portAddress.LastIndexOf("%"));
                    }

                    return new PortInfo(PortType.IPV6, string.Empty, portAddress, string.Empty, "");
                }
            }
            catch (FormatException ex)
            {
                Logger.WriteWarning(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.WriteWarning(ex.Message);
                return null;
            }

            // Address families other than IPv4 and IPv6 also end here with null.
            return null;
        }

        /// <summary>
        /// Function gets printer icon
        /// </summary>
        /// <param name="printerName"></param>
        /// <returns></returns>
        public override object GetIcon(List<LogicalDevice> lstDev, DeviceFunction func)
        {
            BitmapImage iconImging = null;

            // The scanner function gets one fixed icon regardless of the devices passed in. Freeze
            // makes the bitmap read-only so it can be used from threads other than the one that
            // created it.
            if (func == DeviceFunction.SCANER)
            {
                iconImging = new BitmapImage(new Uri(OEMString.ICON_SCAN_FUNC_60x60));
                iconImging.Freeze();
                return iconImging;
            }

            foreach (LogicalDevice dev in lstDev)
            {
                // Fax and PC-fax devices never supply the icon.
                if (dev.Devicetype == DeviceType.FAX || dev.Devicetype == DeviceType.PC_FAX)
                {
                    continue;
                }

                // The search stops at the first device with an empty name. Because the loop exits
                // as soon as an icon is found, the value returned here is always null.
                if (string.IsNullOrEmpty(dev.Name))
                {
                    return iconImging;
                }

                //Get icon of printer by model name
                switch (VersionWindow.NameOS)
                {
                    // On these Windows versions the icon comes from the cached PNG first, then
                    // from a native icon-path lookup. All other versions only look for a PNG keyed
                    // by printer name.
                    case OS_SYSTEM.WINDOWS_VISTA:
                    case OS_SYSTEM.WINDOWS_SERVER_2008:
                    case OS_SYSTEM.WINDOWS_SERVER_2008_R2:
                    case OS_SYSTEM.WINDOWS_7:

                        iconImging = GetIconSaved(dev);

                        if (iconImging == null)
                        {
                            iconImging = FuncDiscovery(dev);
                        }

                        break;

                    default:
                        iconImging = EnumDeviceInterface(dev.Name);
                        break;
                }

                // The first device that yields an icon wins, and later devices in the list are not
                // examined.
                if (iconImging != null)
                {
                    break;
                }
            }

            return iconImging;
        }

        /// <summary>
        /// Gets the icon saved is saved.
        /// </summary>
        /// <param name="dev">The dev.</param>
        /// <returns></returns>
        private BitmapImage GetIconSaved(LogicalDevice dev)
        {
            BitmapImage iconImging = null;
            try
            {
                string pathSaveIcon = string.Empty;

                // The cache key is the driver name joined to Portinfo.ToString(), with characters
                // invalid in file names replaced by '_'. FuncDiscovery passes the same path when
                // it converts an icon. When the driver name is empty or the port is OTHER, the
                // path stays empty, File.Exists returns false, and null is returned.
                if (!string.IsNullOrEmpty(dev.DriverName) && dev.Portinfo != null && dev.Portinfo.Porttype != PortType.OTHER)
                {
                    string DriverName_IPaddress = Utilities.ReplaceSpecialCharacter(dev.DriverName + dev.Portinfo.ToString(), Path.GetInvalidFileNameChars(), '_');

                    pathSaveIcon = AppDataPath.GetIconPath(DriverName_IPaddress + ".png");
                }

                if (File.Exists(pathSaveIcon))
                {
                    Logger.WriteInfo(LogMessage.GetIconSaved);

                    iconImging = Utilities.ConvertBitmapImage(pathSaveIcon);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            return iconImging;
        }

        /// <summary>
        /// This function used for enumerating icon when user can not use addressO.
        /// </summary>
        /// <param name="logicalPrinterName">Name of printer</param>
        /// <returns>Bitmap icon</returns>
        static BitmapImage EnumDeviceInterface(string logicalPrinterName)
        {
            BitmapImage iconImagine = null;

            try
            {
                if (string.IsNullOrEmpty(logicalPrinterName))
                {
                    return iconImagine;
                }

                // Unlike GetIconSaved, the key here is the printer name alone. This method only
                // reads an existing file and never creates one.
                string fileName = Utilities.ReplaceSpecialCharacter(logicalPrinterName, Path.GetInvalidFileNameChars(), '_');
                string iconPath = AppDataPath.GetIconPath(fileName + ".png");
                Logger.WriteInfo(LogMessage.EnumDeviceInterface, logicalPrinterName);

                if (File.Exists(iconPath))
                {
                    Logger.WriteInfo(LogMessage.EnumDeviceInterface_1);
                    iconImagine = Utilities.ConvertBitmapImage(iconPath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            return iconImagine;
        }

        /// <summary>
        /// Function gets printer icon
        /// </summary>
        /// <param name="printerName"></param>
        /// <returns></returns>
        private static BitmapImage FuncDiscovery(LogicalDevice dev)
        {
            BitmapImage iconImagine = null;
            try
            {
                string modelName = dev.ModelNameGetIcon;
                string pathSaveIcon = string.Empty;

                //Icon of sucessful printer
                if (!string.IsNullOrEmpty(dev.DriverName) && dev.Portinfo != null && dev.Portinfo.Porttype != PortType.OTHER)
                {
                    string DriverName_IPaddress = Utilities.ReplaceSpecialCharacter(dev.DriverName + dev.Portinfo.ToString(), Path.GetInvalidFileNameChars(), '_');

                    pathSaveIcon = AppDataPath.GetIconPath(DriverName_IPaddress + ".png");
                }

                bool isSuccess = false;
                iconPath.Clear();
                // The lookup is keyed by ModelNameGetIcon, which CreateLogicalDevList sets to the
                // printer name. The result is written into the shared iconPath buffer.
                isSuccess = NativeMethods.getIconPath(modelName, Constants.KEY_ICONPATH, iconPath);

                string strLocalPath = iconPath.ToString();
                Logger.WriteInfo(LogMessage.FuncDiscovery, modelName, isSuccess, strLocalPath);

                if (isSuccess)
                {
                    // A path without ".dll" is treated as an icon file to load directly. A DLL
                    // path is expected in the "file.dll,id" resource form described below.
                    if (!strLocalPath.Contains(".dll"))
                    {
                        iconImagine = Utilities.GetIconFromFile(iconPath.ToString(), pathSaveIcon);
                    }
                    else
                    {
                        //File path contains PersistInformation.dll,-2001
                        //icon name:  2001
                        //dll path: PersistInformation.dll
                        string[] arrTemp = new string[0];

                        //trim-2001 from string
                        if (strLocalPath.Contains(","))
                        {
                            arrTemp = strLocalPath.Split(',');
                        }

                        // Exactly two comma-separated parts are required. A path with no comma, or
                        // with extra commas, yields no icon. The identifier part is passed on as
                        // written, including any leading minus sign.
                        if (arrTemp.Length == 2)
                        {
                            System.Drawing.Bitmap output = Utilities.ExtractImage(arrTemp[0], arrTemp[1]);
                            iconImagine = Utilities.ConvertBitmapToBitmapImage(output, pathSaveIcon);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            return iconImagine;
        }

        /// <summary>
        /// Gets the type of the print.
        /// </summary>
        /// <param name="enumPrinter">The enum printer.</param>
        /// <returns></returns>
        public override string GetDeviceFunction(DeviceFunction enumDev)
        {
            string printerType = string.Empty;
            // Function values without a case, and any unrecognised value, return an empty string.
            switch (enumDev)
            {
                case DeviceFunction.SCANER:
                    printerType = Resources.UID_DEVICE_SCANNER;
                    break;

                case DeviceFunction.PRINTER:
                    printerType = Resources.UID_DEVICE_PRINTER;
                    break;

                case DeviceFunction.MFP:
                    printerType = Resources.UID_DEVICE_MFP;
                    break;
            }

            return printerType;
        }

        /// <summary>
        /// This funciton gets a list printer of workstation.
        /// Support for icon OEMConnect
        /// </summary>
        /// <returns>List<string></returns>
        public override List<string> GetListPrinter()
        {
            // Returns every installed printer name in system order, without the support filtering
            // done by EnumDevices.
            List<string> lstPrinters = new List<string>();

            foreach (var printer in PrinterSettings.InstalledPrinters)
            {
                if (printer != null)
                {
                    lstPrinters.Add(printer.ToString());
                }
            }

            return lstPrinters;
        }

        /// <summary>
        /// Reads the Location text of the queue from the server recorded on the device. A missing
        /// queue, an unreachable server or a null device is logged, and an empty string is
        /// returned.
        /// </summary>
        public override string GetLocation(LogicalDevice dev)
        {
            string location = string.Empty;

            try
            {
                PrintServer printserver = new PrintServer(dev.ServerName);
                PrintQueue printqueue = printserver.GetPrintQueue(dev.Name);
                location = printqueue.Location;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            return location;
        }

        public override bool CheckSupportPrinter(string logicalPrinterName)
        {
            // Support is decided by the USB connection object for any printer name. That object is
            // created on first use through the Connection_Usb property.
            return Connection_Usb.CheckSupportPrinter(logicalPrinterName);
        }
    }
}
