using System.Net.Http;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// CloudResponse from the cloud service 
    /// These response contain the  context
    /// </summary>
    public class CloudResponse
    {
        /// <summary>
        /// HTTP Response
        /// </summary>
        public HttpResponseMessage HttpResponse { get; set; }
    }
}
