using System.Collections.Generic;
using System.Runtime.Serialization;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// The services of the user, as the server lists them.
    /// </summary>
    [DataContract]
    public class ListService
    {
        [DataMember(Name = "services")]
        public List<Service> Services { get; set; }
    }

    /// <summary>
    /// One cloud service.
    /// </summary>
    [DataContract]
    public class Service
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        public Service Clone()
        {
            return new Service() { Id = this.Id, Name = this.Name };
        }
    }

    /// <summary>
    /// The user as the server describes them.
    /// </summary>
    [DataContract]
    public class UserInfo
    {
        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// The entries of a container.
    /// </summary>
    [DataContract]
    public class ListContainer
    {
        [DataMember(Name = "children")]
        public List<Child> Children { get; set; }
    }

    /// <summary>
    /// The documents of a container.
    /// </summary>
    [DataContract]
    public class ListDocumentResult
    {
        [DataMember(Name = "children")]
        public List<Child> Children { get; set; }
    }

    /// <summary>
    /// The documents found by a search, each with the service that holds it.
    /// </summary>
    [DataContract]
    public class SearchResult
    {
        [DataMember(Name = "children")]
        public List<Child> Children { get; set; }
    }

    /// <summary>
    /// Error body of the cloud service.
    /// </summary>
    [DataContract]
    public class DocHubError
    {
        [DataMember]
        public string faultstring { get; set; }
    }
}
