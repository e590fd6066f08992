/*
 * Declares entry points into the native USBAccessLib.dll through P/Invoke. Each one returns a
 * success flag marshaled from a native BOOL. USBLib exposes them by forwarding its public calls
 * here.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace USBAccessLibrary
{
    class NativeMethods
    {
        public const string DLL_UTILITY = "USBAccessLib.dll";

        /// <summary>
        /// CharSet.Unicode marshals every string and StringBuilder argument as UTF-16.
        /// </summary>
        [DllImport(DLL_UTILITY, CharSet = CharSet.Unicode)]
        public static extern bool PiSetCommunityName(String inCommunityName);
        [DllImport(DLL_UTILITY, CharSet = CharSet.Unicode)]
        public static extern bool PiSetTargetPrinter(String inPrinterName);

        [DllImport(DLL_UTILITY, CharSet = CharSet.Unicode)]
        public static extern bool PiSetLanguage(String inSetLanguage);
        [DllImport(DLL_UTILITY, CharSet = CharSet.Unicode)]
        public static extern bool PiGetPrinterStatus(string inFileName, bool detail = false);

        /// <summary>
        /// [In, Out] copies the array's elements back after the call. Each StringBuilder's capacity
        /// bounds what the native code may write, so callers size it beforehand.
        /// </summary>
        [DllImport(DLL_UTILITY, CharSet = CharSet.Unicode)]
        public static extern bool PiCheckSupportPrinter([In, Out] int[] STSID, StringBuilder MFG, StringBuilder CLS );
    }
}
