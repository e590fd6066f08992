/*
 * Converts between plain strings and SecureString values. Any failure is logged through the shared
 * Logger and turned into an empty result instead of an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace PrintScanHub.Common.CredentialManagement
{
    [SuppressUnmanagedCodeSecurity]
    internal static class SecureStringHelper
    {
        // Creates a SecureString from a plain string
        internal static SecureString CreateSecureString(string plainString)
        {
            try
            {
                // Null or empty input yields a new empty SecureString that, unlike the converted
                // result, is left writable.
                if (string.IsNullOrEmpty(plainString))
                    return new SecureString();

                unsafe
                {
                    // Pinning the string gives a stable char pointer, and the SecureString
                    // constructor copies Length characters from it, so the pin only has to last
                    // through construction.
                    fixed (char* pChars = plainString)
                    {
                        var chars = pChars;
                        var secString = new SecureString(chars, plainString.Length);
                        secString.MakeReadOnly();
                        return secString;
                    }
                }
            }
            catch (Exception ex)
            {
                DocumentDevicePortalLibrary.Common.Logger.WriteError(ex);
                return new SecureString();
            }
        }

        // Converts a SecureString into a plain string
        internal static string CreateString(SecureString secureString)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                if (secureString == null || secureString.Length == 0)
                    return string.Empty;

                // The BSTR is an unmanaged copy of the secret, and the finally block zeroes and
                // frees it even when PtrToStringBSTR throws; the returned managed string stays in
                // memory as ordinary text.
                valuePtr = Marshal.SecureStringToBSTR(secureString);
                var str = Marshal.PtrToStringBSTR(valuePtr);
                return str;
            }
            catch (Exception ex)
            {
                DocumentDevicePortalLibrary.Common.Logger.WriteError(ex);
                return string.Empty;
            }
            finally
            {
                if (valuePtr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(valuePtr);
            }
        }
    }
}
