/*
 * Helpers for building a JWT: they serialize data-contract objects to JSON text and convert bytes
 * to and from Base64URL. JWSHeader and Payload are the contracts whose field names become the JSON
 * keys.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// SignedJWTを試すためのヘルパクラス
    /// "Signed JWT" https://tools.ietf.org/html/draft-ietf-oauth-jwt-bearer-08#section-2.1
    /// </summary>

    internal class SignedJWT2
    {

        // JSONのDecode/Encodeヘルパー

        public static string ToJSONString(Type type, object target)
        {
            // The serializer writes to a memory stream that is rewound before reading; without
            // that, ReadToEnd would start at the end and return nothing.
            Stream stream = new MemoryStream();
            var serializer = new DataContractJsonSerializer(type);
            serializer.WriteObject(stream, target);
            stream.Position = 0;
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        // BASE64_URL_SAFE Decode/Encodeヘルパー

        public static byte[] DecodeBase64URLSafe(string source)
        {
            // Padding brings the length up to a multiple of four: length 6 gets (4 - 2) % 4 = 2
            // '=' characters, and length 8 gets none.
            return System.Convert.FromBase64String(
            source.Replace('_', '/').Replace('-', '+') // BASE64URLではなくBASE64で処理するため文字置換
            .PadRight(source.Length + (4 - source.Length % 4) % 4, '=')); // length=0 mod 4になるようパディング
        }

        /// <summary>
        /// Strips all trailing '=' and turns '/' and '+' into '_' and '-', the reverse of
        /// DecodeBase64URLSafe.
        /// </summary>
        public static string EncodeBase64URLSafe(byte[] source)
        {
            return System.Convert.ToBase64String(source).TrimEnd("=".ToCharArray()) // パディング削除
            .Replace('/', '_').Replace('+', '-'); // BASE64ではなくBASE64URLにするため文字置換
        }
    }


    // JSONにSerialize/DesirializeするためのData Contracts

    [DataContract]
    internal class JWSHeader
    {
        /// <summary>
        /// Each DataMember field is serialized under its own name, so renaming a field changes the
        /// JSON key.
        /// </summary>
        [DataMember]
        public string alg;
        [DataMember]
        public string typ;
    }

    [DataContract]
    internal class Payload
    {
        /// <summary>
        /// Seconds since the Unix epoch, as CreateJWT computes it.
        /// </summary>
        [DataMember]
        public long exp;
        [DataMember]
        public string sub;
        [DataMember]
        public string aud;
        [DataMember]
        public string iss;
    }
}
