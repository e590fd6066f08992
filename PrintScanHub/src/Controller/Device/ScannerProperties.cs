/*
 * Carries one scanner's descriptive strings. ScannerCtrl fills them in field order from a
 * delimited native device entry and then uses them to build a WSD or non-WSD logical device.
 */
namespace PrintScanHub.Controller.Device
{
  public class ScannerProperties
  {
    public string DeviceID { get; set; }
    public string ScannerIconName { get; set; }
    public string Manufacturer { get; set; }
    public string ModelName { get; set; }
    public string DeviceManufacturer { get; set; }
    public string ConnectType { get; set; }
    public string IpAddress { get; set; }
    public string ScanToPCType { get; set; }
    public string PortName { get; set; }
    public string FriendlyName { get; set; }
    public string PrinterModel { get; set; }
  }
}
