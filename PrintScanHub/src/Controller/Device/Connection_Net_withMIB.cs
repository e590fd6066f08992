/*
 * Reads and writes printer SNMP values through NetLib and turns the raw reply bytes into strings,
 * integers, dates or lists of OID/value pairs. Every single-value read goes through
 * Printer_GetMib_From_Address, which gives NetLib a fresh 3100-byte buffer and gets back a length
 * and a status. The string and date readers treat status 1 with a positive length as success. The
 * localized string reader and the writer resolve a NONE character set first through
 * GetGeneralCurrentLocalization, which itself issues two plain reads. Most failures are logged and
 * reported as an empty string, 0, null or an empty list rather than thrown.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using NetAccessLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PrintScanHub.Controller.Device
{
    /// <summary>
    /// Holds only static helpers; the public constructor does nothing.
    /// </summary>
    class Connection_Net_withMIB
    {
        public Connection_Net_withMIB(){

        }

        //get 1 MIB by IpAddress
        public static String GetMIBWithIPAddress(String ipAddressDefaultPrinter, String communityName, String inputOID, Int32 VersionSNMP)
        {
            try
            {
                String sResult = "";

                byte[] buf_szOut;
                Int32 len = 0;
                Int32 result = 0;

                // Fills buf_szOut, len and result from one SNMP get; buf_szOut is assigned by the
                // wrapper before the native call, so the Array.Clear calls below can run on every
                // path that reaches them.
                Printer_GetMib_From_Address(ipAddressDefaultPrinter, communityName, inputOID, out buf_szOut, out len, out result, VersionSNMP);

                if (result == 1)
                {
                    if (len > 0)
                    {
                        // Decodes only the first len bytes with the system default code page; the
                        // rest of the 3100-byte buffer is ignored.
                        sResult = Encoding.Default.GetString(buf_szOut, 0, len);
                        // The buffer is zeroed only after the string has been built, so the
                        // returned text is unaffected.
                        Array.Clear(buf_szOut, 0, buf_szOut.Length);

                        if (sResult != null) 
                        {
                            return sResult;
                        }
                    }
                }

                // Reached when the status is not 1 or the length is 0; the method then falls
                // through to return the empty string.
                Array.Clear(buf_szOut, 0, buf_szOut.Length);
            }
            catch (ArgumentOutOfRangeException w)
            {
                Logger.WriteError(w);
            }
            catch (Exception ex)
            {
                // Both handlers only log; the caller gets string.Empty, the same value as a read
                // that failed without an exception.
                Logger.WriteError(ex);
            }

            //Bytes error
            return string.Empty;
        }

        #region " MULTIPLE LANGUAGES "
        //get 1 MIB by IpAddress
        public static String GetMIBWithIPAddressAndCurrentLocalization(String ipAddressDefaultPrinter, String communityName, String inputOID, prtLocalizationCharacterSet lcs, Int32 VersionSNMP)
        {
            try
            {
                // NONE means the caller does not know the device's character set, so it is looked
                // up first, which costs two extra SNMP reads before the requested one.
                if(lcs.Equals(prtLocalizationCharacterSet.NONE))
                    lcs = GetGeneralCurrentLocalization(ipAddressDefaultPrinter, communityName, VersionSNMP);

                String sResult = "";

                byte[] buf_szOut;
                Int32 len = 0;
                Int32 result = 0;

                Printer_GetMib_From_Address(ipAddressDefaultPrinter, communityName, inputOID, out buf_szOut, out len, out result, VersionSNMP);

                if (result == 1)
                {
                    if (len > 0)
                    {
                        // SHIFTJIS decodes with code page 932 and ASCII with the system default
                        // code page; UTF8 and any other value, including an unnamed number parsed
                        // by GetGeneralCurrentLocalization, decode as UTF-8.
                        switch (lcs)
                        {
                            case prtLocalizationCharacterSet.SHIFTJIS:
                                sResult = Encoding.GetEncoding(932).GetString(buf_szOut, 0, len);
                                break;
                            case prtLocalizationCharacterSet.ASCII:
                                sResult = Encoding.Default.GetString(buf_szOut, 0, len);
                                break;
                            case prtLocalizationCharacterSet.UTF8:
                                sResult = Encoding.UTF8.GetString(buf_szOut, 0, len); 
                                break;
                            default:
                                sResult = Encoding.UTF8.GetString(buf_szOut, 0, len);
                                break;
                        }

                        Array.Clear(buf_szOut, 0, buf_szOut.Length);

                        if (sResult != null)
                        {
                            return sResult;
                        }
                    }
                }

                Array.Clear(buf_szOut, 0, buf_szOut.Length);
            }
            catch (ArgumentOutOfRangeException w)
            {
                Logger.WriteError(w);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            //Bytes error
            return string.Empty;
        }

        //get 1 MIB by IpAddress
        public static Int32 GetMIBWithIPAddressAndCurrentLocalizationInt(String ipAddressDefaultPrinter, String communityName, String inputOID, prtLocalizationCharacterSet lcs, Int32 VersionSNMP)
        {
            int bResult = 0;

            string sResult = "";

            byte[] buf_szOut;
            Int32 len = 0;
            Int32 result = 0;

            Printer_GetMib_From_Address(ipAddressDefaultPrinter, communityName, inputOID, out buf_szOut, out len, out result, VersionSNMP);

            // Unlike the string version, NONE is not resolved here and falls into the UTF-8
            // default branch; the status is not checked, so the text is whatever lies in the first
            // len bytes, and len 0 gives an empty string.
            switch (lcs)
            {
                case prtLocalizationCharacterSet.SHIFTJIS:
                    sResult = Encoding.GetEncoding(932).GetString(buf_szOut, 0, len);
                    break;
                case prtLocalizationCharacterSet.ASCII:
                    sResult = Encoding.Default.GetString(buf_szOut, 0, len);
                    break;
                case prtLocalizationCharacterSet.UTF8:
                    sResult = Encoding.UTF8.GetString(buf_szOut, 0, len);
                    break;
                default:
                    sResult = Encoding.UTF8.GetString(buf_szOut, 0, len);
                    break;
            }

            // Text that is not an integer yields 0, e.g. "42" gives 42 but "" or "4 2" gives 0, so
            // 0 also stands for a failed read.
            if (!Int32.TryParse(sResult, out bResult))
            {
                return 0;
            }

            return bResult;
        }

        public static String SetMIBWithIPAddressAndCurrentLocalization(String ipAddressDefaultPrinter, String communityName, String inputOID, byte[] ope_data, Int32 len, Type type, prtLocalizationCharacterSet lcs, Int32 VersionSNMP, int AccessDeviceType)
        {
            try
            {

                if(lcs.Equals(prtLocalizationCharacterSet.NONE))
                    lcs = GetGeneralCurrentLocalization(ipAddressDefaultPrinter, communityName, VersionSNMP);

                Int32 iResult;
                // The runtime type's simple name (Type.Name, e.g. "Int32") is passed to NetLib as
                // the value type for the set.
                Printer_SetOperation_To_Device(ipAddressDefaultPrinter, communityName, inputOID, ope_data, len, type.Name, out iResult, VersionSNMP, AccessDeviceType);
            }
            catch (ArgumentOutOfRangeException w)
            {
                Logger.WriteError(w);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            // Returns string.Empty on every path.
            return string.Empty;
        }

        #endregion

        //get 1 MIB by IpAddress
        public static DateTime? GetDateTimeWithIPAddress(String ipAddressDefaultPrinter, String communityName, String inputOID, Int32 VersionSNMP)
        {
            try
            {

                byte[] buf_szOut;
                Int32 len = 0;
                Int32 result = 0;

                Printer_GetMib_From_Address(ipAddressDefaultPrinter, communityName, inputOID, out buf_szOut, out len, out result, VersionSNMP);

                if (result == 1)
                {
                    if (len > 0)
                    {
                        // Round-trips the first len bytes through their hex text form, giving an
                        // array holding the same len bytes.
                        byte[] buf = BitConverter.ToString(buf_szOut, 0, len).Split('-').Select(s => byte.Parse(s, System.Globalization.NumberStyles.HexNumber)).ToArray();
                        // The year takes two bytes, high byte first: bytes 8 and 1 give 8*256+1 =
                        // 2049; bytes 2 to 6 are month, day, hour, minute and second, and any
                        // bytes after index 6 are ignored.
                        Int32 tmpYear = buf[0] * 256 + buf[1];
                        Int32 tmpMonth = buf[2];
                        Int32 tmpDay = buf[3];
                        Int32 tmpHour = buf[4];
                        Int32 tmpMin = buf[5];
                        Int32 tmpSec = buf[6];

                        // Fewer than 7 bytes throws IndexOutOfRangeException and an out-of-range
                        // field such as month 13 throws ArgumentOutOfRangeException; both are
                        // caught below and the method returns null.
                        DateTime ResetDate = new DateTime(tmpYear, tmpMonth, tmpDay, tmpHour, tmpMin, tmpSec);

                        Array.Clear(buf_szOut, 0, buf_szOut.Length);
                        return ResetDate;
                    }
                }

                Array.Clear(buf_szOut, 0, buf_szOut.Length);

            }
            catch (ArgumentOutOfRangeException w)
            {
                Logger.WriteError(w);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

            //Bytes error
            return null;
        }

        private static void Printer_GetMib_From_Address(String ipAddressDefaultPrinter, String communityName, String inputOID, out byte[] buf_szOut, out Int32 len, out Int32 result, Int32 VersionSNMP)
        {
            // Each call gets its own 3100-byte buffer, so the buffer a caller clears is not shared
            // with any other read.
            buf_szOut = new byte[3100];
            len = 0;
            result = 0;

            // NetLib sets len through ref and returns the status that the callers compare with 1.
            result = NetLib.Printer_GetMib_From_Address(ipAddressDefaultPrinter, communityName, inputOID, buf_szOut, ref len, VersionSNMP);
        }

        private static void Printer_SetOperation_To_Device(String ipAddressDefaultPrinter, String communityName, String inputOID, byte[] buf_szOut, Int32 len, String type, out Int32 result, Int32 VersionSNMP, int AccessDeviceType)
        {
            // Pass-through: the NetLib status becomes the out parameter.
            result = NetLib.Printer_SetOperation_To_Device(ipAddressDefaultPrinter, communityName, inputOID, buf_szOut, len, type, VersionSNMP, AccessDeviceType);
        }

        /// <summary>
        /// The numbers match what the device reports for its character set, which lets
        /// GetGeneralCurrentLocalization turn the reply text straight into an enum value; NONE (0)
        /// is the caller's way of asking for that lookup.
        /// </summary>
        public enum prtLocalizationCharacterSet
        {
            NONE = 0,
            ASCII = 3,
            SHIFTJIS = 17,
            UTF8 = 106
        }

        public static prtLocalizationCharacterSet GetGeneralCurrentLocalization(String ipAddress, String community, Int32 VersionSNMP)
        {
            try
            {
                // The first reply's text is appended as the last component of the second OID, so
                // these two reads must run in this order; if the first read fails, the second OID
                // ends in a dot.
                String DefaultLang = GetMIBWithIPAddress(ipAddress, community, "1.3.6.1.2.1.43.5.1.1.2.1", VersionSNMP);
                String CurrentCharSet = GetMIBWithIPAddress(ipAddress, community, "1.3.6.1.2.1.43.7.1.1.4.1." + DefaultLang, VersionSNMP);

                //MIB value 3 - ASCII,17 - Shift-JIS, 
                prtLocalizationCharacterSet lcs = prtLocalizationCharacterSet.UTF8;
                // Enum.Parse accepts numeric text, so "17" gives SHIFTJIS; an empty or non-numeric
                // reply throws and the catch returns UTF8, while a number the enum does not list
                // parses to an unnamed value.
                lcs = (prtLocalizationCharacterSet)System.Enum.Parse(typeof(prtLocalizationCharacterSet), CurrentCharSet);

                return lcs;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return prtLocalizationCharacterSet.UTF8;
            }
        }

        //get all MIBs following an OID by IpAddress
        public static List<PrinterOid> GetNextMIBWithIPAddress(String ipAddressDefaultPrinter, String communityName, String inputOID, Int32 VersionSNMP)
        {
            try
            {
                List<PrinterOid> Oids = new List<PrinterOid>();
                StringBuilder ref_oid = new StringBuilder(3100);
                Byte[] buf_szOut = new byte[3100];
                Int32 len = 0;
                Int32 result;

                // Walks forward one get-next at a time: each call sends the last OID returned, and
                // NetLib writes the following OID into ref_oid and its value into buf_szOut, with
                // len carried over by ref.
                while (true)
                {
                    PrinterOid oid = new PrinterOid();

                    result = NetLib.Printer_GetNextMib_From_Address(ipAddressDefaultPrinter, communityName, inputOID, ref_oid, buf_szOut, ref len, VersionSNMP);
                    // inputOID is advanced before the status check, but a failing step breaks
                    // without adding an entry.
                    inputOID = ref_oid.ToString();

                    // A status of 0 or below ends the walk; the loop has no other exit besides an
                    // exception.
                    if (result <= 0) { break; }

                    oid.oid = inputOID;
                    String sResult = Encoding.Default.GetString(buf_szOut, 0, len);
                    oid.value = sResult;

                    // index is the text after the last dot, e.g. an OID ending in ".7" gives "7";
                    // with no dot, LastIndexOf returns -1 and the whole OID is used.
                    oid.index = inputOID.Substring(inputOID.LastIndexOf(".") + 1);
                    Oids.Add(oid);
                }

                ref_oid.Clear();
                ref_oid = null;
                Array.Clear(buf_szOut, 0, buf_szOut.Length);
                return Oids;
            }
            catch (ArgumentOutOfRangeException w)
            {
                Logger.WriteError(w);
            }
            catch (Exception ex)
            {
                // An exception in the middle of the walk discards the entries already collected,
                // and an empty list is returned.
                Logger.WriteError(ex);
            }

            //Bytes error
            return new List<PrinterOid>();
        }

    }
}
