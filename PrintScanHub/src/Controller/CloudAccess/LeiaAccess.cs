/*
 * Adds cancellation-aware overloads for getting a WebRequest's request stream and response. It
 * also defines a BaseCloudAccess subclass that holds the current token pair, refreshes it and
 * uploads files. Cancelling the token aborts the request, and the resulting WebException is
 * rethrown as TaskCanceledException. LeiaAccess keeps its tokens in cti. When a service call
 * returns 401, or an upload throws a WebException, it exchanges the refresh token through AuthInfo
 * and parses the reply with AuthResult. It then stores the new pair, persists the refresh token
 * through SaveLoginStatus and sends a fresh request once.
 */
using System;
using System.Collections.Generic;
using System.Net;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PrintScanHub.Common;
using PrintScanHub.Properties;
using PrintScanHub.OEM;

namespace PrintScanHub.Controller.CloudAccess
{
    public static class WebRequestExtensions
    {
        /// <summary>
        /// Ties cancellation to the request: cancelling calls Abort, which makes the pending call
        /// fail and is reported as TaskCanceledException. The response is closed in finally before
        /// it is returned, so callers can use it only as a sign of success and must not read its
        /// body.
        /// </summary>
        public static async Task<WebResponse> GetResponseAsync(this WebRequest request, CancellationToken cancellationToken)
        {
            // Cancellation handler that aborts request
            using (cancellationToken.Register(() =>
                {
                    request.Abort();
                }, useSynchronizationContext: false))
            {
                WebResponse response = null;
                try
                {
                    response = await request.GetResponseAsync();
                    // Covers a cancel that arrives after the response has completed, so the caller
                    // still sees cancellation.
                    cancellationToken.ThrowIfCancellationRequested();

                    return response;
                }
                catch (WebException ex)
                {
                    // RequestCanceled is the status that Abort produces.
                    if (ex.Status == WebExceptionStatus.RequestCanceled)
                    {
                        throw new TaskCanceledException(ex.Message, ex);
                    }

                    // A failure with any other status while cancellation is requested is also
                    // reported as cancellation.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new TaskCanceledException(ex.Message, ex);
                    }
                    // Other web failures keep their original exception and stack.
                    throw;
                }
                finally
                {
                    // Cleanup
                    if (response != null)
                    {
                        response.Close();
                        response.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Same cancellation mapping as the response overload, but the stream is handed back open
        /// and the caller owns it.
        /// </summary>
        public static async Task<Stream> GetRequestStreamAsync(this WebRequest request, CancellationToken cancellationToken)
        {
            // Cancellation handler that aborts request
            using (cancellationToken.Register(() =>
            {
                request.Abort();
            }, useSynchronizationContext: false))
            {
                try
                {
                    var stream = await request.GetRequestStreamAsync();
                    cancellationToken.ThrowIfCancellationRequested();
                    return stream;
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.RequestCanceled)
                    {
                        throw new TaskCanceledException(ex.Message, ex);
                    }

                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new TaskCanceledException(ex.Message, ex);
                    }
                    throw;
                }
            }
        }
    }

    class LeiaAccess : BaseCloudAccess
    {
		/// <summary>
		/// Performs the refresh-token exchange used by both RefreshTokens overloads.
		/// </summary>
		protected override CloudAuthenticationInfo AuthInfo { get; set; } = new CloudAuthenticationInfo();
		/// <summary>
		/// Current token pair. Clear sets it to null, and the constructor may seed it with a
		/// refresh token only.
		/// </summary>
		private CloudTokenInfo cti;

        public override void SetTokenInfo(CloudTokenInfo x)
        {
            cti = x;
        }

        public override CloudTokenInfo GetTokenInfo()
        {
			return cti;
        }

        public override void Clear()
        {
            cti = null;
        }

        public LeiaAccess()
        {
            // The cryptography adapter is a shared static and is created only if nothing has set
            // it before.
            if (CryptographyAdapter.cryptographyadapter == null)
            {
                CryptographyAdapter.cryptographyadapter = new Cryptography();
            }
            // A kept sign-in (SaveLoginStatus) starts with its refresh token only; the first
            // request's 401 gets the access token.
            if (Settings.Default.KeepMeLoggedIn && !string.IsNullOrEmpty(Settings.Default.RefreshToken))
            {
                cti = new CloudTokenInfo(string.Empty, Settings.Default.RefreshToken);
            }
        }

		/// <summary>
		/// Sends the request once. On a 401 the tokens are refreshed and the request is sent a
		/// second time, and that second response is returned whatever its status. A failed refresh
		/// throws LeiaException with REFRESH_TOKEN_FAILD.
		/// </summary>
		protected override async Task<CloudResponse> RequestAsyncWithTokenValidation(CloudService service)
		{
            CloudResponse response = await service.RequestAsync();
            if (response != null && response.HttpResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                 if (await RefreshTokens(service))
                 {
                     response = await service.RequestAsync();

                     return response;
                 }   
                
                throw new LeiaException(string.Empty, Enum.LIEA_ERROR_CODE.REFRESH_TOKEN_FAILD);
            }

            return response;
        }

