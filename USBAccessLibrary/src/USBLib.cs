/*
 * Exposes the native printer calls as a public static API, because NativeMethods has no access
 * modifier and is therefore internal. Each method passes its arguments unchanged to the matching
 * declaration and returns its result.
 */
using System;
using System.Text;

namespace USBAccessLibrary
{
    public static class USBLib
    {
        public static bool PiSetCommunityName(String inCommunityName)
        {
            return NativeMethods.PiSetCommunityName(inCommunityName);
        }

        public static bool PiSetTargetPrinter(String inPrinterName)
        {
            return NativeMethods.PiSetTargetPrinter(inPrinterName);
        }
        public static bool PiSetLanguage(String inSetLanguage)
        {
            return NativeMethods.PiSetLanguage(inSetLanguage);
        }

        public static bool PiGetPrinterStatus(string inFileName, bool detail = false)
        {
            return NativeMethods.PiGetPrinterStatus(inFileName, detail);
        }

        /// <summary>
        /// The native call writes its results into STSID's elements and into MFG and CLS. All three
        /// must therefore be allocated with enough room before the call.
        /// </summary>
        public static bool PiCheckSupportPrinter(ref int[] STSID, StringBuilder MFG, StringBuilder CLS)
        {
            return NativeMethods.PiCheckSupportPrinter(STSID, MFG, CLS);
        }
    }
}
