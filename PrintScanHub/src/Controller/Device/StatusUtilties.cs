/*
 * Turns raw printer status readings into a localized status text, and keeps the printer OID
 * entries whose index appears in a second list. GetStringStatus builds a 16-bit value from the
 * first two status bytes. It then walks the ordered rule table from DEVICE_TABLE_MAPPING, testing
 * each rule against the device status, the printer status and one bit of that value, and stops at
 * the first rule that fits. The low-toner error rule also queries the device over SNMP through
 * Connection_Net. GetListIndexCommon works independently of the status code.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using PrintScanHub.Properties;
using System;
using System.Collections.Generic;

namespace PrintScanHub.Controller.Device
{
    public class StatusUtilties
    {
        /// <summary>
        /// Each tuple holds a device status, a printer status, a bit index and a resource key. An
        /// empty status matches any value, and bit index -1 needs no bit. Row order matters because
        /// the caller takes the first match: rows marked E come first, then W, then N, and the
        /// final all-wildcard row catches anything left. A new list is built on every call.
        /// </summary>
        public static List<Tuple<string, string, string, string>> DEVICE_TABLE_MAPPING()
        {
            var listMapping = new List<Tuple<string, string, string, string>>();
            listMapping.Add(new Tuple<string, string, string, string>("", "", "3", "UID_NET_STATUS_E_NOTONER"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "2", "UID_NET_STATUS_E_LOWTONER"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "4", "UID_NET_STATUS_E_COVEROPEN"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "5", "UID_NET_STATUS_E_JAMMED"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "9", "UID_NET_STATUS_E_OUTTRAYMISSING"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "10", "UID_NET_STATUS_E_SUPPLYMISSING"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "12", "UID_NET_STATUS_E_PAPAERFULL"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "14", "UID_NET_STATUS_E_OVERPREVENT"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "7", "UID_NET_STATUS_E_OCCURRED"));
            listMapping.Add(new Tuple<string, string, string, string>("5", "", "1", "UID_NET_STATUS_E_NOPAPER"));
            listMapping.Add(new Tuple<string, string, string, string>("5", "", "13", "UID_NET_STATUS_E_INPUTEMPTY"));
            listMapping.Add(new Tuple<string, string, string, string>("5", "", "8", "UID_NET_STATUS_E_INTRAYMISSING"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "6", "UID_NET_STATUS_E_OFFLINE"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "11", "UID_NET_STATUS_W_PAPAERFULL"));
            listMapping.Add(new Tuple<string, string, string, string>("5", "", "0", "UID_NET_STATUS_W_LOWPAPER"));
            // This row is reached for bit 2 when the error row with the same bit was skipped
            // because the SNMP low-toner check returned false.
            listMapping.Add(new Tuple<string, string, string, string>("", "", "2", "UID_NET_STATUS_W_LOWTONER"));
            listMapping.Add(new Tuple<string, string, string, string>("3", "", "8", "UID_NET_STATUS_W_INTRAYMISSING"));
            listMapping.Add(new Tuple<string, string, string, string>("", "3", "-1", "UID_NET_STATUS_N_IDLE"));
            listMapping.Add(new Tuple<string, string, string, string>("", "4", "-1", "UID_NET_STATUS_N_PRINTING"));
            listMapping.Add(new Tuple<string, string, string, string>("", "5", "-1", "UID_NET_STATUS_N_WARMUP"));
            listMapping.Add(new Tuple<string, string, string, string>("5", "", "-1", "UID_NET_STATUS_E_DOWN"));
            listMapping.Add(new Tuple<string, string, string, string>("3", "", "-1", "UID_NET_STATUS_W_OCCURRED"));
            listMapping.Add(new Tuple<string, string, string, string>("2", "", "-1", "UID_NET_STATUS_N_STANDBY"));
            listMapping.Add(new Tuple<string, string, string, string>("1", "1", "-1", "UID_NET_STATUS_N_UNKNOWN"));
            listMapping.Add(new Tuple<string, string, string, string>("1", "2", "-1", "UID_NET_STATUS_N_UNKNOWN"));
            listMapping.Add(new Tuple<string, string, string, string>("4", "1", "-1", "UID_NET_STATUS_N_UNKNOWN"));
            listMapping.Add(new Tuple<string, string, string, string>("4", "2", "-1", "UID_NET_STATUS_N_UNKNOWN"));
            listMapping.Add(new Tuple<string, string, string, string>("", "", "-1", "UID_NET_STATUS_N_UNKNOWN"));
            return listMapping;
        }
        /// <summary>
        /// Returns false only when an exception is thrown, after logging it, and printerStatus is
        /// then left unchanged. Otherwise printerStatus gets the localized text of the first
        /// matching row.
        /// </summary>
        public static bool GetStringStatus(string ipAddress, string community, byte[] buf_szOutPES, string strDeviceStatus, string strPrinterStatus, ref string printerStatus, int VersionSNMP)
        {
            try
            {
                int frsValue = 0, nextValue = 0, lastValue = 0;
                // The first byte is the high byte. For example, bytes 0x10 and 0x00 give 16*256+0
                // = 4096. A buffer with fewer than two bytes throws, which leads to the false
                // return.
                int.TryParse(buf_szOutPES[0].ToString(), out frsValue);
                int.TryParse(buf_szOutPES[1].ToString(), out nextValue);
                lastValue = frsValue * 256 + nextValue;
                Logger.WriteInfo(string.Format("ipAddress : {0}", ipAddress));
                Logger.WriteInfo(string.Format("strDeviceStatus : {0}", strDeviceStatus));
                Logger.WriteInfo(string.Format("strPrinterStatus : {0}", strPrinterStatus));
                Logger.WriteInfo(string.Format("frsValue : {0}", frsValue));
                Logger.WriteInfo(string.Format("nextValue : {0}", nextValue));
                Logger.WriteInfo(string.Format("lastValue : {0}", lastValue));
                var mappingTable = DEVICE_TABLE_MAPPING();
                foreach (var itemMapping in mappingTable)
                {
                    if (string.IsNullOrEmpty(itemMapping.Item2) || (!string.IsNullOrEmpty(itemMapping.Item2) && itemMapping.Item2.Equals(strPrinterStatus)))
                    {
                        if (string.IsNullOrEmpty(itemMapping.Item1) || (!string.IsNullOrEmpty(itemMapping.Item1) && itemMapping.Item1.Equals(strDeviceStatus)))
                        {
                            int index = 0;
                            int.TryParse(itemMapping.Item3, out index);
                            // The bit index counts from the most significant bit. Index 3 gives
                            // 1<<12 = 4096, so the example value above matches the no-toner row.
                            // Index 8 gives 128, the top bit of the second byte.
                            var tm = 1 << (15 - index);
                            // For index -1 the index test succeeds first, so the 1<<16 mask is
                            // never tested.
                            if (index < 0 || (tm & lastValue) == tm)
                            {
                                // The low-toner error needs an extra SNMP confirmation. If that
                                // check fails, the loop goes on, and the warning row with the same
                                // bit can match instead.
                                if (!itemMapping.Item4.Equals("UID_NET_STATUS_E_LOWTONER") || Connection_Net.IsELowToner(ipAddress, community, VersionSNMP))
                                {
                                    printerStatus = Resources.ResourceManager.GetString(itemMapping.Item4, Resources.Culture);
                                    return true;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Keeps each lstDes element whose index equals that of any lstInc element, in lstDes
        /// order. Duplicates in lstDes stay, while break adds each lstDes item at most once. On an
        /// exception, such as a null list, the error is logged and the items collected so far are
        /// returned.
        /// </summary>
        public static List<PrinterOid> GetListIndexCommon(List<PrinterOid> lstDes, List<PrinterOid> lstInc)
        {
            var lstResults = new List<PrinterOid>();
            try
            {
                for (int i = 0; i < lstDes.Count; i++)
                {
                    for (int j = 0; j < lstInc.Count; j++)
                    {
                        if (lstDes[i].index == lstInc[j].index)
                        {
                            lstResults.Add(lstDes[i]);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            return lstResults;
        }
    }
}
