using System;
using System.Runtime.Serialization;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The fields of a PrintJob that the job history file keeps.
    /// </summary>
    [DataContract]
    public class PrintJobTemp
    {
        /// <summary>
        /// Unnamed members are stored under the property name, so renaming a property makes older
        /// history files lose that value on reading.
        /// </summary>
        [DataMember]
        public string JobClientID { get; set; }

        [DataMember]
        public string PrintDocumentName { get; set; }

        [DataMember]
        public string AddressInfo { get; set; }

        [DataMember]
        public string EcoLevel { get; set; }

        [DataMember]
        public string SendSheets { get; set; }

        [DataMember]
        public string SendImpressions { get; set; }

        [DataMember]
        public JobKind JobKind { get; set; }

        [DataMember]
        public PrintJobStatusDetail StatusDetail { get; set; }

        [DataMember]
        public DateTime JobTimeStart { get; set; }

        [DataMember]
        public DateTime JobTimeEnd { get; set; }

        [DataMember]
        public bool bUserChecked { get; set; }

        /// <summary>
        /// DataContractSerializer does not call constructors when reading, so this one runs only
        /// for instances created in code.
        /// </summary>
        public PrintJobTemp()
        {
        }

        /// <summary>
        /// Copies each kept field from job, which must not be null; every member marked
        /// [DataMember] is set here.
        /// </summary>
        public PrintJobTemp(PrintJob job)
        {
            this.JobClientID = job.JobClientID;
            this.PrintDocumentName = job.PrintDocumentName;
            this.AddressInfo = job.AddressInfo;
            this.EcoLevel = job.EcoLevel;
            this.SendSheets = job.SendSheets;
            this.SendImpressions = job.SendImpressions;
            this.JobKind = job.JobKind;
            this.StatusDetail = job.StatusDetail;
            this.JobTimeStart = job.JobTimeStart;
            this.JobTimeEnd = job.JobTimeEnd;
            this.bUserChecked = job.bUserChecked;
        }
    }
}
