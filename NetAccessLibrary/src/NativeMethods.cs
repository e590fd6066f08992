using System.Runtime.InteropServices;
using System.Text;

namespace NetAccessLibrary
{
    /// <summary>
    /// 外部メソッド定義クラス
    /// </summary>
    /// <CreateDate>2021/08/22</CreateDate>
    internal static class NativeMethods
    {
        /// <summary>
        /// DLLファイル名
        /// </summary>
        public const string DLL_UTILITY = "NetAccessLib.dll";

        /// <summary>
        /// ネットワークプリンターのステータスリストを取得し、文字列に入れて返却する。
        /// </summary>
        ///<Date>2021/08/23</Date>
        [DllImport(DLL_UTILITY, CharSet = CharSet.Unicode, EntryPoint = "PiGetListStatus")]
        public static extern bool PiGetListStatus(string ipAddress, string communityName, StringBuilder lstSts, int VersionSNMP);

        /// <summary>
        /// Request to get MIB next item
        /// </summary>
        /// <param name="szIn_Address">IPアドレス</param>
        /// <param name="szIn_Community">SNMPコミュニティ名</param>
        /// <param name="szIn_OID">デバイスから情報を取得したい場合のOID</param>
        /// <param name="szOut_OID_next">次のOID</param>
        /// <param name="out_data">取得した情報</param>
        /// <param name="szOut_Len">情報の長さ</param>
        /// <param name="VersionSNMP">SNMPバーションを指定する</param>
        /// <returns>Return 0 if successful, others if failed</returns>
        [DllImport(DLL_UTILITY, CharSet = CharSet.Ansi, EntryPoint = "PiGetNextMib_From_Address", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern int PiGetNextMib_From_Address(string szIn_Address, string szIn_Community, string szIn_OID, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szOut_OID_next, byte[] out_data, ref int szOut_Len, int VersionSNMP);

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
        [DllImport(DLL_UTILITY, CharSet = CharSet.Ansi, EntryPoint = "PiGetMib_From_Address", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern int PiGetMib_From_Address(string szIn_Address, string szIn_Community, string szIn_OID, byte[] out_data, ref int szOut_Len, int VersionSNMP);

        /// <summary>
        /// Request to set/operate device information by MIB
        /// </summary>
        /// <param name="szIn_Address">IPアドレス</param>
        /// <param name="szIn_Community">SNMPコミュニティ名</param>
        /// <param name="szIn_OID">デバイスの情報を操作したい場合のOID</param>
        /// <param name="ope_data">操作したい情報のデータ</param>
        /// <param name="szOut_Len">情報の長さ</param>
        /// <param name="type">情報の型</param>
        /// <param name="VersionSNMP">SNMPバーションを指定する</param>
        /// <param name="AccessDeviceType">デバイスによって0か１を設定します</param>
        /// <returns>Return 0 if successful, others if failed</returns>
        [DllImport(DLL_UTILITY, CharSet = CharSet.Ansi, EntryPoint = "PiSetOperation_To_Device", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern int PiSetOperation_To_Device(string szIn_Address, string szIn_Community, string szIn_OID, byte[] ope_data, int szOut_Len, string type, int VersionSNMP, int AccessDeviceType);
    }
}
