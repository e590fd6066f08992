/*
 * Exposes three scanner device calls from NativeMethods as public static methods, passing every
 * argument and the result through unchanged.
 */
#region

using System.Text;

#endregion

namespace PrintScanHub.Common
{
    public class WrapperAPI
    {
        public static bool WiaGetNumDevices(ref int iDeviceNum, bool bOSPlatform)
        {
            return NativeMethods.WiaGetNumDevices(ref iDeviceNum, bOSPlatform);
        }

        /// <summary>
        /// Results come back through the caller-supplied StringBuilder rather than the return
        /// value.
        /// </summary>
        public static bool EnumerateDevices(StringBuilder arrayScannerDevice, bool isRemoveDevice, int iDeviceNum)
        {
            return NativeMethods.EnumerateDevices(arrayScannerDevice,isRemoveDevice, iDeviceNum);
        }

        public static bool GetPrivateWIAProperty(string DeviceID, int PropertyId, bool bGUID, StringBuilder resultValue)
        {
            return NativeMethods.GetPrivateWIAProperty(DeviceID, PropertyId, bGUID, resultValue);
        }
    }
}
