using System.Runtime.Serialization;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// One entry of a container listing on the cloud service: a folder or a document.
    /// </summary>
    [DataContract]
    public class Child
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Container or document.
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Last update time as the server writes it.
        /// </summary>
        [DataMember(Name = "updated")]
        public string Updated { get; set; }

        /// <summary>
        /// File extension of a document; "**" when the name carries it.
        /// </summary>
        [DataMember(Name = "extension")]
        public string Extension { get; set; }

        /// <summary>
        /// Id of the service that holds the entry.
        /// </summary>
        [DataMember(Name = "service")]
        public string Service { get; set; }
    }
}
