/*
 * Wraps DataContractJsonSerializer to turn JSON text or an HTTP response body into a typed object,
 * and to turn an object back into JSON text. Every method builds a fresh serializer through
 * CreateJsonSerializer for the type argument, so the type argument, not the runtime type of the
 * value, decides which data contract is used.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// JsonHelper
    /// Simply serialize and deserialize
    /// </summary>
    public class JsonParser
    {
        /// <summary>
        /// Parse Json String
        /// </summary>
        public static T Parse<T>(string jsonString)
        {
            DataContractJsonSerializer serializer = CreateJsonSerializer<T>();
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            return (T)serializer.ReadObject(stream);
        }

        /// <summary>
        /// Read the stream from the response and parse it.
        /// </summary>
        public static async Task<T> Parse<T>(CloudResponse response)
        {
            DataContractJsonSerializer serializer = CreateJsonSerializer<T>();
            // The body is read as a stream and deserialized directly, so the response must carry
            // an HTTP response with content. The stream is disposed once the object has been read.
            using (var stream = await response.HttpResponse.Content.ReadAsStreamAsync())
            {
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Convert object to json string
        /// </summary> 
        public static string ParseToString<T>(object obj)
        {
            DataContractJsonSerializer serializer = CreateJsonSerializer<T>();
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                // Writing leaves the position at the end, so the stream is rewound before the JSON
                // is read back as text with the reader's default UTF-8 decoding.
                stream.Position = 0;

                StreamReader sr = new StreamReader(stream);
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Parse Services
        /// </summary>
        public static async Task<ListService> ParseServices(CloudResponse response)
        {
            ListService services = null;

            services = await JsonParser.Parse<ListService>(response);

            if (services == null)
            {
                return null;
            }

            return services;
        }

        private static DataContractJsonSerializer CreateJsonSerializer<T>()
        {
            return new DataContractJsonSerializer(typeof(T));
        }

    }
}
