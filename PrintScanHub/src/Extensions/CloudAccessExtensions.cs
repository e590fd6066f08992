using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Net;
using System.Net.Http;

using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.Common;

using PrintScanHub.Controller.CloudAccess;


namespace PrintScanHub.Extensions
{
    /// <summary>
    /// Extension methods for the <see cref="CloudAccess"/> class.
    /// </summary>
    internal static class CloudAccessExtensions
    {
        /// <summary>
        /// Fixed texts only. The meaning of each failure is carried by the error code or the
        /// exception type, not by these messages.
        /// </summary>
        private const string ServerErrorResponseExceptionMessage = "The server returned an error response.";
        private const string NetworkErrorExceptionMessage = "A network error has occurred.";
        private const string NullResponseExceptionMessage = "Response was null or empty.";
        private const string JsonParseExceptionMessage = "Could not read the response's content as JSON.";

        /// <summary>
        /// Checks if a cloud service is connected.
        /// </summary>
        /// <param name="cloudAccess">The connected device to use.</param>
        /// <param name="serviceId">The service id of the cloud service to check.</param>
        /// <param name="tokenSource">The token source to interrupt the task to check the connection.</param>
        /// <returns>True if the service is connected, false otherwise.</returns>
        /// <exception cref="LeiaException">
        /// If a <see cref="LeiaException"/> is thrown with the <see cref="Enum.LIEA_ERROR_CODE.NETWORK_ERROR"/> error code,
        /// this method has failed to get the response from the server due to a network error.
        /// Otherwise the server returned an error response carrying the given error code.
        /// </exception>
        public static async Task<bool> CheckIfCloudServiceConnectedAsync(
            this CloudAccess cloudAccess,
            string serviceId,
            CancellationTokenSource tokenSource = null)
        {
            // Both arguments are checked before any request is sent, so bad input fails
            // immediately instead of being reported as a network error.
            if (cloudAccess == null)
            {
                throw new ArgumentNullException(nameof(cloudAccess));
            }

            if (string.IsNullOrEmpty(serviceId))
            {
                throw new ArgumentNullException(nameof(serviceId));
            }

            try
            {
                // ConfigureAwait(false) lets the continuation run on a pool thread. This method
                // touches no UI state, and a caller blocking on it from the UI thread cannot
                // deadlock.
                var result = await cloudAccess.CloudBridgeAccess
                                .GetContainers(serviceId, Constants.VALUE_CSB_ROOT_CONTAINER, tokenSource)
                                .ConfigureAwait(continueOnCapturedContext: false);

                // Only 200 counts as connected. Any other status, including other 2xx codes, goes
                // on to be checked as an error response.
                if (result.HttpCode == HttpStatusCode.OK)
                {
                    // successful request, service is connected
                    return true;
                }
                else if (result.Response != null && IsResponseContentJson(result.Response))
                {
                    var errorCode = await GetLeiaErrorCodeAsync(result.Response).ConfigureAwait(continueOnCapturedContext: false);

                    // A default error code means the response could not be classified. That falls
                    // through to return false rather than throwing.
                    if (errorCode != default(Enum.LIEA_ERROR_CODE))
                    {
                        if (errorCode == Enum.LIEA_ERROR_CODE.TOKEN_EXPIRED)
                        {
                            // an unsuccessful request due to an expired token means the service is connected
                            // but the token is expired - it should be refreshed by the user
                            return true;
                        }

                        // Any other classified code is reported as a server error response.
                        throw new LeiaException(ServerErrorResponseExceptionMessage, errorCode);
                    }
                }
            }
            catch (HttpRequestException e)
            {
                // errors reaching the remote server due to network issues
                throw new LeiaException(NetworkErrorExceptionMessage, e, Enum.LIEA_ERROR_CODE.NETWORK_ERROR);
            }

            // Reached for non-JSON error bodies, missing responses and unclassified codes: the
            // service is simply reported as not connected.
            return false;
        }

        /// <summary>
        /// Gets a list of connected cloud services.
        /// </summary>
        /// <param name="cloudAccess">The connected device to use.</param>
        /// <param name="tokenSource">The token source to interrupt this action in particular.</param>
        /// <returns>A list of connected cloud services.</returns>
        /// <exception cref="LeiaException">
        /// If a <see cref="LeiaException"/> is thrown with the <see cref="Enum.LIEA_ERROR_CODE.NETWORK_ERROR"/>
        /// error code, it's an unrecoverable network problem. Intended to propagate to the relevant context.
        /// All other <see cref="LeiaException"/>s are caught and handled where this error code is returned.
        /// </exception>
        public static async Task<List<CloudService>> GetConnectedCloudServiceListAsync(
            this CloudAccess cloudAccess,
            CancellationTokenSource tokenSource = null)
        {
            if (cloudAccess == null)
            {
                throw new ArgumentNullException(nameof(cloudAccess));
            }

            // Builds one check per service. The checks start when WhenAll enumerates them and run
            // concurrently, not one after another.
            var checkTasks =
                from service in cloudAccess.ListCloudService
                select CreateCheckIfCloudServiceConnectedAsyncTask(cloudAccess, service.ServiceInfo.Id, tokenSource);

            // An empty service list gives an empty result array and an empty returned list. If any
            // check throws NETWORK_ERROR or is cancelled, WhenAll throws too, and no partial list
            // is returned.
            var connectedCloudServiceCheckList = await Task.WhenAll(checkTasks).ConfigureAwait(continueOnCapturedContext: false);

            // The results are matched to services by index, which relies on WhenAll keeping input
            // order. ListCloudService is enumerated twice, so it must not change between the two
            // passes, or the results would land on the wrong services.
            var connected = cloudAccess.ListCloudService
                            .Where((sc, index) => connectedCloudServiceCheckList[index]);

            return connected.ToList();
        }

