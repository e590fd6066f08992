// Stand-in for System.Web.Script.Serialization.JavaScriptSerializer (System.Web.Extensions, .NET
// Framework only), written from its one caller, 004 Controller/CloudAccess/AuthResult.cs. It hands
// the work on to System.Text.Json.
using System.Text.Json;

namespace System.Web.Script.Serialization
{
    /// <summary>
    /// Reads JSON text into an object.
    /// </summary>
    public class JavaScriptSerializer
    {
        /// <summary>
        /// The JSON text as a T; null or empty text gives default(T). Text that is not JSON, or
        /// whose values do not fit T, throws.
        /// </summary>
        public T Deserialize<T>(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(input);
        }
    }
}