        /// <summary>
        /// Both tokens must be non-empty, so a constructor-seeded pair with an empty access token
        /// reports false until a refresh succeeds.
        /// </summary>
        public override bool HasToken()
        {
            CloudTokenInfo ti = GetTokenInfo();
            if (ti != null && !string.IsNullOrEmpty(ti.AccessToken) && !string.IsNullOrEmpty(ti.RefreshToken))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs a current pair, because GetTokenInfo() must be non-null to supply its refresh
        /// token. On success the new pair goes to this object and to service.TokenInfo, so the
        /// resent request uses it, and the refresh token is then persisted.
        /// </summary>
        private async Task<bool> RefreshTokens(CloudService service)
        {
            string templateStr = await AuthInfo.RefreshTokens(GetTokenInfo().RefreshToken,
                OEMString.URL_CLOUD_CERTIFICATION,
                Constants.AUTHENTICATE_CLIENT_ID, OEMString.AUTHENTICATE_REDIRECT_URI,
                Constants.AUTHENTICATE_SCOPE, Constants.AUTHENTICATE_REQUEST_URL_FOR_AUTHORIZE,
                Constants.AUTHENTICATE_REQUEST_URL_FOR_ACCESSTOKEN, Constants.AUTHENTICATE_GET_ACCESSTOKEN_HEADER);
            var result = new AuthResult(templateStr);
            CloudTokenInfo cti1 = result.GetToken();

            if (cti1 != null)
            {
                SetTokenInfo(cti1);
                service.TokenInfo = cti1;
                SaveLoginStatus();
                return true;
            }

            return false;
        }

		/// <summary>
		/// Same exchange as the overload above but with no service to update; the upload path
		/// rebuilds its request from GetTokenInfo instead.
		/// </summary>
		private async Task<bool> RefreshTokens()
		{
            string templateStr = await AuthInfo.RefreshTokens(GetTokenInfo().RefreshToken,
                OEMString.URL_CLOUD_CERTIFICATION,
                Constants.AUTHENTICATE_CLIENT_ID, OEMString.AUTHENTICATE_REDIRECT_URI,
                Constants.AUTHENTICATE_SCOPE, Constants.AUTHENTICATE_REQUEST_URL_FOR_AUTHORIZE,
                Constants.AUTHENTICATE_REQUEST_URL_FOR_ACCESSTOKEN, Constants.AUTHENTICATE_GET_ACCESSTOKEN_HEADER);
            var result = new AuthResult(templateStr);
            CloudTokenInfo cti1 = result.GetToken();

            if (cti1 != null)
            {
                SetTokenInfo(cti1);
                SaveLoginStatus();
                return true;
            }

            return false;
		}

		/// <summary>
		/// With KeepMeLoggedIn set, the current refresh token is stored, or the stored one is left
		/// unchanged when no pair exists. Without it the stored token is blanked. Settings are
		/// saved in every case.
		/// </summary>
		public override void SaveLoginStatus()
        {
            if (Settings.Default.KeepMeLoggedIn)
            {
                CloudTokenInfo ti = GetTokenInfo();
                if (ti!=null)
                {
                    Settings.Default.RefreshToken = ti.RefreshToken;
                }
            }
            else
            {
                Settings.Default.RefreshToken = string.Empty;
            }
            Settings.Default.Save();
        }


        public override async Task UploadImage(string serviceId, string containerID, Dictionary<string, string> postData, string imageName, string filePath, string subject, CancellationTokenSource tokenSource)
        {
            try
            {
                // The container list is fetched first. Any status other than OK ends the upload
                // with a LeiaException whose code and message come from that result.
                CloudResult<ListContainer> containers = await GetContainers(serviceId, containerID, tokenSource);
                if (containers.HttpCode != HttpStatusCode.OK)
                {
                    Logger.WriteInfo(LogMessage.CLOUD_CONNECT_TO_SERVICE, serviceId, containers.HttpCode);
                    string message;
                    var errorCode = Utilities.GetLeiaErrorCode(containers, out message);
                    throw new LeiaException(message, errorCode);
                }

                // A sent request cannot be sent again, so the retry builds a new one with the
                // refreshed token.
                HttpWebRequest CreateUploadRequest(Uri uploadUri)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uploadUri);
                    CloudTokenInfo ti1 = GetTokenInfo();

                    if (ti1 != null)
                    {
                        // Without a token pair the request goes out with no Authorization header.
                        request.Headers["Authorization"] = "Bearer " + ti1.AccessToken;
                    }

                    if (CloudContext.Current.Proxy != null)
                    {
                        request.Proxy = CloudContext.Current.Proxy;
                    }

                    request.Method = Constants.METHOD_POST;
                    request.ContentType = Constants.MULTIPART_BOUDARY + Constants.BOUNDARY;
                    request.Accept = Constants.ACCEPT_ALL;
                    return request;
                }

                HttpWebRequest webRequest = CreateUploadRequest(new Uri(CreateUploadUrl(serviceId, containerID, tokenSource)));

                try
                {
					await UploadImage(webRequest, postData, imageName, filePath, subject, tokenSource);
                }
                catch (WebException webEx)
                {
                    // Any WebException triggers a refresh first, whatever its status, and a failed
                    // refresh ends the upload with REFRESH_TOKEN_FAILD.
                    Logger.WriteError(webEx);
                    //refresh token and retry
                    if (!await RefreshTokens())
                    {
						throw new LeiaException(string.Empty, Enum.LIEA_ERROR_CODE.REFRESH_TOKEN_FAILD);
                    }
                    // Only statuses other than 500, 501, 502, 503, 504 and 505 are retried, and
                    // only once. For example, a 401 gets a new request carrying the refreshed
                    // token, while a 503 is rethrown.
                    if (((HttpWebResponse)webEx.Response).StatusCode != HttpStatusCode.GatewayTimeout && ((HttpWebResponse)webEx.Response).StatusCode != HttpStatusCode.InternalServerError && ((HttpWebResponse)webEx.Response).StatusCode != HttpStatusCode.NotImplemented
                        && ((HttpWebResponse)webEx.Response).StatusCode != HttpStatusCode.BadGateway && ((HttpWebResponse)webEx.Response).StatusCode != HttpStatusCode.ServiceUnavailable && ((HttpWebResponse)webEx.Response).StatusCode != HttpStatusCode.HttpVersionNotSupported)
                    {
                        
                        //reset request credentials
                        webRequest = CreateUploadRequest(webRequest.RequestUri);
						//retry
						await UploadImage(webRequest, postData, imageName, filePath, subject, tokenSource);
						// A successful retry ends the upload; a failing retry propagates to the
						// outer handlers.
						return;
                    }
                    Logger.WriteError(webEx);
                    throw webEx;
                }
                catch (TaskCanceledException taskEx)
                {
                    Logger.WriteError(taskEx);
                    throw taskEx;
                }
                catch (LeiaException leiaEx)
                {
                    Logger.WriteError(leiaEx);
                    throw leiaEx;
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                    throw ex;
                }
            }
            catch (WebException webEx)
            {
                Logger.WriteError(webEx);
                throw webEx;
            }
            catch (TaskCanceledException taskEx)
            {
                Logger.WriteError(taskEx);
                throw taskEx;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

		/// <summary>
		/// Writes a multipart body in this order: the attribute part and the message part as text,
		/// then the raw file bytes, then the closing boundary. It then waits for the response,
		/// which serves only as the success signal.
		/// </summary>
		private async Task UploadImage(HttpWebRequest webRequest,  Dictionary<string, string> postData, string imageName, string filePath, string subject, CancellationTokenSource tokenSource)
		{
			try
			{
                Logger.WriteInfo("UploadImage 1");
				// Disposing the writer at the end also closes the request stream it wraps.
				using (StreamWriter streamWriter = new StreamWriter(await webRequest.GetRequestStreamAsync(tokenSource.Token)))
				{
                    Logger.WriteInfo("UploadImage 2" );
                    string sFileType = GetFileType(imageName);
                    DocumentDevicePortalLibrary.Common.Logger.WriteError("UploadImage 3");
                    streamWriter.Write(CreateBoundaryMessageAttr(imageName, sFileType, subject));
					streamWriter.Write(CreateBoundaryMessage(filePath, postData));
                    // Flushing before the file bytes keeps the buffered text ahead of them in the
                    // body; without it the header parts could land after the file.
                    streamWriter.Flush();
                    Logger.WriteInfo("UploadImage 4");

                    WriteFileByte(filePath, await webRequest.GetRequestStreamAsync(tokenSource.Token));
					streamWriter.Write(Constants.BREAK_LINE + Constants.DOUBLE_HYPHEN + Constants.BOUNDARY + Constants.DOUBLE_HYPHEN + Constants.BREAK_LINE);
					// The closing boundary must reach the stream before the response is requested.
					streamWriter.Flush();

					// The response is discarded, and completing without an exception is what marks
					// the upload as done.
					await webRequest.GetResponseAsync(tokenSource.Token);
				}
			}
			catch (WebException webEx)
			{
				Logger.WriteError(webEx);
				throw webEx;
			}
			catch (TaskCanceledException taskEx)
			{
				Logger.WriteError(taskEx);
				throw taskEx;
			}
            catch (Exception ex)
			{
				Logger.WriteError(ex);
				throw ex;
			}
            finally
            {
                Logger.WriteInfo("UploadImage end" );
            }
		}
    }
}
