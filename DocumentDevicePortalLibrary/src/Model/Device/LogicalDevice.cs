using DocumentDevicePortalLibrary.Common;
using System;

namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// A hardware interface, used for spooling the data to. Implemented by Printer and Scanner  
    /// </summary>
    public class LogicalDevice : IComparable
    {
        /// <summary>
        /// Name of the device
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// URI of device icon image
        /// </summary>
        public string IconUri { get; set; }

        /// <summary>
        /// Printing port of the device
        /// </summary>
        public PortInfo Portinfo { get; set; }

        /// <summary>
        /// Printer type of the device
        /// Printer or scanner
        /// </summary>
        public DeviceType Devicetype { get; set; }

        /// <summary>
        /// Device unique ID
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Name of printer driver that was used to install printer
        /// </summary>
        public string DriverName { get; set; }

        /// <summary>
        /// Name of port that was used to install printer (NOT logical device name).
        /// </summary>
        public string PortStr { get; set; }

        /// <summary>
        /// Printer system name.    IP Address, Device Name
        /// </summary>
        public string sysName { get; set; }

        /// <summary>
        /// Scan to PC status
        /// </summary>
        public string ScanToPc { get; set; }

        /// <summary>
        /// Contains the Model Name for Image button adjust code
        /// Move Label plus this value for image Uri for OEMArea print buttons
        /// </summary>
        public string ModelForScan { get; set; }

        /// <summary>
        /// Printer Is supporting job monitoring
        /// </summary>
        public bool IsJobMonitor { get; set; }

        /// <summary>
        /// Contains the Model Name for Image button adjust code
        /// Move Label plus this value for image Uri
        /// </summary>
        public string ModelNameGetIcon = string.Empty;


        /// <summary>
        /// Server name / network print que
        /// </summary>
        public string ServerName = string.Empty;

        /// <summary>
        /// SNMP Version to query.
        /// </summary>
        public int VersionSNMP { get; set; }

        /// <summary>
        /// Define if device is shared or not
        /// </summary>
        public bool IsShared = false;

        public AccessDeviceType AccessDeviceType { get; set; }

        /// <summary>
        /// LogicalDevice constructor
        /// </summary>
        public LogicalDevice() { VersionSNMP = 0; }

        /// <summary>
        /// Optional string arguments default to empty rather than null; DriverName, PortStr,
        /// sysName and ServerName stay unset by this constructor.
        /// </summary>
        public LogicalDevice(DeviceType type, string name, string iconUri, PortInfo portInfo, string deviceID = "", string scanToPc = "", string modelForScan = "")
        {
            this.Devicetype = type;
            this.Name = name;
            this.IconUri = iconUri;
            this.Portinfo = portInfo;
            this.DeviceId = deviceID;
            this.ScanToPc = scanToPc;
            this.ModelForScan = modelForScan;
            VersionSNMP = 0;
        }

        /// <summary>
        /// Returns device category as scan or print
        /// </summary>
        /// <returns></returns>
        public string GetDeviceCategory()
        {
            // Only Scan and WSDScan count as scanners; every other type, including any added
            // later, reports as a printer.
            if (Devicetype.Equals(DeviceType.Scan) || Devicetype.Equals(DeviceType.WSDScan))
            {
                return "SCANNER";
            }
            else
            {
                return "PRINTER";
            }
        }

        public bool EqualsPortInfo(LogicalDevice input)
        {
            // Returns false when either side has no port, even when both are the same instance,
            // because the null checks run before the reference check.
            if (input == null) { return false; }
            if (input.Portinfo == null) { return false; }
            if (this.Portinfo == null) { return false; }
            if (this == input) { return true; }
            return Portinfo.EqualsPort(input.Portinfo);
        }

        public int CompareTo(object obj)
        {
            LogicalDevice logicDevice1 = this;
            LogicalDevice logicDevice2 = obj as LogicalDevice;

            // A null or non-LogicalDevice argument compares as equal, so mixed lists sort without
            // throwing but such items keep no defined position.
            if (logicDevice2 == null) { return 0; }
            
            // Order follows the numeric values of DeviceType, so types sort before names.
            // Subtracting enum values cannot overflow for small enum ranges, but the sign only
            // reflects declaration order, not any display order.
            int rc = logicDevice1.Devicetype - logicDevice2.Devicetype;

            if (0 == rc)
            {
                // Ordinal comparison is case-sensitive and culture-independent, so "b" sorts after
                // "Z". A null Name sorts before any non-null name.
                rc = String.CompareOrdinal(logicDevice1.Name, logicDevice2.Name);
            }
            return rc;
        }
    }
}
