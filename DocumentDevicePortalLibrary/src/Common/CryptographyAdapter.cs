namespace DocumentDevicePortalLibrary.Common
{
    /// <summary>
    /// Gives the key that signs the cloud client assertion; the application installs its own.
    /// </summary>
    public abstract class CryptographyAdapter
    {
        public static CryptographyAdapter cryptographyadapter;

        public abstract byte[] GetSecretKey(string part1, string part2);
    }
}