        #region Helpers
        /// <summary>
        /// Checks the <see cref="CloudResponse.HttpResponse"/> to see if it returned a JSON result successfully.
        /// </summary>
        /// <param name="cloudResponse">the result to check. Cannot be null.</param>
        /// <returns>True if the request was successful with the <see cref="Constants.APP_JSON"/>
        /// content type, false otherwise.</returns>
        private static bool IsResponseContentJson(CloudResponse cloudResponse)
        {
            if (cloudResponse == null)
            {
                throw new ArgumentNullException(nameof(cloudResponse));
            }

            // Compares only the media type, so parameters such as a charset in the Content-Type
            // header do not affect the match.
            return cloudResponse.HttpResponse?.Content?.Headers?.ContentType?.MediaType == Constants.APP_JSON;
        }

        /// <summary>
        /// Gets the returned LEIA Error Code from a cloud resource.
        /// </summary>
        /// <param name="cloudResponse">The cloud response to check for errors. Cannot be null.</param>
        /// <returns>The returned LEIA error code from a cloud resource.</returns>
        /// <exception cref="HttpParseException">If any errors occurred deserialising the response.</exception>
        private static async Task<Enum.LIEA_ERROR_CODE> GetLeiaErrorCodeAsync(CloudResponse cloudResponse)
        {
            if (cloudResponse == null)
            {
                throw new ArgumentNullException(nameof(cloudResponse));
            }

            // A missing HttpResponse is treated as a parse failure, and the connection check
            // caller records it as not connected.
            if (cloudResponse.HttpResponse == null)
            {
                throw new HttpParseException(NullResponseExceptionMessage);
            }

            var responseContentString = await cloudResponse.HttpResponse.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);

            if (string.IsNullOrEmpty(responseContentString))
            {
                throw new HttpParseException(NullResponseExceptionMessage);
            }

            try
            {
                // The body must parse as a hub error.
                JsonParser.Parse<DocHubError>(responseContentString);
                // An error body from the server gives AccessSP_ERROR, whether or not the
                // faultstring is empty.
                var errorCode = Enum.LIEA_ERROR_CODE.AccessSP_ERROR;

                // convert the error code to a LIEA_ERROR_CODE
                if (responseContentString.Contains(Constants.TOKEN_EXPIRED))
                {
                    errorCode = Enum.LIEA_ERROR_CODE.TOKEN_EXPIRED;
                }

                return errorCode;
            }
            catch (Exception e)
            {
                // Every parsing failure is wrapped, so callers only need to handle
                // HttpParseException here.
                throw new HttpParseException(JsonParseExceptionMessage, e);
            }
        }

        /// <summary>
        /// Creates an asynchronous task that checks if a service is connected.
        /// </summary>
        /// <param name="cloudAccess">The connected device to use.</param>
        /// <param name="serviceId">The service id of the cloud service to check.</param>
        /// <param name="tokenSource">The token source to interrupt the task to check the connection.</param>
        /// <returns>An asynchronous task that checks if a cloud service is connected.</returns>
        private static async Task<bool> CreateCheckIfCloudServiceConnectedAsyncTask(
            CloudAccess cloudAccess, string serviceId, CancellationTokenSource tokenSource = null)
        {
            try
            {
                // Checks an already cancelled source before sending anything. The resulting
                // TaskCanceledException is not caught below, so it propagates to WhenAll.
                if (tokenSource != null && tokenSource.IsCancellationRequested)
                {
                    // exit early if cleanup has been called to exit the current step
                    throw new TaskCanceledException();
                }

                return await CheckIfCloudServiceConnectedAsync(cloudAccess, serviceId, tokenSource).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (LeiaException e)
            {
                // Only NETWORK_ERROR escapes. Any other LeiaException marks just this one service
                // as not connected, so the rest of the list is still returned.
                if (e.ErrorCode == Enum.LIEA_ERROR_CODE.NETWORK_ERROR)
                {
                    // rethrow network error to stop processing altogether
                    throw;
                }

                Logger.WriteError(e);
                return false;
            }
            catch (HttpParseException e)
            {
                // An unreadable error body counts as not connected for this service alone instead
                // of failing the whole list.
                Logger.WriteError(e);
                return false;
            }
        }
        #endregion
    }
}
