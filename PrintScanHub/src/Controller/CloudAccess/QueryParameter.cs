using System;
using System.Linq;

namespace PrintScanHub.Controller.CloudAccess
{
    /// <summary>
    /// One name and value of a query; several of them make the value of a composite parameter such
    /// as a search's container.
    /// </summary>
    public class QueryParameter
    {
        public const string NAME_ID = "id";
        public const string VALUE_CONTAINER = "container";
        public const string VALUE_CONTENT = "content";

        public QueryParameter(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        /// <summary>
        /// The parameters as "name=value" pairs joined with ",", each value URL-encoded, e.g.
        /// "service=Drive,id=%2F".
        /// </summary>
        public static string ToValueMulti(params QueryParameter[] parameters)
        {
            return string.Join(",", parameters.Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}
