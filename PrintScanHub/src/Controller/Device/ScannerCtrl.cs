/*
 * Finds scanners through native functions and converts them into LogicalDevice objects.
 * EnumDevices asks for the device count and fetches one delimited string describing all devices,
 * then splits it per device. In collecting mode it stores the raw entries in lstDeviceRemove.
 * Otherwise it parses each entry into ScannerProperties and builds a WSD or non-WSD device from
 * it. CheckRemoveDriver and GetListScanner run the collecting mode and then read lstDeviceRemove,
 * so they depend on EnumDevices refilling that field first. The native session is released after
 * each enumeration, including failed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using PrintScanHub.Common;
using PrintScanHub.OEM;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;


namespace PrintScanHub.Controller.Device
{
  public class ScannerCtrl : ScanManagerBase
  {
    /// <summary>
    /// Every EnumDevices call resets this list, and only collecting mode fills it, so a parsing
    /// call leaves it empty.
    /// </summary>
    private List<string> lstDeviceRemove;

    /// <summary>
    /// The attribute lets the AccessViolationException handler below catch faults raised in native
    /// code, which the runtime would otherwise not deliver to a managed catch block.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    public override List<DocumentDevicePortalLibrary.Model.Device.LogicalDevice> EnumDevices(bool isRemoveDevice = false)
    {
      lstDeviceRemove = new List<string>();
      List<DocumentDevicePortalLibrary.Model.Device.LogicalDevice> lstLogicalDevice = new List<DocumentDevicePortalLibrary.Model.Device.LogicalDevice>();
      try
      {
        string strDevicesInfo = string.Empty;
        int deviceCount = 0;
        bool result = NativeMethods.WiaGetNumDevices(ref deviceCount, false);
        // A failed count or zero devices returns an empty list, and the finally block still
        // releases the native session.
        if (!result || deviceCount == 0)
        {
          Logger.WriteInfo(LogMessage.RESULT_WIA_GET_NUM_DEVICE);
          return lstLogicalDevice;
        }
        Logger.WriteInfo(LogMessage.WIA_GET_NUM_DEVICE_COUNT, deviceCount);

        // The buffer starts at 1024 characters per device, so 3 devices give 3072. The result
        // holds all devices separated by Constants.starSplit.
        StringBuilder sb = new StringBuilder(deviceCount * 1024);
        result = NativeMethods.EnumerateDevices(sb, isRemoveDevice, deviceCount);
        if (!result || string.IsNullOrEmpty(sb.ToString()))
        {
          Logger.WriteInfo(LogMessage.RESULT_WIA_ENUMERATE_DEVICE);
          return lstLogicalDevice;
        }

        strDevicesInfo = sb.ToString();
        string[] lstDevice = strDevicesInfo.Split(Constants.starSplit);

        // In collecting mode each entry is only trimmed and stored as is, with no field parsing.
        if (isRemoveDevice)
        {
          foreach (string device in lstDevice)
          {
            lstDeviceRemove.Add(device.Trim());
          }
        }
        else
        {
          lstLogicalDevice = GetScannerProperties(lstDevice);
        }
      }
      catch (AccessViolationException ex)
      {
        Logger.WriteError(ex);
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
      }
      finally
      {
        NativeMethods.Release();
      }

      return lstLogicalDevice;
    }

    /// <summary>
    /// Check driver of removed device 
    /// </summary>
    /// <param name="deviceID">deviceID of removed device</param>
    /// <returns>true: the scanner is still installed (its DeviceID is listed in remove mode).</returns>
    public override async Task<bool> CheckRemoveDriver(string deviceID)
    {
      // Runs the enumeration on a thread-pool thread and returns true when any non-empty entry
      // equals deviceID exactly, with case counting.
      return await Task.Run(() =>
      {
        EnumDevices(true);
        foreach (string id in lstDeviceRemove)
        {
          if (!string.IsNullOrEmpty(id) && id.Equals(deviceID))
          {
            return true;
          }
        }
        return false;
      });
    }

    /// <summary>
    /// create a scanner properties from a string
    /// </summary>
    /// <param name="deviceInfo">a string contains device info</param>
    /// <returns>a scanner object</returns>
    private ScannerProperties GetPropertiesFromScanner(string deviceInfo)
    {
      ScannerProperties scannerProperties = new ScannerProperties();
      try
      {
        string[] arrInfo = deviceInfo.Split(Constants.endSplit);
        if (arrInfo.Length < 11)
        {
          return null;
        }
        scannerProperties.DeviceID = arrInfo[0];
        scannerProperties.ScannerIconName = arrInfo[1];
        scannerProperties.Manufacturer = arrInfo[2];
        scannerProperties.ModelName = arrInfo[3];
        scannerProperties.DeviceManufacturer = arrInfo[4];
        scannerProperties.ConnectType = arrInfo[5]; //Get Scanner Type
        scannerProperties.IpAddress = arrInfo[6];
        scannerProperties.ScanToPCType = arrInfo[7];
        scannerProperties.PortName = arrInfo[8];
        scannerProperties.FriendlyName = arrInfo[9];
        scannerProperties.PrinterModel = arrInfo[10];
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        return null;
      }
      return scannerProperties;
    }

    /// <summary>
    /// create logicalScanner
    /// </summary>
    /// <param name="scannerProperties"></param>
    /// <returns></returns>
    private LogicalDevice CreateLogicalDeviceWSD(ScannerProperties scannerProperties)
    {
      try
      {
        // Only the two device-manufacturer strings tested below yield a device. Any other value,
        // or an empty one, returns null and the scanner is dropped.
        if (!string.IsNullOrEmpty(scannerProperties.DeviceManufacturer))
        {
          if (scannerProperties.DeviceManufacturer.Equals("DRAVONOR")
              || scannerProperties.DeviceManufacturer.Equals("BRILANIX OBREFEN"))
          {
            StringBuilder sb = new StringBuilder(512);
            // The IP address is read from the port's settings under Constants.KEY_IPADDRESS and
            // checked by PrinterCtrl.CheckIpAddress. The device is named by FriendlyName, carries
            // ModelName and has no scan-to-PC type.
            bool result = NativeMethods.getIpAddress(scannerProperties.PortName, Constants.KEY_IPADDRESS, sb);
            string ipAddressInPort = sb.ToString();
            PortInfo portInfo = PrinterCtrl.CheckIpAddress(ipAddressInPort);
            LogicalDevice logicalScanDev = new LogicalDevice(DocumentDevicePortalLibrary.Model.Device.DeviceType.WSDScanner, scannerProperties.FriendlyName, null, portInfo, scannerProperties.DeviceID, string.Empty, scannerProperties.ModelName);
            return logicalScanDev;
          }
        }
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
      }
      return null;
    }

    /// <summary>
    /// create noneWSD logicalScanner
    /// </summary>
    /// <param name="scannerProperties"></param>
    /// <returns></returns>
    private LogicalDevice CreateLogicalDeviceNoneWSD(ScannerProperties scannerProperties)
    {
      try
      {
        PortInfo portInfo = null;
        // Connection type is compared case-insensitively: "net" builds the port from IpAddress,
        // "usb" a USB port, and anything else an OTHER port. A null ConnectType throws, is logged
        // and returns null.
        switch (scannerProperties.ConnectType.ToUpperInvariant())
        {
          case "NET": portInfo = PrinterCtrl.CheckIpAddress(scannerProperties.IpAddress); break;
          case "USB": portInfo = new PortInfo(PortType.USB, string.Empty, string.Empty, string.Empty, ""); break; //USB
          default: portInfo = new PortInfo(PortType.OTHER, string.Empty, string.Empty, string.Empty, ""); break;  //LPT(NONE), OTHER
        }

        string ScanToPCType = scannerProperties.ScanToPCType;
        // When the manufacturer contains the configured OEM manufacturer text, the scan-to-PC type
        // is cleared before the device is built. An empty OEM text turns this check off.
        if (!string.IsNullOrEmpty(OEMString.MANUFACTURER_FX) && !string.IsNullOrEmpty(scannerProperties.Manufacturer) && scannerProperties.Manufacturer.Contains(OEMString.MANUFACTURER_FX))
        {
          ScanToPCType = "";
        }
        // Unlike the WSD path, the device is named by ScannerIconName and carries PrinterModel.
        LogicalDevice logicalScanDev = new LogicalDevice(DocumentDevicePortalLibrary.Model.Device.DeviceType.None, scannerProperties.ScannerIconName, null, portInfo, scannerProperties.DeviceID, ScanToPCType, scannerProperties.PrinterModel);
        return logicalScanDev;
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
      }
      return null;
    }

    /// <summary>
    /// Each entry is handled in its own try, so a bad entry is logged and skipped without stopping
    /// the rest.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    private List<LogicalDevice> GetScannerProperties(string[] devicesInfo)
    {
      List<LogicalDevice> logicalScanDevs = new List<LogicalDevice>();
      foreach (string deviceInfo in devicesInfo)
      {
        try
        {
          if (string.IsNullOrEmpty(deviceInfo.ToString()))
          {
            continue;
          }
          Logger.WriteInfo(LogMessage.GetScannerProperties, deviceInfo);
          ScannerProperties scannerProperties = GetPropertiesFromScanner(deviceInfo.ToString());
          if (scannerProperties == null)
          {
            continue;
          }

          // Entries whose Manufacturer is exactly "Microsoft" take the WSD path and need a
          // FriendlyName. Other entries are kept only when DeviceUtilities.CheckScannerSupport
          // accepts the DeviceID and ScannerIconName is present.
          if (!string.IsNullOrEmpty(scannerProperties.Manufacturer) && scannerProperties.Manufacturer.Equals("Microsoft"))//WSD scaner
          {
            if (string.IsNullOrEmpty(scannerProperties.FriendlyName))
            {
              continue;
            }
            Logger.WriteInfo("Start create logicalScanDevWSD : {0}", scannerProperties.FriendlyName);
            var logicalScanner = CreateLogicalDeviceWSD(scannerProperties);
            if (logicalScanner != null)
            {
              logicalScanDevs.Add(logicalScanner);
              Logger.WriteInfo("End create logicalScanDevWSD : {0}", scannerProperties.FriendlyName);
            }
          }
          else if (!string.IsNullOrEmpty(scannerProperties.DeviceID) && DeviceUtilities.CheckScannerSupport(scannerProperties.DeviceID))//None Bi scanner
          {
            if (string.IsNullOrEmpty(scannerProperties.ScannerIconName))
            {
              continue;
            }
            Logger.WriteInfo("Start create logicalScanDev : {0}", scannerProperties.ScannerIconName);
            var logicalScanner = CreateLogicalDeviceNoneWSD(scannerProperties);
            if (logicalScanner != null)
            {
              logicalScanDevs.Add(logicalScanner);
              Logger.WriteInfo("End create logicalScanDev : {0}", scannerProperties.ScannerIconName);
            }
          }
        }
        catch (AccessViolationException ex)
        {
          Logger.WriteError(ex);
        }
        catch (System.Exception ex)
        {
          Logger.WriteError(ex);
        }
      }

      return logicalScanDevs;
    }

    /// <summary>
    /// Returns the list the collecting call just built. A later EnumDevices call assigns a new list
    /// rather than changing this one.
    /// </summary>
    public override List<string> GetListScanner()
    {
      EnumDevices(true);
      return lstDeviceRemove;
    }
  }
}
