using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading;
using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    /// <summary>
    /// Fetches the important notices of each product code from the distribution server: one GET
    /// per code with the values of ImportantNoticeRequestData as query and the keys as headers.
    /// A reply other than 200 is thrown as an HttpRequestException with the server's error text.
    /// </summary>
    public class ImportantNoticeProvider : IImportantNoticeProvider
    {
        #region Fields

        private const string HEADER_API_KEY = "X-Api-Key";
        private const string HEADER_CLIENT_KEY = "X-Fx-Client-Key";

        /// <summary>
        /// A single client is shared by all instances. The keys are set on each message, not on the
        /// client, so instances with different keys do not interfere.
        /// </summary>
        private static readonly HttpClient m_HttpClient = new HttpClient();

        private string m_ServerURL;
        private string m_xApiKey;
        private string m_xFxClientKey;
        /// <summary>
        /// Until UpdateInfoProvider runs, the server address and the keys are null and every query
        /// value is sent empty.
        /// </summary>
        private ImportantNoticeRequestData m_RequestData = new ImportantNoticeRequestData();

        #endregion

        #region Methods

        /// <summary>
        /// Keeps the server address, keys and request values for the next Get.
        /// </summary>
        public void UpdateInfoProvider(string ServerURL, string xApiKey, string xFxClientKey, string ServiceID,
                                string Version, string Region, string Language)
        {
            m_ServerURL = ServerURL;
            m_xApiKey = xApiKey;
            m_xFxClientKey = xFxClientKey;
            m_RequestData = new ImportantNoticeRequestData()
            {
                ServiceID = ServiceID,
                Version = Version,
                Region = Region,
                Language = Language
            };
        }

        /// <summary>
        /// Fills NoticeDictionary with the notices of each product code. Returns false when the
        /// token is cancelled before all codes are read.
        /// </summary>
        public bool Get(List<string> ProductionCodeList, Dictionary<string, List<ImportantNoticeInfo>> NoticeDictionary,
            CancellationToken CancellationToken)
        {
            try
            {
                foreach (string code in ProductionCodeList)
                {
                    // Codes read before the cancellation stay in NoticeDictionary even though
                    // false is returned.
                    if (CancellationToken.IsCancellationRequested)
                    {
                        return false;
                    }

                    ImportantNoticeRequestData request = new ImportantNoticeRequestData()
                    {
                        ServiceID = m_RequestData.ServiceID,
                        ProductID = code,
                        Version = m_RequestData.Version,
                        Region = m_RequestData.Region,
                        Language = m_RequestData.Language
                    };
                    // A duplicate code in the list is fetched again, and the later result
                    // overwrites the earlier one.
                    NoticeDictionary[code] = GetNotices(request, CancellationToken);
                }
                return true;
            }
            catch (OperationCanceledException) when (CancellationToken.IsCancellationRequested)
            {
                Logger.WriteInfo("Cancel ImportantNoticeProvider.Get");
                return false;
            }
        }

        /// <summary>
        /// One request for one product code.
        /// </summary>
        private List<ImportantNoticeInfo> GetNotices(ImportantNoticeRequestData request, CancellationToken CancellationToken)
        {
            // Each value is escaped and a null value is sent empty; for example, region "a b"
            // becomes "region=a%20b". The query is appended after "?", so ServerURL must not
            // already contain one.
            string url = m_ServerURL + "?" + string.Join("&",
                Query("serviceId", request.ServiceID),
                Query("productId", request.ProductID),
                Query("version", request.Version),
                Query("region", request.Region),
                Query("language", request.Language));

            using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, url))
            {
                message.Headers.TryAddWithoutValidation(HEADER_API_KEY, m_xApiKey);
                message.Headers.TryAddWithoutValidation(HEADER_CLIENT_KEY, m_xFxClientKey);

                // The call blocks on the async operations, so Get has to run off any thread that
                // must stay responsive.
                using (HttpResponseMessage response = m_HttpClient.SendAsync(message, CancellationToken).GetAwaiter().GetResult())
                {
                    // The body is read before the status check, so the error body can be parsed
                    // too.
                    byte[] body = response.Content.ReadAsByteArrayAsync(CancellationToken).GetAwaiter().GetResult();
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        // If the error body does not fit BaseModel, the serializer throws instead
                        // of the HttpRequestException below.
                        ImportantNoticeParser.BaseModel error = ReadJson<ImportantNoticeParser.BaseModel>(body);
                        throw new HttpRequestException(string.Format("{0} {1}: {2}", error.Code, error.Status, error.Message));
                    }

                    ImportantNoticeParser.ImportantNoticeResponse reply = ReadJson<ImportantNoticeParser.ImportantNoticeResponse>(body);
                    // A reply without messages gives an empty list, so the code still gets an
                    // entry in the dictionary.
                    if (reply.Messages == null)
                    {
                        return new List<ImportantNoticeInfo>();
                    }
                    return reply.Messages.Select(x => new ImportantNoticeInfo() { Notice = x.CopyToImportantNotice() }).ToList();
                }
            }
        }

        private static string Query(string name, string value)
        {
            return name + "=" + Uri.EscapeDataString(value ?? string.Empty);
        }

        private static T ReadJson<T>(byte[] body)
        {
            using (MemoryStream stream = new MemoryStream(body))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }

        #endregion
    }
}
