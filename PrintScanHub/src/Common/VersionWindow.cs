/*
 * Maps the running Windows version to an OS_SYSTEM value. The platform and major and minor numbers
 * come from Environment.OSVersion. The service-pack string and product type come from the native
 * GetVersionEx call. If that native call fails, UN_KNOWN is returned without looking at the
 * version. Any combination not matched below also stays UN_KNOWN, for example a major version
 * above 6, or a 9x minor version other than 0, 10 or 90. The value is recomputed on every read.
 */
using PrintScanHub.Enum;
using System;
using System.Runtime.InteropServices;

namespace PrintScanHub.Common
{
    public class VersionWindow
    {
        public static OS_SYSTEM NameOS
        {
            get
            {
                OS_SYSTEM name = OS_SYSTEM.UN_KNOWN;
                OperatingSystem osInfo = Environment.OSVersion;

                NativeMethods.OSVERSIONINFOEX osVersionInfo;
                osVersionInfo = new NativeMethods.OSVERSIONINFOEX();
                // The size field must hold the struct's marshaled size before the call so the
                // native function knows which structure layout it is filling.
                osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeMethods.OSVERSIONINFOEX));

                if (NativeMethods.GetVersionEx(ref osVersionInfo))
                {
                    // The version numbers used for matching come from Environment.OSVersion, not
                    // from the structure just filled; only szCSDVersion and wProductType are read
                    // from it.
                    int majorVersion = osInfo.Version.Major;
                    int minorVersion = osInfo.Version.Minor;
                    PlatformID id = osInfo.Platform;

                    switch (id)
                    {
                        // Win32S and WinCE are named from the platform alone, ignoring the version
                        // numbers.
                        case PlatformID.Win32S:
                            name = OS_SYSTEM.WINDOWS_31;
                            break;
                        case PlatformID.WinCE:
                            name = OS_SYSTEM.WINDOWS_CE;
                            break;
                        case PlatformID.Win32Windows:
                            // Only major version 4 is examined on the 9x platform; any other major
                            // version leaves UN_KNOWN.
                            if (majorVersion == 4)
                            {
                                // The service-pack string is compared exactly. For example, 4.0
                                // with "C" gives WINDOWS_95_OSR2, and any other string gives plain
                                // WINDOWS_95.
                                string csdVersion = osVersionInfo.szCSDVersion;
                                switch (minorVersion)
                                {
                                    case 0:
                                        if (csdVersion.Equals("B") || csdVersion.Equals("C"))
                                            name = OS_SYSTEM.WINDOWS_95_OSR2;
                                        else
                                            name = OS_SYSTEM.WINDOWS_95;
                                        break;
                                    case 10:
                                        if (csdVersion.Equals("A"))
                                            name = OS_SYSTEM.WINDOWS_98_SECOND_EDITION;
                                        else
                                            name = OS_SYSTEM.WINDOWS_98;
                                        break;
                                    case 90:
                                        name = OS_SYSTEM.WINDOWS_ME;
                                        break;
                                }
                            }
                            break;
                        case PlatformID.Win32NT:
                            // Product type 1 selects the client name and 3 the server name; any
                            // other value, such as 2, leaves UN_KNOWN under majors 4 and 6.
                            byte productType = osVersionInfo.wProductType;
                            switch (majorVersion)
                            {
                                // Every 3.x version maps to NT 3.51, whatever the minor number.
                                case 3:
                                    name = OS_SYSTEM.WINDOWS_NT_351;
                                    break;
                                case 4:
                                    switch (productType)
                                    {
                                        case 1:
                                            name = OS_SYSTEM.WINDOWS_NT_40;
                                            break;
                                        case 3:
                                            name = OS_SYSTEM.WINDOWS_NT_40_SERVER;
                                            break;
                                    }
                                    break;
                                // Major 5 ignores the product type; only minors 0, 1 and 2 are
                                // recognized.
                                case 5:
                                    switch (minorVersion)
                                    {
                                        case 0:
                                            name = OS_SYSTEM.WINDOWS_2000;
                                            break;
                                        case 1:
                                            name = OS_SYSTEM.WINDOWS_XP;
                                            break;
                                        case 2:
                                            name = OS_SYSTEM.WINDOWS_SERVER_2003;
                                            break;

                                    }
                                    break;
                                // Under major 6, minors 0 to 3 are matched, each split by product
                                // type.
                                case 6:
                                    switch (minorVersion)
                                    {
                                        case 0:
                                            switch (productType)
                                            {
                                                case 1:
                                                    name = OS_SYSTEM.WINDOWS_VISTA;
                                                    break;
                                                case 3:
                                                    name = OS_SYSTEM.WINDOWS_SERVER_2008;
                                                    break;
                                            }
                                            break;
                                        case 1:
                                            switch (productType)
                                            {
                                                case 1:
                                                    name = OS_SYSTEM.WINDOWS_7;
                                                    break;
                                                case 3:
                                                    name = OS_SYSTEM.WINDOWS_SERVER_2008_R2;
                                                    break;
                                            }
                                            break;
                                        case 2:
                                            switch (productType)
                                            {
                                                case 1:
                                                    name = OS_SYSTEM.WINDOWS_8;
                                                    break;
                                                case 3:
                                                    name = OS_SYSTEM.WINDOWS_SERVER_2012_R2;
                                                    break;
                                            }
                                            break;
                                        // Minor 3 yields the same pair of values as minor 2, so
                                        // 6.2 and 6.3 report identically.
                                        case 3:
                                            switch (productType)
                                            {
                                                case 1:
                                                    name = OS_SYSTEM.WINDOWS_8;
                                                    break;
                                                case 3:
                                                    name = OS_SYSTEM.WINDOWS_SERVER_2012_R2;
                                                    break;
                                            }
                                            break;
                                    }
                                    break;
                            }
                            break;
                    }
                }

                return name;
            }
        }
    }
}
