// Stand-in for the maker's DCFA module (OEMString.DCFAModuleDefine), the decoder that unpacks the
// signing certificate embedded in Common/Cryptography.cs. The key material is withheld, so this
// stand-in never decodes anything: every call reports failure and no key is made.
namespace PrintScanHub.Common
{
    /// <summary>
    /// The DCFA module's calls as Cryptography makes them; a negative result means failure.
    /// </summary>
    public static class DCFAModule
    {
        private const int FAILED = -1;

        /// <summary>
        /// Size of the data that packed would unpack to.
        /// </summary>
        public static int PSize(byte[] packed)
        {
            return FAILED;
        }

        /// <summary>
        /// Unpacks data with seed into result.
        /// </summary>
        public static int DataDC(byte[] seed, byte[] data, byte[] result)
        {
            return FAILED;
        }
    }
}
