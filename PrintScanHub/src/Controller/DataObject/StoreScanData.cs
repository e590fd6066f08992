/*
 * Keeps scan state in one object: a backup of the scanned page, the available scanner settings and
 * the one in use, and the device ID that decides the connection kind.
 */
using System.Collections.Generic;
using PrintScanHub.View;
using DocumentDevicePortalLibrary.Model.PullScan;

namespace PrintScanHub.Controller.DataObject
{
  public class StoreScanData
  {
    #region Properties
    public Scan PageScanBackup { get; set; }
    public List<ScanSettings> ListScannerSettings { get; set; }
    public ScanSettings CurrentScanSettings { get; set; }
    public string PhysicalDeviceID { get; set; }
    /// <summary>
    /// True whenever PhysicalDeviceID is null or empty. Any non-empty ID, such as "abc", makes it
    /// false.
    /// </summary>
    public bool IsScanUSBType
    {
      get
      {
        if (!string.IsNullOrEmpty(PhysicalDeviceID))
        {
          return false;
        }
        return true;
      }
    }
    #endregion

    /// <summary>
    /// Constructor StoreScanData
    /// </summary>
    public StoreScanData()
    {
      ListScannerSettings = new List<ScanSettings>();
      CurrentScanSettings = null;
    }
  }
}
