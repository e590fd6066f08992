using DocumentDevicePortalLibrary.Common;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// Controls access to PrintManager 
    /// </summary>
    public abstract class LogicalDeviceAccess
    {
        /// <summary>
        /// Collect the devices available to the system
        /// </summary>
        /// <returns></returns>
        public abstract List<LogicalDevice> EnumDevices();
    }

    /// <summary>
    /// Controls access to PrintManager for printers
    /// </summary>
    public class LogicalDeviceAccess_Printer : LogicalDeviceAccess
    {
        /// <summary>
        /// Collect the devices available to the system
        /// </summary>
        /// <returns>List of printer devices on the system.  List item sort should be the same as Windows UI printer list</returns>
        public override List<LogicalDevice> EnumDevices()
        {
            if (PrintManager != null)
            {
                // The list comes straight from the print manager, with no copy or re-sort here, so
                // its order is whatever that manager returns.
                return PrintManager.EnumDevices();
            }
            // Callers must handle null, which the parameterless constructor always produces since
            // it leaves PrintManager unset.
            return null;
        }

        private IPrintManager PrintManager { get; }

        public LogicalDeviceAccess_Printer(IPrintManager printManager)
        {
            PrintManager = printManager;
        }

        public LogicalDeviceAccess_Printer() { }
    }

    /// <summary>
    /// Controls access to ScanManager for scanners
    /// </summary>
    public class LogicalDeviceAccess_Scanner : LogicalDeviceAccess
    {
        /// <summary>
        /// Collect the devices available to the system
        /// </summary>
        /// <returns>List of scanner devices on the system.  List item sort should be the same as Windows UI scanner list</returns>
        public override List<LogicalDevice> EnumDevices()
        {
            if (ScanManager != null)
            {
                // The false argument is passed on to the scan manager unchanged; its meaning is
                // defined by IScanManager.
                return ScanManager.EnumDevices(false);
            }

            // Null rather than an empty list when no scan manager was supplied, as with the
            // parameterless constructor.
            return null;
        }

        private IScanManager ScanManager { get; }

        public LogicalDeviceAccess_Scanner(IScanManager scanManager)
        {
            ScanManager = scanManager;
        }

        public LogicalDeviceAccess_Scanner() { }
    }
}
