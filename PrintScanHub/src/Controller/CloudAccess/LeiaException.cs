using System;
using PrintScanHub.Enum;

namespace PrintScanHub.Controller.CloudAccess
{
    /// <summary>
    /// A failed cloud call, with the error code that the callers act on.
    /// </summary>
    public class LeiaException : Exception
    {
        public LeiaException(string message, LIEA_ERROR_CODE errorCode) : base(message)
        {
            this.ErrorCode = errorCode;
        }

        public LeiaException(string message, Exception innerException, LIEA_ERROR_CODE errorCode) : base(message, innerException)
        {
            this.ErrorCode = errorCode;
        }

        public LIEA_ERROR_CODE ErrorCode { get; private set; }
    }

    /// <summary>
    /// A reply of the cloud service that could not be read.
    /// </summary>
    public class HttpParseException : Exception
    {
        public HttpParseException(string message) : base(message)
        {
        }

        public HttpParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
