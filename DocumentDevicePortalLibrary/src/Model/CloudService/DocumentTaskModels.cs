using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// Reply to a document request: the id of the task that prepares the document.
    /// </summary>
    [DataContract]
    public class GetAttributeDocumentResult
    {
        [DataMember]
        public string taskId { get; set; }
    }

    /// <summary>
    /// Reply to a task query.
    /// </summary>
    [DataContract]
    public class ListTaskResult
    {
        [DataMember]
        public List<ClouldTask> tasks { get; set; }
    }

    /// <summary>
    /// One task of the cloud service and its state (retrieving, documentReady, ...).
    /// </summary>
    [DataContract]
    public class ClouldTask
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string status { get; set; }
    }

    /// <summary>
    /// The attributes sent as the first part of an upload.
    /// </summary>
    [DataContract]
    public class UploadDocument
    {
        [DataMember]
        public List<Entities.Attribute> attributes { get; set; }
    }
}
