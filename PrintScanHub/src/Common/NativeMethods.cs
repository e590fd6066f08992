/*
 * Declares the signatures, structs, enums and callback delegates that managed code uses to call
 * into Windows system libraries and into the native scanner, image, job-monitor and driver
 * libraries named by the string constants. Nothing here holds state: every member is static,
 * constant or a type, and each call goes straight to native code. Callers must respect the native
 * pairing rules, such as freeing what a native call hands out and closing each handle it opens.
 * Each delegate handed to native code as a function pointer must stay referenced on the managed
 * side for as long as native code may invoke it.
 */
using System;
using System.Text;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

namespace PrintScanHub.Common
{
    /// <summary>
    /// No access modifier, so the class is internal and the declarations are reachable only from
    /// inside this assembly.
    /// </summary>
    class NativeMethods   
    {
        /// <summary>
        /// Sequential with Pack = 1 keeps the fields in declaration order with no inserted padding.
        /// The size works out to 5 × 4 + 128 + 3 × 2 + 2 × 1 = 156 bytes, the same as the
        /// natural-aligned ANSI layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct OSVERSIONINFOEX
        {
            /// <summary>
            /// Must be set to the marshalled size of this struct before calling GetVersionEx,
            /// because Windows reads it to tell which structure version it was given.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            /// <summary>
            /// With CharSet.Ansi, ByValTStr marshals this as an inline buffer of 128 single-byte
            /// characters rather than as a pointer, so the fields after it keep their fixed
            /// offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }
        /// <summary>
        /// No CharSet is given, so the default Ansi applies, and name probing binds to the ANSI
        /// export that matches the single-byte struct layout above.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
        public static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        /// <summary>
        /// Fills a struct that is declared in another class, reporting the machine's native
        /// processor details even when the process runs under WOW64.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetNativeSystemInfo")]
        public static extern void GetNativeSystemInfo(ref PrintScanHub.Controller.CloudAccess.BaseCloudAccess.SYSTEM_INFO lpSystemInfo);

        // Credential Management
        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        static public extern bool CredRead(string target, PrintScanHub.Common.CredentialManagement.CredentialType type, int reservedFlag, out System.IntPtr CredentialPtr);
        /// <summary>
        /// SetLastError = true lets callers read the failure reason from Marshal.GetLastWin32Error
        /// right after a false return.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        static public extern bool CredWrite([In] ref Utilities.CREDENTIAL userCredential, [In] UInt32 flags);
        /// <summary>
        /// Releases the block that CredRead returns through its out pointer. Each successful
        /// CredRead needs exactly one CredFree, after any needed values have been copied out of
        /// that block.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
        static public extern bool CredFree([In] IntPtr cred);
        /// <summary>
        /// Unlike the other credential calls, this one has no SetLastError, so GetLastWin32Error is
        /// not a reliable reason for its failure.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode)]
        public static extern bool CredDelete(StringBuilder target, PrintScanHub.Common.CredentialManagement.CredentialType type, int flags);
        // End

        //Kernel32.dll
        [DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
        public static extern bool AttachConsole(uint dwProcessId);
        /// <summary>
        /// Detaches the process from whatever console AttachConsole joined it to.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
        public static extern bool FreeConsole();

        //End Kernel32.dll

        //WIA.dll
        public const System.String DLL_WIA = "WIA.dll";

        //JMLibDLL.dll
        public const System.String DLL_JCID = "JMLib32.dll";

        /// <summary>
        /// Since the CharSet is Unicode, BestFitMapping and ThrowOnUnmappableChar have no effect
        /// here. The marshaller passes a wide-character buffer sized from the StringBuilder
        /// capacity, so sz must not exceed that capacity.
        /// </summary>
        [DllImport(NativeMethods.DLL_JCID, EntryPoint = "JMLibReceiver_GetClientIdListW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Int32 GetClientIDList(StringBuilder CIDlist, Int32 sz);

        /// <summary>
        /// Takes no arguments and returns a plain 32-bit integer under the Cdecl convention.
        /// </summary>
        [DllImport(NativeMethods.DLL_JCID, EntryPoint = "JMLibReceiver_GetClientIdListSize", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Int32 GetClientIDListSize();

        /// <summary>
        /// The U1 return marshalling reads a one-byte bool; without it the default four-byte BOOL
        /// would take in undefined upper bytes.
        /// </summary>
        [DllImport(NativeMethods.DLL_JCID, EntryPoint = "JMLibReceiver_IsClientIdPerUserW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsClientIdPerUser(String cid);

        /// <summary>
        /// Same one-byte bool return as IsClientIdPerUser, and the argument goes as a wide string.
        /// </summary>
        [DllImport(NativeMethods.DLL_JCID, EntryPoint = "JMLibReceiver_IsJobClientIdPerUserW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsJobClientIdPerUser(String jcid);

        //UTILITY.dll
        public const System.String DLL_UTILITY = "NetAccessLib.dll";

        /// <summary>
        /// No CharSet or CallingConvention is set, so the strings go as ANSI under the platform
        /// default convention. Any character with no ANSI mapping throws instead of being silently
        /// best-fit replaced. Both ref ints are written back by the native call.
        /// </summary>
        [DllImport(DLL_UTILITY, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern bool PiCheckConnectPrinter(string IpAddress, string  community, int SNMPVersion, ref int resultVersion, ref int AccessDeviceType);

        //WIA.dll - ScanDocument Thread
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern bool ScanDocument_V2(Controller.DataObject.WIAScanData scanData);

        /// <summary>
        /// Takes the same scan data type as ScanDocument_V2 under the same Cdecl convention, so one
        /// populated object can serve both calls.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern bool CheckSegFilter(Controller.DataObject.WIAScanData scanData);

        /// <summary>
        /// Registers an error-code callback with the WIA library. The delegate passed in must be
        /// stored in a field that outlives the scan, otherwise the garbage collector can free it
        /// while native code still holds the thunk.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void GetErrorCode_V2([MarshalAs(UnmanagedType.FunctionPtr)] dlGetErrorCode_V2 callbackErrorCode);

        /// <summary>
        /// Cdecl must match how the native side invokes the callback; a mismatch corrupts the stack
        /// on 32-bit.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void dlGetErrorCode_V2(int iErrorCode);

        /// <summary>
        /// Registers the image-path callback, with the same lifetime rule for the delegate as
        /// GetErrorCode_V2.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void GetImagePath_V2([MarshalAs(UnmanagedType.FunctionPtr)]dlGetImagePath_V2 callbackImagepath);

        /// <summary>
        /// The native wide-string pointer is copied into a new managed string on each invocation,
        /// so the string stays usable after the callback returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void dlGetImagePath_V2([MarshalAs(UnmanagedType.LPWStr)]string fileName);

        /// <summary>
        /// The plain bool parameter and return both marshal as four-byte BOOL values by default.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern bool StopScanning_V2(bool stopScan);

        /// <summary>
        /// Registers the message-error callback; the delegate must be kept referenced like the
        /// other registered callbacks.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void GetMessageError([MarshalAs(UnmanagedType.FunctionPtr)] dlGetMessageError callbackMessageError);

        /// <summary>
        /// Receives a wide-string message name together with an integer that native code supplies
        /// alongside it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void dlGetMessageError([MarshalAs(UnmanagedType.LPWStr)]string szMessageName, int iLineError);

        /// <summary>
        /// Registers a further string-only error callback that follows the same lifetime rule.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void GetErrorHRESULT([MarshalAs(UnmanagedType.FunctionPtr)] dlGetMessageErrorHRESULT callbackMessageError);

        /// <summary>
        /// Takes only a wide-string argument, marshalled into a managed string per call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void dlGetMessageErrorHRESULT([MarshalAs(UnmanagedType.LPWStr)]string szMessageName);


        //WIA.dll
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern bool EnumerateDevices(StringBuilder arrayScannerDevice, bool isRemoveDevice, int iDeviceNum);

        /// <summary>
        /// The ref int receives the device count back from native code.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern bool WiaGetNumDevices(ref int iDeviceNum, bool bOSPlatform);

        /// <summary>
        /// Takes the device id as a wide string and returns an int status rather than a bool.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int CreateDeviceAndCheckConnect(string strDeviceId);

        /// <summary>
        /// No arguments and no result; it is an entry point in the WIA library itself, not a COM
        /// Release.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void Release();

        /// <summary>
        /// CharSet.Auto means Unicode on Windows, so the StringBuilder buffer holds wide characters
        /// and its capacity bounds what native code may write.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern bool GetProperty(int PropertyId, StringBuilder arrayData);

        /// <summary>
        /// DeviceID goes in as a string, and the result comes back through the caller-sized
        /// StringBuilder.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern bool GetPrivateWIAProperty(string DeviceID, int PropertyId, bool bGUID, StringBuilder resultValue);

        /// <summary>
        /// Range data comes back as text in the caller's StringBuilder.
        /// </summary>
        [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern bool GetRangeResolutionForFlatbed(StringBuilder arrayData);

         /// <summary>
         /// Feeder counterpart of the flatbed call, with the same buffer contract.
         /// </summary>
         [DllImport(DLL_WIA, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern bool GetRangeResolutionForFeeder(StringBuilder arrayData);

        /// <summary>
        /// Name of the image-processing library used by the rotate, crop and conversion calls
        /// below.
        /// </summary>
        public const System.String DLL_CIP = "CIP.dll";

        /// <summary>
        /// Unlike the WIA calls, no CallingConvention is set, so the platform default applies.
        /// SuppressUnmanagedCodeSecurity skips the per-call security stack walk under .NET
        /// Framework code access security.
        /// </summary>
        [DllImport(DLL_CIP, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [SuppressUnmanagedCodeSecurity]
        public static extern Int32 Wrc_CIP_RotateLR(String input, String output, float rotateType);

        /// <summary>
        /// The Boolean argument marshals as a four-byte BOOL.
        /// </summary>
        [DllImport(DLL_CIP, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [SuppressUnmanagedCodeSecurity]
        public static extern void CancelSaving(Boolean stop);

        /// <summary>
        /// Takes input and output paths as wide strings, plus a Boolean flag.
        /// </summary>
        [DllImport(DLL_CIP, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [SuppressUnmanagedCodeSecurity]
        public static extern Int32 Wrc_CIP_RotateFlip(String input, String output, Boolean fLipType);

        /// <summary>
        /// Four integer crop values and two float values are passed by value, in the order
        /// declared.
        /// </summary>
        [DllImport(DLL_CIP, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Int32 Wrc_CIP_Crop(String input, String output, Int32 cropX, Int32 cropY, Int32 cropW, Int32 cropH, float radioX, float radioY);

        /// <summary>
        /// All three strings, password included, are sent as wide strings.
        /// </summary>
        [DllImport(DLL_CIP, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Int32 convert_file_to_pdf(String input, String output, String passWord);

        /// <summary>
        /// String[] marshals as an array of pointers to wide strings, and num must equal the array
        /// length. For example, three page files need num = 3.
        /// </summary>
        [DllImport(DLL_CIP, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Int32 convert_multi_file_to_pdf(String[] PathInput, Int32 num, String output, String passWord);

        /// <summary>
        /// Same array and count contract as convert_multi_file_to_pdf, without a password.
        /// </summary>
        [DllImport(DLL_CIP, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Int32 convert_multi_file_to_tiff(String[] PathInput, Int32 num, String output);

        /// <summary>
        /// The inputs are explicitly LPWStr, and the result is written into the StringBuilder,
        /// whose capacity must be large enough.
        /// </summary>
        [DllImport(DLL_WIA, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getIpAddress([MarshalAs(UnmanagedType.LPWStr)] string DeviceName, [MarshalAs(UnmanagedType.LPWStr)] string KeyName, StringBuilder ipAddress);

        /// <summary>
        /// Same pattern as getIpAddress, returning the serial number in the caller's buffer.
        /// </summary>
        [DllImport(DLL_WIA, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getSerialNumber([MarshalAs(UnmanagedType.LPWStr)] string DeviceName, [MarshalAs(UnmanagedType.LPWStr)] string KeyName, StringBuilder serialNumber);

        /// <summary>
        /// Same pattern as getIpAddress, returning a path in the caller's buffer.
        /// </summary>
        [DllImport(DLL_WIA, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getIconPath([MarshalAs(UnmanagedType.LPWStr)] string DeviceName, [MarshalAs(UnmanagedType.LPWStr)] string KeyName, StringBuilder iconPath);

       
        #region Locale API

        /// <summary>
        /// The buffer is a raw IntPtr, so the caller manages the memory. A common pattern calls
        /// once with a zero pointer to learn the required character count, allocates that many wide
        /// characters, then calls again.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetThreadPreferredUILanguages(uint dwFlags, ref uint pulNumLanguages, IntPtr pwszLanguagesBuffer, ref uint pcchLanguagesBuffer);

        /// <summary>
        /// The int result is nonzero when the window was previously visible.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        /// <summary>
        /// Nonzero result means the window was brought to the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Nonzero when the window is minimized.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int IsIconic(IntPtr hWnd);

        /// <summary>
        /// The reliability contract lets this call run inside constrained execution regions, such
        /// as a SafeHandle release, without being treated as corrupting state.
        /// </summary>
        [DllImport("kernel32.dll")]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern bool FindClose(IntPtr handle);

        /// <summary>
        /// Returns the user's default locale identifier as an int.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GetUserDefaultLCID();

        /// <summary>
        /// The SYSGEOTYPE enum value is passed as its underlying integer.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GetUserGeoID(Enum.SYSGEOTYPE geoType);

        /// <summary>
        /// Default Ansi charset, so cchData counts single-byte characters in lpGeoData, and
        /// unmappable characters throw.
        /// </summary>
        [DllImport("kernel32.dll", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern int GetGeoInfo(int geoid, Enum.SYSGEOTYPE geoType, StringBuilder lpGeoData, int cchData, Int16 langid);

        #endregion Locale API

        #region Window Manager
        /// <summary>
        /// CharSet.Auto resolves to the wide export. The driver-info buffer is a raw IntPtr, so
        /// callers first learn the size from pcbNeeded, allocate, call again, and then read the
        /// count written to the last parameter.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint="EnumPrinterDrivers", SetLastError=true, CharSet=CharSet.Auto, BestFitMapping=false, ThrowOnUnmappableChar=true)]
	    static public extern bool EnumPrinterDrivers(string pName, string pEnvironment, uint level, IntPtr pDriverInfo, uint cdBuf, ref uint pcbNeeded, ref uint pcRetruned ) ;
	
        #endregion Window Manager

        #region DDMIFLIB
        /// <summary>
        /// The entry point carries a leading underscore, and DriverName marshals as an array of
        /// wide-string pointers. lplVersion is written back as a pointer-sized unsigned value.
        /// </summary>
        [DllImport("DDMIFLib.dll", EntryPoint = "_APIGetDriverInfoDDMIF", CharSet=CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
	    public static extern bool APIGetDriverInfoDDMIF(string[] DriverName, ref UIntPtr lplVersion, StringBuilder DllName, IntPtr key);

        /// <summary>
        /// dValue is written back by the native call, and info receives text in the caller-sized
        /// buffer.
        /// </summary>
        [DllImport("DDMIFLib.dll", EntryPoint = "_APIGetDriverInfoPrinterDriverData", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
	    public static extern bool APIGetDriverInfoPrinterDriverData(string[] DriverName, ref uint dValue, StringBuilder info);

        /// <summary>
        /// nSize is passed alongside the two StringBuilder buffers for native code to use as a
        /// length.
        /// </summary>
        [DllImport("DDMIFLib.dll", EntryPoint = "_APIGetDriverTypePrinterDriverData", CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)] 
	    public static extern bool APIGetDriverTypePrinterDriverData(string[] DriverName, StringBuilder DllName, StringBuilder type, Int32 nSize);
        #endregion DDMIFLIB

        #region Resource API

        /// <summary>
        /// lpName and lpType are IntPtr, so integer resource ids can be passed as well as string
        /// pointers. The result feeds LoadResource, then LockResource, with SizeofResource giving
        /// the byte length of the locked data.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern IntPtr FindResource(IntPtr hModule, IntPtr lpName, IntPtr lpType);

        /// <summary>
        /// Takes the module and the FindResource result, and returns a handle for LockResource.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        /// <summary>
        /// Returns a pointer to the resource bytes. It is read only, so it should be copied rather
        /// than modified.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr LockResource(IntPtr hResData);

        /// <summary>
        /// Byte count of the resource, used to bound reads through the LockResource pointer.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern Int32 SizeofResource(IntPtr hModule, IntPtr hResInfo);

        /// <summary>
        /// Each module handle returned should be released with FreeLibrary once it is no longer
        /// needed.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern IntPtr LoadLibrary(String lpFileName);

        /// <summary>
        /// dwFlags selects load behaviour, for example loading a module only to read its resources.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern IntPtr LoadLibraryEx(String lpFileName, IntPtr hFile, Int32 dwFlags);

        /// <summary>
        /// Decrements the module reference count taken by LoadLibrary or LoadLibraryEx.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// nSize is counted in characters. Passing IntPtr.Zero as the module yields the path of the
        /// current process executable.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Int32 GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, Int32 nSize);

        /// <summary>
        /// The buffer is a raw pointer with an explicit byte length, so the caller allocates and
        /// frees it.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetSetOption(IntPtr hInternet, Int32 dwOption, IntPtr lpBuffer, Int32 lpdwBufferLength);

        #endregion Resource API

        #region JMLibGlue

        /// <summary>
        /// Name of the job-monitor interface library used by the JMLIBIF calls below.
        /// </summary>
        public const System.String DLL_JMLibIF = "JMLibIFDLL.dll";

        /// <summary>
        /// Values are passed to JMLIBIF_Initialize as their underlying int.
        /// </summary>
        public enum JMLibMonitor
        {
            /// <summary>
            /// Explicitly 0; the next member follows as 1.
            /// </summary>
            JMLibMonitor_PSH = 0,
            /// <summary>
            /// Implicitly 1, one more than JMLibMonitor_PSH.
            /// </summary>
            JMLibMonitor_DocMon,
        }

        /// <summary>
        /// The monitor choice goes as an int under Cdecl, and the Boolean result is read as a
        /// four-byte BOOL.
        /// </summary>
        [DllImport(DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Boolean JMLIBIF_Initialize(JMLibMonitor nMonitor);

        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        [DllImport(DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern void JMLIBIF_Finalize();

        /// <summary>
        /// elementsCountOfFileName is a count of wide characters and must not exceed the
        /// StringBuilder capacity.
        /// </summary>
        [DllImport(DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Boolean JMLIBIF_FindFile(StringBuilder fileName, int elementsCountOfFileName);

        /// <summary>
        /// Returns a raw native pointer that the marshaller neither copies nor frees, so releasing
        /// it is left to calls into this library.
        /// </summary>
        [DllImport(DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern IntPtr JMLIBIF_ReadAndDelete(String fileName);

        /// <summary>
        /// Members count up from 0, so JMLibParamType_Post is 4.
        /// </summary>
        public enum JMLibParamType
        {
            /// <summary>
            /// Explicit 0; the following members are 1, 2 and 3.
            /// </summary>
            JMLibParamType_1 = 0,
            /// <summary>
            /// Implicitly 1.
            /// </summary>
            JMLibParamType_2,
            /// <summary>
            /// Implicitly 2.
            /// </summary>
            JMLibParamType_3,
            /// <summary>
            /// Implicitly 3.
            /// </summary>
            JMLibParamType_4,
            /// <summary>
            /// Implicitly 4.
            /// </summary>
            JMLibParamType_Post,
        }

        /// <summary>
        /// Members count up from 0, so JMLibGroupType_Composite is 3.
        /// </summary>
        public enum JMLibGroupType
        {
            /// <summary>
            /// Explicit 0.
            /// </summary>
            JMLibGroupType_None = 0,
            /// <summary>
            /// Implicitly 1.
            /// </summary>
            JMLibGroupType_Single,
            /// <summary>
            /// Implicitly 2.
            /// </summary>
            JMLibGroupType_Multi,
            /// <summary>
            /// Implicitly 3.
            /// </summary>
            JMLibGroupType_Composite,
        }

        /// <summary>
        /// Both ref enums are overwritten by native code. The three StringBuilders must be given
        /// enough capacity beforehand, because no sizes are passed.
        /// </summary>
        [DllImport(NativeMethods.DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Boolean JMLIBIF_GetPrinterInfo(IntPtr pPrinterInfo, StringBuilder friendlyName, StringBuilder portName, StringBuilder owner, ref JMLibParamType paramType, ref JMLibGroupType groupType);

        /// <summary>
        /// Returns an unsigned count, while the index parameter of JMLIBIF_GetJobInfoPtr is signed.
        /// </summary>
        [DllImport(NativeMethods.DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern UInt32 JMLIBIF_GetJobInfoNum(IntPtr pPrinterInfo);

        /// <summary>
        /// Returns a native pointer for the given index in the printer-info block, without copying
        /// it.
        /// </summary>
        [DllImport(NativeMethods.DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern IntPtr JMLIBIF_GetJobInfoPtr(IntPtr pPrinterInfo, Int32 index);

        /// <summary>
        /// No buffer sizes are passed, so each StringBuilder's capacity alone bounds what native
        /// code writes. The ref Boolean stapler is marshalled as a four-byte BOOL.
        /// </summary>
        [DllImport(NativeMethods.DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Boolean JMLIBIF_GetJobInfo(IntPtr pPrinterInfo, StringBuilder jobId, StringBuilder jobName, StringBuilder outputDest, StringBuilder recipientName, StringBuilder recipientNumber, ref Controller.DataObject.JMLibJobType jobType, ref Int32 time, ref UInt32 delayedTime, ref Boolean stapler, StringBuilder portName, StringBuilder password);

        /// <summary>
        /// Takes the same printer-info pointer that the JMLIBIF_GetXxx calls read from.
        /// </summary>
        [DllImport(NativeMethods.DLL_JMLibIF, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern void JMLIBIF_FreePrinterInfo(IntPtr pPrinterInfo);

        #endregion JMLibGlue

        #region Linker bitwise

        /// <summary>
        /// No CharSet is set, so the port name and the returned address buffer are ANSI. The native
        /// int result is returned as the ConnectionType enum.
        /// </summary>
        [DllImport("fbzarl32.dll", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Enum.ConnectionType GetIPAddressFromPort(String a_szPortName, StringBuilder a_szIPAddress);

        /// <summary>
        /// Same as GetIPAddressFromPort, with the UNC name as an extra ANSI input.
        /// </summary>
        [DllImport("fbzarl32.dll", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern Enum.ConnectionType GetIPAddressFromPortAndPrinter(String a_szPortName, String a_szUNCName, StringBuilder a_szIPAddress);

        #endregion Linker bitwise

        #region PrinterSupplyInfo

        /// <summary>
        /// Compares strings with runs of digits taken as numbers, so "page2" sorts before "page10"
        /// where an ordinal compare would put it after. The result is negative, zero or positive.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int StrCmpLogicalW(String x, String y);

        /// <summary>
        /// Returns the window that holds mouse capture on this thread, or IntPtr.Zero when there is
        /// none.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetCapture();

        /// <summary>
        /// ExactSpelling with the explicit W entry point binds the Unicode export directly. A
        /// handle returned in phPrinter must later be passed to ClosePrinter.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern bool OpenPrinter(String pPrinterName, out IntPtr phPrinter, Int32 pDefault);

        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(int hPrinter);

        /// <summary>
        /// Closes a printer handle obtained from OpenPrinter.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Closes the change handle returned by FindFirstPrinterChangeNotification.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool FindClosePrinterChangeNotification(IntPtr hChange);

        /// <summary>
        /// Returns a waitable change handle, or INVALID_HANDLE_VALUE when it fails. After each
        /// signal, FindNextPrinterChangeNotification reads what changed.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr FindFirstPrinterChangeNotification([In] IntPtr hPrinter, [In] Int32 fwFlags, [In] Int32 fwOptions, [In][MarshalAs(UnmanagedType.LPStruct)] Controller.Device.PRINTER_NOTIFY_OPTIONS pPrinterNotifyOptions);

        /// <summary>
        /// pdwChange receives the change flags. A non-null lppPrinterNotifyInfo points to
        /// winspool-allocated data that is released with FreePrinterNotifyInfo.
        /// </summary>
        [DllImport("winspool.drv",SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool FindNextPrinterChangeNotification([In] IntPtr hChangeObject, out Int32 pdwChange,[In] [MarshalAs(UnmanagedType.LPStruct)] Controller.Device.PRINTER_NOTIFY_OPTIONS pPrinterNotifyOptions,out IntPtr lppPrinterNotifyInfo);

        #endregion PrinterSupplyInfo
    }
}
