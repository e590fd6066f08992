/*
 * Kinds of device function; SCANER and Scanner share the value of SCAN, and Printer shares the
 * value of PRINTER.
 */
namespace DocumentDevicePortalLibrary.Model.Device
{
    public enum DeviceFunction { SCAN, PRINTER, MFP,NONE, SCANER = SCAN, Scanner = SCAN, Printer = PRINTER }
}
