using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

//*DOCUMENT_DEVICE_PORTAL_LIBRARY_CUT_BEGIN*
namespace PrintScanHub.Common
{
    class Cryptography : DocumentDevicePortalLibrary.Common.CryptographyAdapter
    {
        private static byte[] GetCryptoData()
        {
            var cSharpSample = @"<ENCRYPTED_CERTIFICATE_BASE64_PLACEHOLDER>";
            return Convert.FromBase64String(cSharpSample);
        }

        private static byte[] GetSeed()
        {
            var cSharpSample = @"<SEED_BASE64_PLACEHOLDER>";
            return Convert.FromBase64String(cSharpSample);
        }

        public override byte[] GetSecretKey(string part1, string part2)
        {
            var crsc = GetSeed();
            var data = GetCryptoData();

            // A negative size means the data could not be unpacked; the caller then gets null
            // instead of a key.
            var size = DCFAModule.PSize(data);

            if (size < 0)
                return null;

            var result = new byte[size];

            if (DCFAModule.DataDC(crsc, data, result) < 0)
                return null;

            var fl = new X509Certificate2(result, pw);

            // The cast assumes the certificate carries an RSA private key held by a CryptoAPI
            // provider; any other key type throws here.
            var p = (RSACryptoServiceProvider)fl.PrivateKey;

            // Reopens the same key container under provider type 24 (PROV_RSA_AES) so the key can
            // sign with SHA-256.
            var csp = new CspParameters()
            {
                ProviderName = null,
                ProviderType = 24,
                KeyNumber = (int)p.CspKeyContainerInfo.KeyNumber,
                KeyContainerName = p.CspKeyContainerInfo.KeyContainerName
            };

            var p1 = new RSACryptoServiceProvider(csp);

            // The signed text is part1, a dot, then part2, as UTF-8.
            var sign = p1.SignData(
                System.Text.Encoding.UTF8.GetBytes(part1 + "." + part2),
                new SHA256CryptoServiceProvider());

            return sign;
        }

        private static string pw = @"";
    }
}
//*DOCUMENT_DEVICE_PORTAL_LIBRARY_CUT_END*
