/*
 * Keeps a print job history up to date by polling job table columns over SNMP, for devices whose
 * access type is not cydanix; cydanix devices go to the base class instead. UpdateJobList stores
 * the address, community and localization in inherited fields, and every private MIB reader here
 * depends on them, so it must run before those readers are used on their own. Each reader strips
 * the client-ID column prefix from a job's OID to get its index suffix, then appends that suffix
 * to another column prefix, so one suffix reaches the job's name, state, reasons, times, counters
 * and kind. New jobs are added, non-final jobs are polled again and mapped to
 * PrintJobStatusDetail, completed jobs get sheet, impression and eco figures, and the merged list
 * is written to the history file. SetJobCancel and GetJobOid reuse the same readers to cancel a
 * job and to resolve a client ID to its OID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.Model;
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Controller.Device;
using PrintScanHub.Common;
using PrintScanHub.Properties;
using PrintScanHub.Controller.DataObject;


namespace PrintScanHub.Controller
{
    class PrintJobListMibAccessEx : PrintJobListMibAccess
    {
        #region Constants
        /// <summary>
        /// Each status fragment is a state number wrapped in dots, so it can be spliced between an
        /// OID prefix and a leaf, as GetJobName does with the list from GetHrDeviceIndex; for
        /// example, PROCESSING gives ".4.".
        /// </summary>
        protected static readonly string CYDANIX_STATUS_UNKNOWN = $".{(int)cydanixJobCurrentState.UNKNOWN}.";
        /// <summary>
        /// The preprocessing fragment is written as a literal because cydanixJobCurrentState has no
        /// member for it.
        /// </summary>
        protected static readonly string CYDANIX_STATUS_PREPROCESSING = ".1.";
        protected static readonly string CYDANIX_STATUS_HELD = $".{(int)cydanixJobCurrentState.HELD}.";
        protected static readonly string CYDANIX_STATUS_PENDING = $".{(int)cydanixJobCurrentState.PENDING}.";
        protected static readonly string CYDANIX_STATUS_PROCESSING = $".{(int)cydanixJobCurrentState.PROCESSING}.";
        protected static readonly string CYDANIX_STATUS_PAUSED = $".{(int)cydanixJobCurrentState.PAUSED}.";
        protected static readonly string CYDANIX_STATUS_INTEREPUTED = $".{(int)cydanixJobCurrentState.INTERRUPTED}.";
        protected static readonly string CYDANIX_STATUS_TERMINATING = $".{(int)cydanixJobCurrentState.TERMINATING}.";
        protected static readonly string CYDANIX_STATUS_RETAINED = $".{(int)cydanixJobCurrentState.RETAINED}.";
        protected static readonly string CYDANIX_STATUS_COMPLETED = $".{(int)cydanixJobCurrentState.COMPLETE}.";
        protected static readonly string CYDANIX_STATUS_AWATING_CREATED = $".{(int)cydanixJobCurrentState.CREATING}.";
        #endregion

        #region Enums
        /// <summary>
        /// These are the values of the job current-state column read by GetCurrentJobState. An
        /// integer that matches no member still converts to this type, and GetJobState then returns
        /// Unknown for it.
        /// </summary>
        protected enum cydanixJobCurrentState
        {
            UNKNOWN = 0,
            CREATING = 10,
            HELD = 2,
            PENDING = 3,
            PROCESSING = 4,
            PAUSED = 5,
            INTERRUPTED = 6,
            TERMINATING = 7,
            RETAINED = 8,
            COMPLETE = 9
        }
        /// <summary>
        /// Although this enum is marked as flags, GetJobState only checks whether the parsed reason
        /// equals a single member, through Enum.IsDefined and equality. A value that combines
        /// members is therefore undefined and yields Paused.
        /// </summary>
        [FlagsAttribute]
        protected enum cydanixJobStateReasons
        {
            NONE = 0,
            REQUIREDRESOURCESNOTREADY = 12,
            SUCCESSFULCOMPLETION = 32,
            COMPLETEDWITHWARNING = 33,
            COMPLETEDWITHERRORS = 34,
            CANCELLEDBYUSER = 26,
            CANCELLEDBYOPERATOR = 27,
            ABORTEDBYSYSTEM = 28,
            CANCELLEDBYSHUTDOWN = 29
        }
        #endregion
        /// <summary>
        /// These are the requested-service codes read from the job service column. GetJobKind maps
        /// each one to a JobKind and treats any other code as Unknown.
        /// </summary>
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_PRINT = 0x2000;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_PASSWORD_WAIT_RECEIVE = 0x2002;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_PROOF_RECEIVE = 0x2004;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_PRIVATE_RECEIVE = 0x2012;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_DELAY_SPOOL = 0x2007;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_PUBLIC_SAVED_JOB_SPOOL = 0x201A;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_PRIVATE_SAVED_JOB_SPOOL = 0x201C;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_PERSONAL_SPOOL = 0x2018;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_DIRECT_FAX = 0x5001;
        protected const int CYDANIX_JOBSERVICENAMEREQUESTED_PRINT_DATA_STORE_TO_MAILBOX = 0x6006;

        public PrintJobListMibAccessEx()
        {
        }

        /// <summary>
        /// Refreshes targetJobList in place for one device and fills statusChangedJobList with the
        /// jobs whose polled state differed from the stored one. It runs in phases: collect this
        /// client's jobs, add the unseen ones, merge with the stored history, poll non-final jobs,
        /// fill counters for completed jobs, then write the file. It returns true only when
        /// statusChangedJobList is non-empty.
        /// </summary>
        public bool UpdateJobList(List<LogicalDevice> logicalDevices, PortInfo pi, string communityName, List<PrintJob> targetJobList, List<PrintJob> statusChangedJobList, int VersionSNMP, Dictionary<string, JobInfo> JobInfoDictionary)
        {
            // Devices of the cydanix access type go straight to the base implementation;
            // everything below only runs for the other device types. Only the first logical device
            // is checked, so the list must not be empty.
            if (logicalDevices[0].AccessDeviceType == AccessDeviceType.cydanix)
                return base.UpdateJobList(logicalDevices, pi, communityName, targetJobList, statusChangedJobList, VersionSNMP, JobInfoDictionary);

            Logger.WriteInfo("FF UpdateJobList start: {0}", pi);
            Logger.WriteInfo("FF logicalDevice Name : {0}", logicalDevices[0].Name);

            // The MIB helpers below read these fields, together with lcs, so they must be set
            // before GetAllJobClientID and any per-job read.
            ipAddress = pi.ToString();
            community = communityName;
            // statusChangedJobList is output only, so anything left in it from a previous call is
            // discarded.
            statusChangedJobList.Clear();
            lstClientID = GetClientID();
            lcs = Connection_Net_withMIB.GetGeneralCurrentLocalization(ipAddress, community, VersionSNMP);
            Logger.WriteInfo("FF GetGeneralCurrentLocalization: {0}", lcs);

            // Only the latest-started entry is kept for each client ID, so the later lookups by
            // client ID see one job each.
            lstAllJobClientID = GetAllJobClientID(VersionSNMP);
            Logger.WriteInfo("FF lstAllJobClientID count : {0}", lstAllJobClientID.Count());
            lstMyJobClientID = FilterMyJobFromAllJobs();
            Logger.WriteInfo("FF lstMyJobClientID count : {0}", lstMyJobClientID.Count());

            // The dictionary is updated before the loop below reads entries from it with
            // GetJobInfo.
            UpdateJobInfoDictionary(JobInfoDictionary);

            foreach (var jcId in lstMyJobClientID)
            {
                // Jobs already in the history are skipped here; the status loop further down
                // refreshes them instead.
                if (!targetJobList.Any(tjl => tjl.JobClientID == jcId.value))
                {
                    var oid = GetOid(jcId.value) ;
                    var JobStartTime = GetJobStartedProcessingTime(oid, VersionSNMP);
                    var JobEndTime = GetJobCompletionTime(oid, VersionSNMP);
                    // A job whose start time cannot be read is not added at all; a later call may
                    // add it once the device reports a start time.
                    if (JobStartTime != null)
                    {
                        PrintJob pj = new PrintJob();
                        pj.JobClientID = jcId.value;
                        pj.JobKind = JobKind.Unknown;
                        pj.EcoLevel = Constants.VALUE_ECO_LEVEL_UNKNOWN;

                        var jobInfo = GetJobInfo(JobInfoDictionary, jcId.value);
                        // A JobInfo with Time 0 counts as having no local record. In that case the
                        // kind is read from the device only for per-user client IDs; any other job
                        // stays Unknown and has no address set.
                        if (jobInfo.Time != 0)
                        {
                            //ジョブクライアントID_IPアドレス.miscネームスペースで取得できる情報はデフォルト値を用意していないので、ここで設定
                            pj.AddressInfo = " ";
                            pj.JobKind = ConvertJobType(jobInfo.JobType);
                            pj.PrintDocumentName = jobInfo.JobName;
                        }
                        else
                        {
                            if (NativeMethods.IsJobClientIdPerUser(jcId.value))
                            {
                                pj.JobKind = GetJobKind(oid, VersionSNMP);
                                pj.AddressInfo = " ";
                                Logger.WriteInfo("FF JobClientIdPerUser");
                            }
                        }

                        Logger.WriteInfo("FF JobKind : {0}", pj.JobKind);
                        Logger.WriteInfo("FF JobType : {0}", jobInfo.JobType);
                        // The address is replaced only when the local record has a non-empty
                        // recipient (for Fax) or destination (for Print or Proof). Otherwise the "
                        // " placeholder set above, or no value, remains.
                        if (pj.JobKind == JobKind.Fax)
                        {
                            if (!string.IsNullOrEmpty(jobInfo.RecipientNumber))
                            {
                                pj.AddressInfo = jobInfo.RecipientNumber;
                            }
                        }
                        else if (pj.JobKind == JobKind.Print || pj.JobKind == JobKind.Proof)
                        {
                            if (!string.IsNullOrEmpty(jobInfo.Destination))
                            {
                                pj.AddressInfo = jobInfo.Destination;
                            }
                        }
                        Logger.WriteInfo("FF AddressInfo : {0}", pj.AddressInfo);

                        // JobStartTime cannot be null here because of the check above, while the
                        // end time is copied only when the device already reports one.
                        pj.JobTimeStart = JobStartTime.Value;
                        if (JobEndTime != null)
                        {
                            pj.JobTimeEnd = JobEndTime.Value;
                        }
                        Logger.WriteInfo("FF JobClientID : {0}/ Status : {1}", jcId.value ?? string.Empty, pj.Status);
                        targetJobList.Add(pj);

                        if (JobInfoDictionary != null)
                        {
                            //ジョブクライアントIDからドット以前を除去したキーを作る
                            string key = pj.JobClientID;
                            // Everything after the first dot becomes the key; for example, "A.B.C"
                            // gives "B.C". An ID with no dot is used whole.
                            int p = pj.JobClientID.IndexOf(".");
                            if(p > -1)
                            {
                                key = pj.JobClientID.Substring(p + 1);
                            }
                            JobInfoDictionary.Remove(key);
                        }
                    }
                }
            }

            // The merged jobs replace the contents of targetJobList rather than the reference, so
            // the caller's list object ends up holding a new PrintJob copy of each merged item.
            var mergedJobList = PrintJobFile.Merge(logicalDevices, targetJobList);
            targetJobList.Clear();
            foreach (var x in mergedJobList)
            {
                targetJobList.Add(new PrintJob(x));
            }
            Logger.WriteInfo("FF targetJobList count : {0}", targetJobList.Count());
            // A default DateTime marks a job whose end time has never been set; the comparisons
            // below rely on this.
            DateTime emptyJobEndTime = new DateTime();
            //ヒットしたジョブのうち、「STATUS_UNKNOWN以外(終了状態以外)」と「STATUS_PROCESSING以外(STATUSTEXT_SENDIMPRESSIONSが未取得のもの)」を抽出
            foreach (int i in Enumerable.Range(0, targetJobList.Count).Where(x => (targetJobList[x].StatusDetail == PrintJobStatusDetail.Unknown) ||
                                                                                  (targetJobList[x].StatusDetail == PrintJobStatusDetail.Processing) ||
                                                                                  (targetJobList[x].StatusDetail == PrintJobStatusDetail.ProcessingAttentionNeeded) ||
                                                                                  (targetJobList[x].StatusDetail == PrintJobStatusDetail.Paused) ||
                                                                                  (targetJobList[x].StatusDetail == PrintJobStatusDetail.PausedAttentionNeeded) ||
                                                                                  (targetJobList[x].StatusDetail == PrintJobStatusDetail.Terminating) ||
                                                                                  (targetJobList[x].StatusDetail == PrintJobStatusDetail.Cancelled)))
            {
                Logger.WriteInfo("FF JobClientID : {0}", targetJobList[i].JobClientID);
                var jobOid = GetOid(targetJobList[i].JobClientID);
                // A null OID means the client ID is no longer found among the device's jobs.
                // Unless the job is already Cancelled, it is closed as Unknown, and it gets the
                // current time as its end time if none was recorded.
                if (jobOid == null)
                {
                    if (targetJobList[i].StatusDetail != PrintJobStatusDetail.Cancelled)
                    {
                        targetJobList[i].StatusDetail=PrintJobStatusDetail.Unknown;
                        if(targetJobList[i].JobTimeEnd == emptyJobEndTime)
                        {
                            targetJobList[i].JobTimeEnd = DateTime.Now;
                        }
                    }
                    continue;
                }
                // The name is fetched only while it is still empty, so a name taken from local job
                // info is kept.
                if (string.IsNullOrEmpty(targetJobList[i].PrintDocumentName))
                {
                    string value = GetJobName(jobOid, VersionSNMP);
                    if (!string.IsNullOrEmpty(value))
                    {
                        targetJobList[i].PrintDocumentName = value;
                    }
                }
                PrintJobStatusDetail jobcurrentstatus = GetJobState(jobOid, VersionSNMP);
                // A job that is already Terminating stays Terminating while the device still
                // reports processing or an attention state. This stops the stored state from
                // flipping back before the device reports a final state.
                if (targetJobList[i].StatusDetail == PrintJobStatusDetail.Terminating)
                {
                    switch (jobcurrentstatus)
                    {
                        case PrintJobStatusDetail.Processing:
                        case PrintJobStatusDetail.ProcessingAttentionNeeded:
                        case PrintJobStatusDetail.PausedAttentionNeeded:
                            jobcurrentstatus = PrintJobStatusDetail.Terminating;
                            break;
                        default:
                            break;
                    }
                }
                // This temporary PrintJob only carries the polled state for the comparison below.
                PrintJob pj = new PrintJob();
                pj.StatusDetail = jobcurrentstatus;
                
                //中止するジョブが対象である場合、ステートが変更
                if (pj.StatusDetail != targetJobList[i].StatusDetail)
                {
                    // The completion time is read before the decision because a final state is
                    // accepted only once an end time is known.
                    var JobEndTime = GetJobCompletionTime(jobOid, VersionSNMP);
                    if (JobEndTime != null)
                    {
                        targetJobList[i].JobTimeEnd = JobEndTime.Value;
                    }
                    // For example, suppose the device reports Completed with no completion time
                    // and the job is Paused: the job becomes Processing and is polled again on the
                    // next call. A job in any other state keeps its status in that case.
                    if (jobcurrentstatus == PrintJobStatusDetail.Completed || jobcurrentstatus == PrintJobStatusDetail.Cancelled)
                    {
                        if (targetJobList[i].JobTimeEnd != emptyJobEndTime)//JobCompleteMIBからデータが取得できたら
                        {
                            targetJobList[i].StatusDetail = jobcurrentstatus;//ジョブのステータスを更新する
                        }
                        else if (targetJobList[i].StatusDetail == PrintJobStatusDetail.Paused)
                        {
                            targetJobList[i].StatusDetail = PrintJobStatusDetail.Processing;
                        }
                    }
                    else
                    {
                        targetJobList[i].StatusDetail = jobcurrentstatus;
                    }
                    statusChangedJobList.Add(targetJobList[i]);        
                }
                Logger.WriteInfo("FF StatusDetail : {0}", targetJobList[i].StatusDetail);
            }
            Logger.WriteInfo("FF statusChangedJobList count : {0}", statusChangedJobList.Count());

            // Sheet counts are read once per completed job. Because of the empty check, any stored
            // value, including the Unknown text, stops further reads.
            foreach (int i in Enumerable.Range(0, targetJobList.Count).Where(x => targetJobList[x].StatusDetail == PrintJobStatusDetail.Completed && string.IsNullOrEmpty(targetJobList[x].SendSheets)))
            {
                var jobOid = GetOid(targetJobList[i].JobClientID);
                if (jobOid != null)
                    targetJobList[i].SendSheets = GetSendSheets(jobOid, VersionSNMP);

                // set Unknown text when SendSheets is empty or cannot get job oid.
                if (jobOid == null || string.IsNullOrEmpty(targetJobList[i].SendSheets))
                {
                    targetJobList[i].SendSheets = Resources.UID_JOB_STATUS_UNKNOWN;
                }
                Logger.WriteInfo("SendSheets : {0}", targetJobList[i].SendSheets);
            }

            // Impression counts follow the same read-once rule. The known kind is passed along, so
            // GetSendImpressions asks the device for the kind only when it is Unknown.
            foreach (int i in Enumerable.Range(0, targetJobList.Count).Where(x => targetJobList[x].StatusDetail == PrintJobStatusDetail.Completed && string.IsNullOrEmpty(targetJobList[x].SendImpressions)))
            {
                var jobOid = GetOid(targetJobList[i].JobClientID);
                if (jobOid != null)
                    targetJobList[i].SendImpressions = GetSendImpressions(jobOid, VersionSNMP, targetJobList[i].JobKind);

                // set Unknown text when SendImpressions is empty  or cannot get job oid.
                if (jobOid == null || string.IsNullOrEmpty(targetJobList[i].SendImpressions))
                {
                    targetJobList[i].SendImpressions = Resources.UID_JOB_STATUS_UNKNOWN;
                }
                Logger.WriteInfo("SendImpressions : {0}", targetJobList[i].SendImpressions);
            }

            // The eco level is computed only for completed Print or Proof jobs still at the
            // unknown level. Unlike the counters, a missing OID leaves the level unknown, so the
            // job qualifies again on the next call.
            foreach (int i in Enumerable.Range(0, targetJobList.Count).Where(x => targetJobList[x].StatusDetail == PrintJobStatusDetail.Completed && targetJobList[x].EcoLevel == Constants.VALUE_ECO_LEVEL_UNKNOWN && (targetJobList[x].JobKind == JobKind.Print || targetJobList[x].JobKind == JobKind.Proof)))
            {
                var jobOid = GetOid(targetJobList[i].JobClientID);
                if (jobOid != null)
                    targetJobList[i].EcoLevel = GetEcoLevel(jobOid, VersionSNMP);
                Logger.WriteInfo("EcoLevel : {0}", targetJobList[i].EcoLevel);
            }

            // The history is written whether or not anything changed. A failed write is only
            // logged and does not affect the return value.
            if (PrintJobFile.Write(logicalDevices, targetJobList))
            {
                Logger.WriteInfo("FF could write job history file");
            }
            else
            {
                Logger.WriteInfo("FF could not write job history file");
            }
            Logger.WriteInfo("FF UpdateJobList end: {0}", pi);
            return (statusChangedJobList.Any());
        }

        /// <summary>
        /// This hides the base member with new and only forwards to it; the other new wrappers in
        /// this class do the same.
        /// </summary>
        protected new string GetOid(string jcid)
        {
            return base.GetOid(jcid);
        }

        protected new List<string> GetClientID()
        {
            return base.GetClientID();
        }

        /// <summary>
        /// Walks the client-ID column and keeps only entries with a readable start time. It then
        /// sorts by client-ID value and start time and keeps the last entry for each value.
        /// GetJobOid caches the result in jobs, and UpdateJobList stores it in lstAllJobClientID.
        /// </summary>
        private List<PrinterOid2> GetAllJobClientID(int VersionSNMP)
        {
            // The GetNext walk returns each job's OID in the client-ID column together with its
            // client-ID value; the other readers derive the job's suffix from that OID.
            List<PrinterOid> lstAllDevices = Connection_Net_withMIB.GetNextMIBWithIPAddress(ipAddress, community, "1.3.6.1.4.1.297.1.111.1.51.1.1.16", VersionSNMP);

            List<PrinterOid2> lstAllDevices_Add = new List<PrinterOid2>();
            foreach (PrinterOid tmpInfo in lstAllDevices)
            {
                var JobStartTime = GetJobStartedProcessingTime(tmpInfo.oid, VersionSNMP);
                if (JobStartTime != null)
                {
                    lstAllDevices_Add.Add(new PrinterOid2(tmpInfo, JobStartTime));
                }
            }

            List<PrinterOid2> lstLatestJobs = new List<PrinterOid2>();
            PrinterOid2 previous = null;
            var sortedJobs = (from x in lstAllDevices_Add
                              orderby x.po.value, x.JobTimeStart
                              select x);
            foreach (var job in sortedJobs)
            {
                // Sorting puts equal values next to each other in start-time order, so replacing
                // the previous entry leaves only the latest-started job per value. For example, X
                // at 10:00, X at 10:05 and Y at 09:00 give X at 10:05 and Y.
                if (previous?.po.value == job.po.value)
                {
                    lstLatestJobs.Remove(previous);
                }
                lstLatestJobs.Add(job);
                previous = job;
            }
            return lstLatestJobs;
        }

        /// <summary>
        /// Reads the name column at the job's suffix. If that is empty, it retries with each status
        /// fragment in place of the suffix's first component, keeping the second. For example, the
        /// suffix ".3.7" splits into "", "3" and "7", giving the leaf "7"; the retries then read
        /// the name prefix plus ".1.7", ".2.7" and so on, in GetHrDeviceIndex order, stopping at
        /// the first non-empty name.
        /// </summary>
        private string GetJobName(string oid, int VersionSNMP)
        {
            string jobname = null;
            string mib_jobname = "1.3.6.1.4.1.297.1.111.1.51.1.1.9" + oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");
            jobname = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, mib_jobname, lcs, VersionSNMP);
            if (string.IsNullOrEmpty(jobname))
            {
                string[] tmp = oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "").Split('.');
                string leaf = string.Empty;
                // A suffix with fewer than two components has no leaf, so no retry is made and the
                // empty result is returned.
                if (3 <= tmp.Length)
                {
                    leaf = tmp[2];
                    foreach (var num in GetHrDeviceIndex())
                    {
                        mib_jobname = "1.3.6.1.4.1.297.1.111.1.51.1.1.9" + num + leaf;
                        jobname = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, mib_jobname, lcs, VersionSNMP);
                        if (jobname.Length != 0)
                            break;
                    }
                }
            }
            return jobname;
        }

        /// <summary>
        /// Reads the requested-service integer at the job's suffix and maps it through the service
        /// constants. A missing value or an unlisted code gives Unknown.
        /// </summary>
        private JobKind GetJobKind(string oid, int VersionSNMP)
        {
            string mib_JobServiceNameRequested = "1.3.6.1.4.1.297.1.111.1.51.1.1.12" + oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");
            var JobServiceNameRequested = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalizationInt(ipAddress, community, mib_JobServiceNameRequested, lcs, VersionSNMP);

            if (JobServiceNameRequested == null)
                return JobKind.Unknown;

            if (JobServiceNameRequested != null)
            {               
                switch (JobServiceNameRequested)
                { 
                    case CYDANIX_JOBSERVICENAMEREQUESTED_PRINT:
                        return JobKind.Print;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_PASSWORD_WAIT_RECEIVE:
                        return JobKind.AccessStoredFile;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_PRIVATE_RECEIVE:
                        return JobKind.PrivatePrint;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_PROOF_RECEIVE:
                        return JobKind.Proof;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_DELAY_SPOOL:
                        return JobKind.SetDelayPrint;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_PUBLIC_SAVED_JOB_SPOOL:
                        return JobKind.Copy;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_PRIVATE_SAVED_JOB_SPOOL:
                        return JobKind.SaveAsFileForceHold;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_PERSONAL_SPOOL:
                        return JobKind.SaveAsFile;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_DIRECT_FAX:
                        return JobKind.Fax;
                    case CYDANIX_JOBSERVICENAMEREQUESTED_PRINT_DATA_STORE_TO_MAILBOX:
                        return JobKind.SaveForRetrieve;
                }
            }

            return JobKind.Unknown;
        }

        /// <summary>
        /// Reads the state column at the job's suffix as an integer and converts it to
        /// cydanixJobCurrentState without checking that the value is a defined member.
        /// </summary>
        private cydanixJobCurrentState GetCurrentJobState(string oid, int VersionSNMP)
        {
            cydanixJobCurrentState jobCurrentState = cydanixJobCurrentState.UNKNOWN;
            string mib_JobCurrentState = "1.3.6.1.4.1.297.1.111.1.51.1.1.3" + oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");
            var JobCurrentStateStr = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalizationInt(ipAddress, community, mib_JobCurrentState, lcs, VersionSNMP);
            Logger.WriteInfo("FF JobCurrentStateStr : {0}", JobCurrentStateStr);

            jobCurrentState = (cydanixJobCurrentState)(System.Enum.ToObject(typeof(cydanixJobCurrentState), JobCurrentStateStr));
            return jobCurrentState;
        }

        /// <summary>
        /// Returns the reasons column at the job's suffix as text; GetJobState parses it as an
        /// integer.
        /// </summary>
        private string GetJobStateReasons(string oid, int VersionSNMP)
        {
            string value = null;
            Logger.WriteInfo("FF oid.Replace : {0}", oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", ""));
            Logger.WriteInfo("FF JobStateReasons OID : {0}", "1.3.6.1.4.1.297.1.111.1.51.1.1.4" + oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", ""));
            value = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, "1.3.6.1.4.1.297.1.111.1.51.1.1.4" + oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", ""), lcs, VersionSNMP);
            return value;
        }

        /// <summary>
        /// The returned device status is compared with HR_DEVICESTATUS_DOWN in GetJobState to flag
        /// active jobs on a device that needs attention.
        /// </summary>
        protected new string GetDeviceStatus(int VersionSNMP)
        {
            return base.GetDeviceStatus(VersionSNMP);
        }

        /// <summary>
        /// Turns the device's job state into a PrintJobStatusDetail. COMPLETE is refined by the
        /// reasons column, and the active states are refined by the device status. Every other
        /// state maps directly, and anything unmatched gives Unknown.
        /// </summary>
        private PrintJobStatusDetail GetJobState(string oid, int VersionSNMP)
        {
            PrintJobStatusDetail value = PrintJobStatusDetail.Unknown;
            cydanixJobCurrentState jobCurrentState = cydanixJobCurrentState.UNKNOWN;
            string jobStateReason = null; 
            string deviceStateReason = null;

            jobCurrentState = GetCurrentJobState(oid, VersionSNMP);
            Logger.WriteInfo("FF jobCurrentState : {0}", jobCurrentState);
            if (jobCurrentState == cydanixJobCurrentState.COMPLETE)
            {
                jobStateReason = GetJobStateReasons(oid, VersionSNMP);
                Logger.WriteInfo("FF JobStateReason : {0}", jobStateReason ?? string.Empty);
                int i;
                // If the reasons text does not parse as an integer, no branch runs and the method
                // falls through to Unknown.
                bool success =int.TryParse(jobStateReason, out i);
                if (success)
                {
                    // A parsed value that is not a member gives Paused. UpdateJobList treats
                    // Paused as non-final, so the job is polled again on the next call.
                    if (!System.Enum.IsDefined(typeof(cydanixJobStateReasons), i))
                    {
                        return PrintJobStatusDetail.Paused;
                    }
                    var jobStateReasons = (cydanixJobStateReasons)i;
                    if (jobStateReasons == cydanixJobStateReasons.ABORTEDBYSYSTEM ||
                        jobStateReasons == cydanixJobStateReasons.CANCELLEDBYOPERATOR ||
                        jobStateReasons == cydanixJobStateReasons.CANCELLEDBYSHUTDOWN ||
                        jobStateReasons == cydanixJobStateReasons.CANCELLEDBYUSER)
                    {
                        return PrintJobStatusDetail.Cancelled;
                    }
                    else if (jobStateReasons == cydanixJobStateReasons.COMPLETEDWITHERRORS ||
                              jobStateReasons == cydanixJobStateReasons.REQUIREDRESOURCESNOTREADY)
                    {
                        return PrintJobStatusDetail.Aborted;
                    }
                    else if (jobStateReasons == cydanixJobStateReasons.SUCCESSFULCOMPLETION ||
                              jobStateReasons == cydanixJobStateReasons.COMPLETEDWITHWARNING)
                    {
                        return PrintJobStatusDetail.Completed;
                    }
                    else
                    {
                        return PrintJobStatusDetail.Unknown;
                    }
                }
            }
            else if (jobCurrentState == cydanixJobCurrentState.CREATING ||
                     jobCurrentState == cydanixJobCurrentState.PROCESSING ||
                     jobCurrentState == cydanixJobCurrentState.TERMINATING)
            {
                deviceStateReason = GetDeviceStatus(VersionSNMP);
                if (deviceStateReason == PrintJobListMibAccess.HR_DEVICESTATUS_DOWN)
                {
                    return PrintJobStatusDetail.ProcessingAttentionNeeded;
                }

                return PrintJobStatusDetail.Processing;
            }
            else
            {
                // Among the remaining states, RETAINED counts as still processing and the waiting
                // states need attention. Any value outside the enum hits the default case and ends
                // as Unknown.
                switch (jobCurrentState)
                {
                    case cydanixJobCurrentState.UNKNOWN:
                        return PrintJobStatusDetail.Unknown;
                    case cydanixJobCurrentState.PROCESSING:
                    case cydanixJobCurrentState.RETAINED:
                    case cydanixJobCurrentState.CREATING:
                        return PrintJobStatusDetail.Processing;
                    case cydanixJobCurrentState.HELD:
                    case cydanixJobCurrentState.PENDING:
                    case cydanixJobCurrentState.PAUSED:
                    case cydanixJobCurrentState.INTERRUPTED:
                        return PrintJobStatusDetail.ProcessingAttentionNeeded;
                    default:
                        break;
                }
            }
            return value;
        }

        protected new List<PrinterOid> FilterMyJobFromAllJobs()
        {
            return base.FilterMyJobFromAllJobs();
        }

        /// <summary>
        /// Returns the start time at the job's suffix, or null when the device gives no time;
        /// GetAllJobClientID and UpdateJobList drop jobs whose start time is null.
        /// </summary>
        private DateTime? GetJobStartedProcessingTime(string oid, int VersionSNMP)
        {
            string mib = "1.3.6.1.4.1.297.1.111.1.51.1.1.5" + oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");
            return Connection_Net_withMIB.GetDateTimeWithIPAddress(ipAddress, community, mib, VersionSNMP);
        }

        /// <summary>
        /// Returns the completion time at the job's suffix, or null when the device gives no time.
        /// A null here makes UpdateJobList hold back a Completed or Cancelled state.
        /// </summary>
        private DateTime? GetJobCompletionTime(string oid, int VersionSNMP)
        {
            string mib = "1.3.6.1.4.1.297.1.111.1.51.1.1.6" + oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");
            return Connection_Net_withMIB.GetDateTimeWithIPAddress(ipAddress, community, mib, VersionSNMP);
        }

        /// <summary>
        /// Sends a cancel request for the job and, depending on a setting, waits for the result. It
        /// uses the address, community and lcs stored by an earlier UpdateJobList.
        /// </summary>
        public override async System.Threading.Tasks.Task<PrintJobStatusDetail> SetJobCancel(string oid, int VersionSNMP)
        {
            PrintJobStatusDetail status = PrintJobStatusDetail.Paused;
            string value = oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");
            Logger.WriteInfo("oid.Replace : {0}", value);
            Logger.WriteInfo("SetJobCancel OID : {0}", "1.3.6.1.4.1.297.1.111.1.51.1.1.20" + value);
            // Writes the integer 2 as its four BitConverter bytes to the cancel column at the
            // job's suffix.
            Connection_Net_withMIB.SetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, "1.3.6.1.4.1.297.1.111.1.51.1.1.20" + value, BitConverter.GetBytes(2), 4, typeof(int), lcs, VersionSNMP, 1);
            
            // For any setting value other than "On", this polls up to 10 times, 500 ms apart
            // (about 5 seconds), and stops early at Completed or Cancelled. With "On", no poll is
            // made and the initial Paused is returned, or the last polled state once the loop runs
            // out.
            if (!Settings.Default.IsMonitorPrintJob.Equals("On"))
            {
                for (int i = 0; i < 10; i++)
                {
                    status = GetJobState(oid, VersionSNMP);
                    if (status == PrintJobStatusDetail.Completed || status == PrintJobStatusDetail.Cancelled)
                    {
                        break;
                    }
                    await System.Threading.Tasks.Task.Delay(500);
                }
            }
            return status;
        }

        /// <summary>
        /// The order of this list is the order in which GetJobName tries the fragments; the first
        /// non-empty name wins.
        /// </summary>
        private List<string> GetHrDeviceIndex()
        {
            return new List<string>()
            {
                CYDANIX_STATUS_PREPROCESSING ,    CYDANIX_STATUS_HELD ,    CYDANIX_STATUS_PENDING ,    CYDANIX_STATUS_PROCESSING ,    CYDANIX_STATUS_PAUSED ,    CYDANIX_STATUS_INTEREPUTED ,    CYDANIX_STATUS_TERMINATING ,    CYDANIX_STATUS_RETAINED ,    CYDANIX_STATUS_COMPLETED ,    CYDANIX_STATUS_AWATING_CREATED ,    CYDANIX_STATUS_UNKNOWN 
            };
        }

        /// <summary>
        /// Gives public callers the same state mapping that SetJobCancel polls with.
        /// </summary>
        public PrintJobStatusDetail GetJobStateFromJobCancel(string jobOid, int VersionSNMP)
        {
            return GetJobState(jobOid, VersionSNMP);
        }
        /// <summary>
        /// Works in two modes. An empty jcid stores the address and community, refreshes the jobs
        /// cache with GetAllJobClientID, and returns an empty string. Any other jcid is looked up
        /// in that cache, so the refresh call must come first.
        /// </summary>
        public override string GetJobOid (int VerSNMP, string ipAddr, string com, string jcid)
        {
            string ret = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(jcid))
                {
                    ipAddress = ipAddr;
                    community = com;
                    jobs = GetAllJobClientID(VerSNMP);
                }
                else
                {
                    // Single throws when no cached job, or more than one, has this value. The
                    // catch logs the error and the method returns an empty string.
                    ret = jobs.Single(x => x.po.value == jcid).po.oid;
                }
            }
            catch (Exception e)
            {
                Logger.WriteError("GetJobOid Error: {0}", e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Returns the sheet counter at the job's suffix. GetEcoLevel reads the same column as the
        /// printed sheet count.
        /// </summary>
        private string GetSendSheets(string oid,int VersionSNMP)
        {
            string tmp = oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");
            string mib_SendSheets = "1.3.6.1.4.1.297.1.111.1.51.1.1.17" + tmp;
            string value = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, mib_SendSheets, lcs, VersionSNMP);
            Logger.WriteInfo("cydanixMIBJobSendSheets : {0}", value);
            return value;
        }

        /// <summary>
        /// Returns the impression counter at the job's suffix, picking the column from the job
        /// kind. It returns an empty string when the kind cannot be determined.
        /// </summary>
        private string GetSendImpressions(string oid,int VersionSNMP, JobKind Kind)
        {
            string mib_SendImpressions = string.Empty;
            string tmp = oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");

            // If the kind is Unknown, it is read from the device. If it is still Unknown, the
            // empty result makes UpdateJobList store the Unknown text.
            if (Kind == JobKind.Unknown)
            {
                Kind = GetJobKind(oid,VersionSNMP);
                if (Kind == JobKind.Unknown)
                    return mib_SendImpressions;
            }
            // Fax jobs use their own impressions column. Every other kind uses the column that
            // GetEcoLevel reads as printed impressions.
            if (Kind == JobKind.Fax)
            {
                mib_SendImpressions = "1.3.6.1.4.1.297.1.111.1.51.1.1.25" + tmp;
            }
            else
            {
                mib_SendImpressions = "1.3.6.1.4.1.297.1.111.1.51.1.1.18" + tmp;
            }
            var value = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, mib_SendImpressions, lcs, VersionSNMP);
            Logger.WriteInfo("cydanixMIBJobSendImpressions : {0}", value);
            return value;
        }

        /// <summary>
        /// Reads toner save, sheets, impressions and Nup at the job's suffix and passes them to
        /// calcEcoLevel. If any of the four is empty, the result is the unknown eco level.
        /// </summary>
        private string GetEcoLevel(string oid,int VersionSNMP)
        {
            string tmp = oid.Replace("1.3.6.1.4.1.297.1.111.1.51.1.1.16", "");
            string mib_cydanixMIBPrintCldTonerSave = "1.3.6.1.4.1.297.1.111.1.121.59.10.1.1.3" + tmp;
            string mib_cydanixMIBJobPrintSheets = "1.3.6.1.4.1.297.1.111.1.51.1.1.17" + tmp;
            string mib_cydanixMIBJobPrintImpressions = "1.3.6.1.4.1.297.1.111.1.51.1.1.18" + tmp;
            string mib_cydanixMIBPrintCldNup = "1.3.6.1.4.1.297.1.111.1.121.59.10.1.1.1" + tmp;
            string value_cydanixMIBPrintCldTonerSave = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, mib_cydanixMIBPrintCldTonerSave, lcs, VersionSNMP);
            string value_cydanixMIBJobPrintSheets = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, mib_cydanixMIBJobPrintSheets, lcs, VersionSNMP);
            string value_cydanixMIBJobPrintImpressions = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, mib_cydanixMIBJobPrintImpressions, lcs, VersionSNMP);
            string value_cydanixMIBPrintCldNup = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(ipAddress, community, mib_cydanixMIBPrintCldNup, lcs, VersionSNMP);
            Logger.WriteInfo("cydanixMIBLegPropJMExtAcctAttrTonerSave : {0}", value_cydanixMIBPrintCldTonerSave);
            Logger.WriteInfo("cydanixMIBJobPrintSheets : {0}", value_cydanixMIBJobPrintSheets);
            Logger.WriteInfo("cydanixMIBJobPrintImpressions : {0}", value_cydanixMIBJobPrintImpressions);
            Logger.WriteInfo("cydanixMIBLegPropJMExtAcctAttrNup : {0}", value_cydanixMIBPrintCldNup);
            // Only values that are exactly empty give the unknown level. A non-empty value that
            // does not parse becomes 0 below.
            if (value_cydanixMIBPrintCldTonerSave == "" || value_cydanixMIBJobPrintSheets == "" || value_cydanixMIBJobPrintImpressions == "" || value_cydanixMIBPrintCldNup == "")
            {
                return Constants.VALUE_ECO_LEVEL_UNKNOWN;
            }
            int res;
            int tmpCydanixMIBPrintCldTonerSave = int.TryParse(value_cydanixMIBPrintCldTonerSave, out res) ? res : 0;
            int tmpCydanixMIBJobPrintSheets = int.TryParse(value_cydanixMIBJobPrintSheets, out res) ? res : 0;
            int tmpCydanixMIBJobPrintImpressions = int.TryParse(value_cydanixMIBJobPrintImpressions, out res) ? res : 0;
            int tmpCydanixMIBPrintCldNup = int.TryParse(value_cydanixMIBPrintCldNup, out res) ? res : 0;
            // The arguments go to calcEcoLevel as sheets, impressions, Nup and toner save, which
            // is not the order in which they were read.
            return calcEcoLevel(tmpCydanixMIBJobPrintSheets, tmpCydanixMIBJobPrintImpressions, tmpCydanixMIBPrintCldNup, tmpCydanixMIBPrintCldTonerSave);

        }
    }
}
