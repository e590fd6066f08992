using System.Net;
using System.Threading.Tasks;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// Includes the result of search along with the raw response from the
    /// Service.
    /// </summary>
    /// <typeparam name="T">Result Type</typeparam>
    public class CloudResult<T>
    {
        /// <summary>
        /// Service Result
        /// </summary>
        public T Object { get; set; }

        /// <summary>
        /// Returns the Cloud response
        /// </summary>
        public CloudResponse Response { get; set; }

        /// <summary>
        /// Returns the HTTP status code from the search response.
        /// </summary>
        public HttpStatusCode HttpCode
        {
            get
            {
                // A null Response counts as OK; a Response whose HttpResponse is null throws here.
                return Response != null
                    ? Response.HttpResponse.StatusCode : HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// Error Code from the server
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// Check HTTP Code/Error Code and Determined whether the response is
        /// success or not
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                // With no Response there is nothing to check, so the result counts as success even
                // if ErrorCode is set.
                if (Response != null)
                {
                    // HttpCode is read only once HttpResponse is known to be non-null, which keeps
                    // the getter from throwing.
                    if (Response.HttpResponse != null && HttpCode != HttpStatusCode.OK)
                    {
                        return false;
                    }
                    else
                    {
                        // A 200 reply can still fail when the server sets an error code.
                        if (!string.IsNullOrEmpty(ErrorCode))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Read and parse the response.
        /// </summary>
        public async Task<T> ReadObject()
        {
            if (Response == null)
            {
                // Without a Response, the Object set earlier is returned instead of parsing
                // anything.
                return this.Object;
            }

            return await JsonParser.Parse<T>(Response);
        }
    }
}
