using System.Collections.Generic;
using DocumentDevicePortalLibrary.Entities;

namespace PrintScanHub
{
    /// <summary>
    /// Values of the device area: printer ports, SNMP device families and job lists.
    /// </summary>
    public static partial class Constants
    {
        #region Device families

        /// <summary>
        /// Devices that answer as OB devices (their identification OIDs) are handled.
        /// </summary>
        public static readonly bool bIsSupportOB = true;

        /// <summary>
        /// Devices that answer as NB devices are handled.
        /// </summary>
        public static readonly bool bIsSupportNB = true;

        /// <summary>
        /// The eco level of finished jobs is worked out and shown.
        /// </summary>
        public static readonly bool bIsSupportEcoLevelOB = true;

        #endregion

        #region Ports

        /// <summary>
        /// Marks a USB port name (USB001, ...).
        /// </summary>
        public const string MODE_USB = "USB";

        /// <summary>
        /// Marks a Web Services for Devices port name (WSD-...).
        /// </summary>
        public const string MODE_WSD = "WSD";

        /// <summary>
        /// Property asked of WIA.dll's getIpAddress for a WSD port.
        /// </summary>
        public const string KEY_IPADDRESS = "IPAddress";

        /// <summary>
        /// Property asked of WIA.dll's getIconPath for a printer model.
        /// </summary>
        public const string KEY_ICONPATH = "IconPath";

        /// <summary>
        /// HKLM key of the Standard TCP/IP port monitor's ports; the port name follows.
        /// </summary>
        public const string GET_PORT_FROM_REGISTRY = @"SYSTEM\CurrentControlSet\Control\Print\Monitors\Standard TCP/IP Port\Ports\";

        /// <summary>
        /// Registry values of a Standard TCP/IP port.
        /// </summary>
        public const string VALUE_HOSTNAME = "HostName";
        public const string VALUE_IPADDRESS = "IPAddress";

        #endregion

        #region Print jobs and supplies

        /// <summary>
        /// The eco level of a job not rated yet (the same text as the library's PrintJob).
        /// </summary>
        public const string VALUE_ECO_LEVEL_UNKNOWN = PrintJob.VALUE_ECO_LEVEL_UNKNOWN;

        /// <summary>
        /// hrDeviceIndex suffixes (".N") of the printer, the host system and its history, in the
        /// order the job name is looked up.
        /// </summary>
        public const string HR_DEVICEINDEX_PRINTER = ".1";
        public const string HR_DEVICEINDEX_HOSTSYSTEM = ".2";
        public const string HR_DEVICEINDEX_XCM_HR_DEVICEHOSTSYSTEMHISTORY = ".3";

        /// <summary>
        /// Supply colours shown as toner rows (lower case).
        /// </summary>
        public static readonly List<string> ListSuppliesColor = new List<string>() { "black", "cyan", "magenta", "yellow", "unknown", "other" };

        #endregion
    }
}
