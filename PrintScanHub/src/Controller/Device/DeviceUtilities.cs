using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;
using Microsoft.Win32;
using PrintScanHub.Common;
using PrintScanHub.OEM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace PrintScanHub.Controller.Device
{
    /// <summary>
    /// Decides which installed printers and scanners the program handles: printer drivers of the
    /// model list, or drivers of this maker (DEVICE_MANUFACTURER) whose discovery interface is
    /// DDMIfName; scanners whose driver is of this maker.
    /// </summary>
    public static class DeviceUtilities
    {
        #region Fields

        /// <summary>
        /// DRIVER_INFO_6 of winspool, up to the manufacturer name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DRIVER_INFO_6
        {
            public uint cVersion;
            public string pName;
            public string pEnvironment;
            public string pDriverPath;
            public string pDataFile;
            public string pConfigFile;
            public string pHelpFile;
            public IntPtr pDependentFiles;
            public string pMonitorName;
            public string pDefaultDataType;
            public IntPtr pszzPreviousNames;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftDriverDate;
            public ulong dwlDriverVersion;
            public string pszMfgName;
            public string pszOEMUrl;
            public string pszHardwareID;
            public string pszProvider;
        }

        /// <summary>
        /// Names of the installed printer drivers of this maker, read by GetListDriversInfo.
        /// </summary>
        private static List<string> m_ListDrivers = new List<string>();

        #endregion

        #region Method

        /// <summary>
        /// Reads the installed printer drivers and keeps those of this maker.
        /// </summary>
        public static void GetListDriversInfo()
        {
            List<string> drivers = new List<string>();
            IntPtr buffer = IntPtr.Zero;
            try
            {
                uint needed = 0;
                uint returned = 0;
                NativeMethods.EnumPrinterDrivers(null, null, 6, IntPtr.Zero, 0, ref needed, ref returned);
                if (needed > 0)
                {
                    buffer = Marshal.AllocHGlobal((int)needed);
                    if (NativeMethods.EnumPrinterDrivers(null, null, 6, buffer, needed, ref needed, ref returned))
                    {
                        int size = Marshal.SizeOf(typeof(DRIVER_INFO_6));
                        for (int i = 0; i < returned; i++)
                        {
                            DRIVER_INFO_6 info = (DRIVER_INFO_6)Marshal.PtrToStructure(buffer + i * size, typeof(DRIVER_INFO_6));
                            if (!string.IsNullOrEmpty(info.pszMfgName) && info.pszMfgName.IndexOf(OEMString.DEVICE_MANUFACTURER, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                drivers.Add(info.pName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            m_ListDrivers = drivers;
        }

        /// <summary>
        /// Whether the driver is one of the model list; devType is set to its type.
        /// </summary>
        public static bool CheckSupportPrinterByModelName(string driverName, ref DeviceType devType)
        {
            PrinterModel model = IndividualDeviceModels.GetTargetPrinterModelList().FirstOrDefault(m => m.ModelName.Equals(driverName));
            if (model == null)
            {
                return false;
            }

            devType = model.Type;
            return true;
        }

        /// <summary>
        /// Whether the driver of printerName is a driver of this maker with its discovery
        /// interface; devType is set from the driver's type, and isSupportJobMonitor tells whether
        /// the driver gives job information.
        /// </summary>
        public static bool CheckPrinterSupport(string driverName, string printerName, ref DeviceType devType, out bool isSupportJobMonitor)
        {
            isSupportJobMonitor = false;
            try
            {
                if (!m_ListDrivers.Contains(driverName))
                {
                    return false;
                }

                string[] driver = new string[] { driverName };
                UIntPtr version = UIntPtr.Zero;
                StringBuilder dllName = new StringBuilder(260);
                if (!NativeMethods.APIGetDriverInfoDDMIF(driver, ref version, dllName, IntPtr.Zero) ||
                    !dllName.ToString().Equals(OEMString.DDMIfName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                StringBuilder type = new StringBuilder(260);
                DeviceType driverType;
                if (NativeMethods.APIGetDriverTypePrinterDriverData(driver, dllName, type, type.Capacity) &&
                    System.Enum.TryParse(type.ToString(), true, out driverType))
                {
                    devType = driverType;
                }

                uint jobMonitor = 0;
                StringBuilder info = new StringBuilder(260);
                isSupportJobMonitor = NativeMethods.APIGetDriverInfoPrinterDriverData(driver, ref jobMonitor, info) && jobMonitor != 0;
                Logger.WriteInfo("CheckPrinterSupport: {0}, {1}, {2}", printerName, devType, isSupportJobMonitor);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Whether the WIA scanner deviceID ("{class}\NNNN") has a driver of this maker.
        /// </summary>
        public static bool CheckScannerSupport(string deviceID)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\" + deviceID))
                {
                    string provider = (key == null) ? null : key.GetValue("ProviderName") as string;
                    return !string.IsNullOrEmpty(provider) && provider.IndexOf(OEMString.DEVICE_MANUFACTURER, StringComparison.OrdinalIgnoreCase) >= 0;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        #endregion
    }
}
