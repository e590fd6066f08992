using System.Runtime.InteropServices;
using System.Text;

/*************************************************************************************/
/*********************************NetDLL IF***************************************/
/*************************************************************************************/
namespace NetAccessLibrary
{
    /// <summary>
    /// ネットワークアクセスDLL操作クラス
    /// </summary>
    /// <CreateDate>2021/08/22</CreateDate>
    public class NetLib
    {
        public static bool PiGetListStatus(string ipAddress, string communityName, StringBuilder lstStatus, int VersionSNMP)
        {
            // lstStatus is marshalled as a Unicode buffer, unlike the other entry points which use
            // ANSI; its capacity must be set by the caller before the call, since the native side
            // writes into it.
            return NativeMethods.PiGetListStatus(ipAddress, communityName, lstStatus, VersionSNMP);
        }

        public static int Printer_GetNextMib_From_Address(string szIn_Address, string szIn_Community, string szIn_OID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szOut_OID_next, byte[] out_data, ref int szOut_Len, int VersionSNMP)
        {
            // szOut_OID_next goes out as an ANSI buffer; give it enough capacity for the next OID,
            // and feed that OID back as szIn_OID to keep walking.
            return NativeMethods.PiGetNextMib_From_Address(szIn_Address, szIn_Community, szIn_OID, szOut_OID_next, out_data, ref szOut_Len, VersionSNMP);
        }

        /// <summary>
        /// Request to get device information by MIB
        /// </summary>
        /// <param name="szIn_Address">IPアドレス</param>
        /// <param name="szIn_Community">SNMPコミュニティ名</param>
        /// <param name="szIn_OID">デバイスから情報を取得したい場合のOID</param>
        /// <param name="out_data">取得した情報</param>
        /// <param name="szOut_Len">情報の長さ</param>
        /// <param name="VersionSNMP">SNMPバーションを指定する</param>
        /// <returns>Return 0 if successful, others if failed</returns>
        public static int Printer_GetMib_From_Address(string szIn_Address, string szIn_Community, string szIn_OID, byte[] out_data, ref int szOut_Len, int VersionSNMP)
        {
            // szOut_Len is passed by reference, so the native side can read it and write back the
            // length of data it stored in out_data.
            return NativeMethods.PiGetMib_From_Address(szIn_Address, szIn_Community, szIn_OID, out_data, ref szOut_Len, VersionSNMP);
        }

        /// <summary>
        /// Request to set/operate device information by MIB
        /// </summary>
        /// <param name="szIn_Address">IPアドレス</param>
        /// <param name="szIn_Community">SNMPコミュニティ名</param>
        /// <param name="szIn_OID">デバイスの情報を操作したい場合のOID</param>
        /// <param name="ope_data">操作したい情報のデータ</param>
        /// <param name="szValue_Len">情報の長さ</param>
        /// <param name="type">情報の型</param>
        /// <param name="VersionSNMP">SNMPバーションを指定する</param>
        /// <param name="AccessDeviceType">デバイスによって0か１を設定します</param>
        /// <returns>Return 0 if successful, others if failed</returns>
        public static int Printer_SetOperation_To_Device(string szIn_Address, string szIn_Community, string szIn_OID, byte[] ope_data, int szValue_Len, string type, int VersionSNMP, int AccessDeviceType)
        {
            // Strings are sent as ANSI with ThrowOnUnmappableChar, so a character the code page
            // cannot map raises an exception instead of being replaced.
            return NativeMethods.PiSetOperation_To_Device(szIn_Address, szIn_Community, szIn_OID, ope_data, szValue_Len, type, VersionSNMP, AccessDeviceType);
        }
    }
}
