using System;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// One print job of a device. Status and IconKind follow StatusDetail; two jobs are the same
    /// when their JobClientID and StatusDetail match.
    /// </summary>
    public class PrintJob
    {
        #region Constants

        /// <summary>
        /// The eco level of a job whose level is not known (the application's
        /// Constants.VALUE_ECO_LEVEL_UNKNOWN holds the same text).
        /// </summary>
        public const string VALUE_ECO_LEVEL_UNKNOWN = "-";

        #endregion

        #region Properties

        public string JobClientID { get; set; }

        public string PrintDocumentName { get; set; }

        public string PrinterName { get; set; }

        public string AddressInfo { get; set; }

        public string DisplayTime { get; set; }

        /// <summary>
        /// Starts as "-", so a job whose level never arrives shows the unknown mark.
        /// </summary>
        public string EcoLevel { get; set; } = VALUE_ECO_LEVEL_UNKNOWN;

        public string SendSheets { get; set; }

        public string SendImpressions { get; set; }

        public JobKind JobKind { get; set; } = JobKind.UnknownJob;

        public PrintJobStatusDetail StatusDetail { get; set; } = PrintJobStatusDetail.UNKNOWN;

        public DateTime JobTimeStart { get; set; }

        public DateTime JobTimeEnd { get; set; }

        public DateTime JobTimeProcessing { get; set; }

        public TimeSpan JobTime { get; set; }

        /// <summary>
        /// Set once the user has seen the job in the job list; a checked error raises no alert.
        /// </summary>
        public bool bUserChecked { get; set; }

        /// <summary>
        /// The job's state as the device list counts it, from StatusDetail.
        /// </summary>
        public PrintJobStatus Status
        {
            get
            {
                // Several details fold into one status. Any detail not listed, UNKNOWN included,
                // gives NONE, so a new PrintJobStatusDetail value needs a case here to be counted.
                switch (this.StatusDetail)
                {
                    case PrintJobStatusDetail.SUCCEEDED:
                        return PrintJobStatus.SUCCEEDED;
                    case PrintJobStatusDetail.ERROR:
                    // A forced end counts as an error, like ERROR.
                    case PrintJobStatusDetail.FORCEDEND:
                        return PrintJobStatus.ERROR;
                    case PrintJobStatusDetail.WAITING:
                    case PrintJobStatusDetail.PENDING:
                    // Waiting, paused, suspended and received jobs all count as pending.
                    case PrintJobStatusDetail.interrupted:
                    case PrintJobStatusDetail.Paused:
                    case PrintJobStatusDetail.PausedAttentionNeeded:
                    case PrintJobStatusDetail.PrintSuspending:
                    case PrintJobStatusDetail.Received:
                        return PrintJobStatus.PENDING;
                    case PrintJobStatusDetail.PROCESSING:
                    case PrintJobStatusDetail.CANCELING:
                    case PrintJobStatusDetail.uploading:
                    case PrintJobStatusDetail.stopping:
                    case PrintJobStatusDetail.ProcessingAttentionNeeded:
                    case PrintJobStatusDetail.Terminating:
                        return PrintJobStatus.PROCESSING;
                    default:
                        return PrintJobStatus.NONE;
                }
            }
        }

        /// <summary>
        /// The balloon icon of the job, from Status.
        /// </summary>
        public PrintJobIcon IconKind
        {
            get
            {
                // For example, a SUCCEEDED job shows Info, a PENDING one Warning, and NONE shows
                // no icon.
                switch (this.Status)
                {
                    case PrintJobStatus.ERROR:
                        return PrintJobIcon.Error;
                    case PrintJobStatus.PENDING:
                        return PrintJobIcon.Warning;
                    case PrintJobStatus.PROCESSING:
                    case PrintJobStatus.SUCCEEDED:
                        return PrintJobIcon.Info;
                    default:
                        return PrintJobIcon.None;
                }
            }
        }

        #endregion

        #region Constructor

        public PrintJob()
        {
        }

        /// <summary>
        /// Copies every stored field. Status and IconKind follow from the copied StatusDetail.
        /// </summary>
        public PrintJob(PrintJob source)
        {
            this.JobClientID = source.JobClientID;
            this.PrintDocumentName = source.PrintDocumentName;
            this.PrinterName = source.PrinterName;
            this.AddressInfo = source.AddressInfo;
            this.DisplayTime = source.DisplayTime;
            this.EcoLevel = source.EcoLevel;
            this.SendSheets = source.SendSheets;
            this.SendImpressions = source.SendImpressions;
            this.JobKind = source.JobKind;
            this.StatusDetail = source.StatusDetail;
            this.JobTimeStart = source.JobTimeStart;
            this.JobTimeEnd = source.JobTimeEnd;
            this.JobTimeProcessing = source.JobTimeProcessing;
            this.JobTime = source.JobTime;
            this.bUserChecked = source.bUserChecked;
        }

        /// <summary>
        /// PrinterName, DisplayTime, JobTimeProcessing and JobTime are not taken from PrintJobTemp.
        /// They keep their defaults: null, null, DateTime.MinValue and TimeSpan.Zero.
        /// </summary>
        public PrintJob(PrintJobTemp source)
        {
            this.JobClientID = source.JobClientID;
            this.PrintDocumentName = source.PrintDocumentName;
            this.AddressInfo = source.AddressInfo;
            this.EcoLevel = source.EcoLevel;
            this.SendSheets = source.SendSheets;
            this.SendImpressions = source.SendImpressions;
            this.JobKind = source.JobKind;
            this.StatusDetail = source.StatusDetail;
            this.JobTimeStart = source.JobTimeStart;
            this.JobTimeEnd = source.JobTimeEnd;
            this.bUserChecked = source.bUserChecked;
        }

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            // An object of another type, or null, is never equal.
            PrintJob target = obj as PrintJob;
            if (target == null)
            {
                return false;
            }
            // A job that moves from PROCESSING to SUCCEEDED no longer equals its earlier copy. Two
            // null ids compare equal.
            return this.JobClientID == target.JobClientID && this.StatusDetail == target.StatusDetail;
        }

        public override int GetHashCode()
        {
            // A null JobClientID hashes as the empty string, so two jobs that Equals treats as
            // equal get the same hash.
            return (this.JobClientID ?? string.Empty).GetHashCode() ^ this.StatusDetail.GetHashCode();
        }

        #endregion
    }
}
