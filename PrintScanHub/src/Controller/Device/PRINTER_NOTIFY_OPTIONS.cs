using System;
using System.Runtime.InteropServices;

namespace PrintScanHub.Controller.Device
{
    /// <summary>
    /// PRINTER_NOTIFY_OPTIONS of winspool (the fields that FindFirstPrinterChangeNotification reads).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class PRINTER_NOTIFY_OPTIONS
    {
        public int dwVersion = 2;
        public int dwFlags;
        public int Count;
        public IntPtr lpTypes;
    }
}
