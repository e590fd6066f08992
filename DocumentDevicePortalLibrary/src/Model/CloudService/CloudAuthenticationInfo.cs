/*
 * Builds an OAuth authorization-code request URL, takes the returned code out of a redirected URI,
 * and exchanges that code or a refresh token for tokens. It does the exchange by posting a form
 * body with a signed JWT client assertion to the token endpoint. NavigateWebToAuthorizationURL and
 * RefreshTokens both first store the server, client, scope and endpoint values in private
 * properties, which CreateJWT and the posting methods read later. In the code flow the order is
 * NavigateWebToAuthorizationURL, then Navigating with the redirected URI, then Navigated, which
 * sends the code that Navigating saved. Results are the raw response body or an error text, not
 * parsed tokens.
 */
using DocumentDevicePortalLibrary.Common;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    public class CloudAuthenticationInfo
    {
        /// <summary>
        /// The endpoint URLs are plain concatenations, so server "X" and authorize "/auth" give
        /// "X/auth". The returned URL adds response_type=code plus the client id, scope and
        /// redirect URI exactly as passed. The same stored values are reused later by the token
        /// request and the JWT.
        /// </summary>
        public string NavigateWebToAuthorizationURL(string server, string clientid, string redirecturi, string scope, string authorize, string accesstoken)
        {
            this.ServerURL = server;
            this.ClientID = clientid;
            this.RedirectURI = redirecturi;
            this.Scope = scope;
            this.PartOfAccessTokenURL = accesstoken;
            this.AuthorizationURL = CreateAuthorizationURL(ServerURL, authorize);
            this.AccessTokenURL = CreateAccessTokenURL(ServerURL, accesstoken);
            string url = string.Format(@"{0}?response_type=code&client_id={1}&scope={2}&redirect_uri={3}",
                this.AuthorizationURL, this.ClientID, this.Scope, this.RedirectURI);
            return url;
        }

        /// <summary>
        /// Stores every connection value again before posting, so a refresh works on an instance
        /// that never ran the authorization step. Returns the token response body, or an empty
        /// string on any failure.
        /// </summary>
        public async Task<string> RefreshTokens(string oldRefreshToken, string server, string clientid, string redirecturi, string scope, string authorize, string accesstoken, string header)
        {
            this.ServerURL = server;
            this.ClientID = clientid;
            this.RedirectURI = redirecturi;
            this.Scope = scope;
            this.PartOfAccessTokenURL = accesstoken;
            this.AuthorizationURL = CreateAuthorizationURL(ServerURL, authorize);
            this.AccessTokenURL = CreateAccessTokenURL(ServerURL, accesstoken);
            var result = await refreshTokenByJWT(oldRefreshToken, header);
            return result;
        }

        private string CreateAuthorizationURL(string ServerURL, string authorize)
        {
            return ServerURL + authorize;
        }

        private string CreateAccessTokenURL(string ServerURL, string accesstoken)
        {
            return ServerURL + accesstoken;
        }
        /// <summary>
        /// These hold the values captured by the two public entry points. CreateJWT reads ClientID,
        /// ServerURL and PartOfAccessTokenURL, and both token posts go to AccessTokenURL.
        /// </summary>
        private string ServerURL { get; set; } = "";
        private string ClientID { get; set; } = "";
        private string RedirectURI { get; set; } = "";
        private string Scope { get; set; } = "";
        private string AuthorizationURL { get; set; } = "";
        private string PartOfAccessTokenURL { get; set; } = "";
        private string AccessTokenURL { get; set; } = "";

        /// <summary>
        /// Stays null until Navigating runs, and getAccessToken reads its Length, so Navigating
        /// must be called before Navigated.
        /// </summary>
        private string AuthCode { get; set; }

        private string GetAccessTokenHeader { get; set; } = "";
        private string AccessToken { get; set; }

        private string ClientAssertionType { get; set; } = "";

        public Dictionary<string, String> tokenData = new Dictionary<string, String>();


        public bool Navigating(string absoluteUri)
        {
            // Cleared first so that a URI without a code leaves no earlier code behind for
            // Navigated to send.
            this.AuthCode = "";
            if (HasAuthenticationCode(absoluteUri))
            {
                AuthCode = GetAuthenticationCode(absoluteUri);
                if (AuthCode != null)
                {
                    return true;
                }
            }
            return false;
        }

        private string GetAuthenticationCode(string absoluteUri)
        {
            return GetUriQuery("code", absoluteUri);
        }

        private string GetErrorCodeFromHeader(string absoluteUri)
        {
            return GetUriQuery("error", absoluteUri);
        }

        private string GetErrorDescriptionFromHeader(string absoluteUri)
        {
            return GetUriQuery("error_description", absoluteUri);
        }

        /// <summary>
        /// Builds a pattern that lazily captures the value after "target=" up to the next ampersand
        /// or the end of the string. For "...?code=abc&amp;state=x" and target "code" it returns
        /// "abc". The first match anywhere in the URI wins, and no match gives an empty string. The
        /// value comes back as it appears, with no URL decoding.
        /// </summary>
        private string GetUriQuery(string target, string absoluteUri)
        {
            string targetRegEx =
                $@"{target}=(?<{target}>.*?)&|{target}=(?<{target}>.*?)$";
            Match match = Regex.Match(absoluteUri, targetRegEx);
            if (match.Success)
            {
                return match.Result("${" + target + "}");
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Only a substring test; GetAuthenticationCode does the actual extraction.
        /// </summary>
        private bool HasAuthenticationCode(string absoluteUri)
        {
            if (absoluteUri != null && absoluteUri.Contains("code="))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The header becomes the request's Content-Type, and client_assertion_type is put into the
        /// body as given.
        /// </summary>
        public async Task<string> Navigated(string header, string client_assertion_type)
        {
            GetAccessTokenHeader = header;
            ClientAssertionType = client_assertion_type;
            string result = await getAccessToken();
            return result;
        }


        private async Task<string> getAccessToken()
        {
            // With an empty code no request is sent, and the caller gets an empty string.
            if (AuthCode.Length == 0)
            {
                return string.Empty;
            }
            return await getAccessTokenByJWT();
        }

        private async Task<string> getAccessTokenByJWT()
        {
            var jwt = CreateJWT();

            // ClientAssertionType is joined into the format string itself, while the redirect URI,
            // code and JWT fill the placeholders.
            string body = string.Format(@"grant_type=authorization_code&redirect_uri={0}&code={1}&client_assertion_type=" + ClientAssertionType + "&client_assertion={2}",
                this.RedirectURI, this.AuthCode, jwt);

            var content = new StringContent(body);
            content.Headers.ContentType = new MediaTypeHeaderValue(GetAccessTokenHeader);
            string result = "";
            HttpResponseMessage response = null;
            // A new HttpClient is created and disposed for each request.
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    response = await httpClient.PostAsync(new Uri(AccessTokenURL), content);
                    // Only 200 counts as success; any other status, including other 2xx codes,
                    // goes to GetStringError.
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        result = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        result = GetStringError(response);
                    }
                }
                catch (HttpRequestException e)
                {
                    Logger.WriteError(e);
                    // response is still null when PostAsync itself threw, so GetStringError falls
                    // back to its fixed message.
                    result = GetStringError(response);
                }
                catch (Exception e)
                {
                    Logger.WriteError(e);
                    result = GetStringError(response);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the server's body only when the response has a JSON content type and a non-empty
        /// body, and logs that body. Otherwise it returns the fixed failure message. It blocks
        /// while reading the content.
        /// </summary>
        private string GetStringError(HttpResponseMessage response)
        {
            string errorMessage = "Failed to get access token.";
            if (response != null && response.Content != null && response.Content.Headers.ContentType != null
                && response.Content.Headers.ContentType.ToString().Contains("application/json"))
            {
                var task = response.Content.ReadAsStringAsync();
                string result = task.Result;
                Logger.WriteInfo("Result of server = {0}", result);
                if (!string.IsNullOrEmpty(result))
                {
                    errorMessage = result;
                }
            }
            return errorMessage;
        }

        private async Task<string> refreshTokenByJWT(string oldRefreshToken, string header)
        {
            var jwt = CreateJWT();

            // Unlike the code exchange, the assertion type here is a fixed URL-encoded value
            // rather than a caller argument.
            string body = string.Format(@"grant_type=refresh_token&refresh_token={0}&client_assertion_type=urn%3Aietf%3Aparams%3Aoauth%3Aclient-assertion-type%3Ajwt-bearer&client_assertion={1}",
                oldRefreshToken, jwt);

            var content = new StringContent(body);
            content.Headers.ContentType = new MediaTypeHeaderValue(header);
            string result = "";
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    HttpResponseMessage response = await httpClient.PostAsync(new Uri(AccessTokenURL), content);
                    // Any non-2xx status throws here and lands in the catch, so callers get an
                    // empty string rather than an error text.
                    response.EnsureSuccessStatusCode();
                    result = await response.Content.ReadAsStringAsync();
                    return result;
                }
                catch
                {
                    result = "Failed to refresh token.";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Assembles header.payload.signature, with each part Base64URL-encoded without padding.
        /// exp is the current UTC time plus 60 seconds in whole Unix seconds, cut down by the
        /// integer division. aud is ServerURL + ":443" + the token path, so "X" and "/token" give
        /// "X:443/token".
        /// </summary>
        private string CreateJWT()
        {
            // JWTのヘッダ作成
            string h = SignedJWT2.ToJSONString(typeof(JWSHeader), new JWSHeader { typ = "JWT", alg = "RS256" });
            // JWTのペイロード作成
            string p = SignedJWT2.ToJSONString(typeof(Payload), new Payload
            {
                exp = (DateTime.UtcNow.AddSeconds(60) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks / TimeSpan.TicksPerSecond,
                sub = ClientID,
                aud = ServerURL + @":443" + PartOfAccessTokenURL,
                iss = @"http://localhost"
            });
            // JWTヘッダのBASE64URL化
            string h64 = SignedJWT2.EncodeBase64URLSafe(Encoding.UTF8.GetBytes(h));
            // JWTペイロードのBASE64URL化
            string p64 = SignedJWT2.EncodeBase64URLSafe(Encoding.UTF8.GetBytes(p));
            // CryptographyAdapter receives the already encoded header and payload, and the bytes
            // it returns become the signature segment.
            byte[] bKigouSiki = CryptographyAdapter.cryptographyadapter.GetSecretKey(h64, p64);
            // SIGNATUREをBASE64URL化
            string s64 = SignedJWT2.EncodeBase64URLSafe(bKigouSiki);
            // シリアライズされたJWTの完成
            return h64 + "." + p64 + "." + s64;
        }
    }
}
