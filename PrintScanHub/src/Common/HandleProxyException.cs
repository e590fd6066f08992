using System;

namespace PrintScanHub.Common
{
    /// <summary>
    /// A failure that the proxy check has handled already (the user was asked for the proxy's
    /// credentials), so the caller shows no message of its own.
    /// </summary>
    public class HandleProxyException : Exception
    {
    }
}
