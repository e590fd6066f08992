/*
 * Scan manager whose scanner list and IDs come from DummyMethod and DummyData.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using System.Threading.Tasks;

namespace PrintScanHub.Controller.Device
{
    public class ScanCtrl_Dummy : ScanManagerBase
    {
        /// <summary>
        /// checkRm is ignored. If enumeration throws, the error is logged and whatever result holds
        /// at that point is still returned.
        /// </summary>
        public override List<LogicalDevice> EnumDevices(bool checkRm = false)
        {
            List<LogicalDevice> result = new List<LogicalDevice>();
            try
            {
                DummyMethod.EnumScanner(ref result);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            return result;
        }

        /// <summary>
        /// Gathers the DeviceID of every scanner across all dummy devices, keeping duplicates.
        /// </summary>
        public override List<string> GetListScanner()
        {
            List<string> listScanner = new List<string>();
            foreach (var item in DummyData.Instance.ListDummyDevice)
            {
                foreach (var scanner in item.ListScanner)
                {
                    listScanner.Add(scanner.DeviceID);
                }
            }
            return listScanner;
        }

        /// <summary>
        /// Completes with true on a thread-pool task for any deviceID.
        /// </summary>
        public override async Task<bool> CheckRemoveDriver(string deviceID)
        {
            return await Task.Run(() =>
            {
                return true;
            });
        }
    }
}
