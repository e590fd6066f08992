using System.Runtime.Serialization;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// One name and value pair of the attributes sent with an uploaded document.
    /// </summary>
    [DataContract]
    public class Attribute
    {
        public Attribute(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }
    }
}
