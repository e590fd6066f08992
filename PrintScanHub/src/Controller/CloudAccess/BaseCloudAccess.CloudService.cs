using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Model.CloudService;

namespace PrintScanHub.Controller.CloudAccess
{
    public partial class BaseCloudAccess
    {
        /// <summary>
        /// One GET request to the cloud service: the URL, its query parameters in the order added
        /// (a name may repeat) and the token it carries. Nested here because the library's
        /// Entities.CloudService, which every user of this class imports, has the same name.
        /// </summary>
        public class CloudService
        {
            #region Member variables

            private readonly string m_Url;
            private readonly CloudContext m_Context;
            private readonly CancellationTokenSource m_TokenSource;
            private readonly bool m_Stream;
            private readonly List<KeyValuePair<string, string>> m_Parameters = new List<KeyValuePair<string, string>>();

            #endregion

            #region Constructor

            private CloudService(string url, CloudContext context, CancellationTokenSource tokenSource, CloudTokenInfo tokenInfo, bool stream)
            {
                m_Url = url;
                m_Context = context;
                m_TokenSource = tokenSource;
                m_Stream = stream;
                TokenInfo = tokenInfo;
            }

            /// <summary>
            /// A request to url through the context's proxy and credentials. With stream, the answer
            /// is handed on when its headers are read, and its content is read as it arrives.
            /// </summary>
            public static CloudService CreateService(string url, CloudContext context, CancellationTokenSource tokenSource, CloudTokenInfo tokenInfo, bool stream = false)
            {
                return new CloudService(url, context, tokenSource, tokenInfo, stream);
            }

            #endregion

            #region Property

            /// <summary>
            /// The tokens; the access token is read at each RequestAsync, so a refresh takes effect
            /// on the retry.
            /// </summary>
            public CloudTokenInfo TokenInfo { get; set; }

            #endregion

            #region Functions

            public void AddQueryParameter(string name, string value)
            {
                m_Parameters.Add(new KeyValuePair<string, string>(name, value));
            }

            /// <summary>
            /// The URL with the query: each name and value URL-encoded, pairs joined with "&amp;".
            /// </summary>
            public string BuildQueryRequest()
            {
                if (m_Parameters.Count == 0)
                {
                    return m_Url;
                }
                return m_Url + "?" + string.Join("&", m_Parameters.Select(p =>
                    Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }

            /// <summary>
            /// Sends the request; it may be sent again. Network failures throw HttpRequestException,
            /// a cancel TaskCanceledException.
            /// </summary>
            public async Task<CloudResponse> RequestAsync()
            {
                HttpClientHandler handler = new HttpClientHandler();
                if (m_Context.Proxy != null)
                {
                    handler.Proxy = m_Context.Proxy;
                    handler.UseProxy = true;
                }
                if (m_Context.Credentials != null)
                {
                    handler.Credentials = m_Context.Credentials;
                }
                HttpClient httpClient = new HttpClient(handler);
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, BuildQueryRequest());
                if (TokenInfo != null && !string.IsNullOrEmpty(TokenInfo.AccessToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", TokenInfo.AccessToken);
                }
                HttpResponseMessage response = await httpClient.SendAsync(request,
                    m_Stream ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead,
                    m_TokenSource != null ? m_TokenSource.Token : CancellationToken.None);
                return new CloudResponse() { HttpResponse = response };
            }

            #endregion
        }
    }
}
