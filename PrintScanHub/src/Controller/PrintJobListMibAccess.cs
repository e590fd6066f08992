/*
 * Polls one device over SNMP for its job table, keeps the rows that belong to this client, and
 * reconciles them with a caller-owned list of PrintJob records that is merged with and saved to a
 * job history file. UpdateJobList first fills the shared fields (address, community, localization,
 * client IDs, all job rows, this client's job rows); every later per-job read depends on them, so
 * that order is required. Each per-job getter takes a job row's full OID, strips the
 * job-identifier column prefix to get the row's index suffix, and appends that suffix to another
 * column prefix. GetJobState turns job-state, job-state-reasons, the X2 reasons and
 * hr-device-status into one PrintJobStatusDetail. Send counts and an eco level are filled in for
 * successful jobs, and SetJobCancel writes a cancel request and can poll until the job ends.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.Properties;
using PrintScanHub.Controller.Device;
using System.Text;
using PrintScanHub.Controller.DataObject;
using PrintScanHub.Common;

namespace PrintScanHub.Controller
{
    /// <summary>
    /// 印刷ジョブリスト(MIB使用)のアクセスクラス
    /// </summary>
    internal class PrintJobListMibAccess
    {
        /// <summary>
        /// Set by UpdateJobList, or by GetJobOid when its jcid is empty. Every MIB read in this
        /// class uses ipAddress and community, so one of those two methods must run before any
        /// getter.
        /// </summary>
        protected string ipAddress { get; set; }
        protected string community { get; set; }
        /// <summary>
        /// Localization character set read from the device at the start of UpdateJobList. It is
        /// passed to each localized MIB read and to the cancel SET. Its numeric value also becomes
        /// the last OID component in GetJobName.
        /// </summary>
        protected Connection_Net_withMIB.prtLocalizationCharacterSet lcs;
        /// <summary>
        /// This client's IDs from the native side. FilterMyJobFromAllJobs compares each one to the
        /// part of a job value before its first dot.
        /// </summary>
        protected List<string> lstClientID = new List<string>();
        /// <summary>
        /// Job rows that have a start time, reduced to one row per value: the row with the latest
        /// start.
        /// </summary>
        protected List<PrinterOid2> lstAllJobClientID = new List<PrinterOid2>();
        /// <summary>
        /// The subset of job rows owned by this client. GetOid searches only this list, so a job
        /// not found here gets a null OID.
        /// </summary>
        protected List<PrinterOid> lstMyJobClientID = new List<PrinterOid>();

        /// <summary>
        /// Compared as a string with the raw hr-device-status text; a match makes a running job
        /// report stopping.
        /// </summary>
        protected static readonly string HR_DEVICESTATUS_DOWN = "5";

        /// <summary>
        /// Pairs a job row with its start time, so GetAllJobClientID can sort rows that share a
        /// value and keep the newest one.
        /// </summary>
        protected class PrinterOid2
        {
            public PrinterOid po { get; set; }
            public DateTime? JobTimeStart { get; set; }

            public PrinterOid2(PrinterOid printerOid, DateTime? jobTimeStart)
            {
                this.po = printerOid;
                this.JobTimeStart = jobTimeStart;
            }
        }

        /// <summary>
        /// Members are the integer job-state codes the device returns, parsed from their decimal
        /// text. A numeric string that matches no member still parses, for example "5", and then
        /// falls through every branch of GetJobState to held.
        /// </summary>
        private enum xcmJobCurrentState
        {
            UNKNOWN = 2,
            CREATING = 3,
            HELD = 12,
            PENDING = 6,
            PROCESSING = 7,
            PAUSED = 13,
            INTERRUPTED = 8,
            TERMINATING = 14,
            RETAINED = 11,
            COMPLETE = 17, // Change to complete in XM7046/XM8045.
        }

        /// <summary>
        /// A bitmask. GetJobState tests single bits, but a value that is not one of the listed
        /// members is first replaced by NONE (0).
        /// </summary>
        [Flags]
        private enum xcmJobStateReasons
        {
            NONE = 0,
            REQUIREDRESOURCESNOTREADY = 0x00000008,
            SUCCESSFULCOMPLETION = 0x00000010,
            COMPLETEDWITHWARNING = 0x00000020,
            COMPLETEDWITHERRORS = 0x00000040,
            CANCELLEDBYUSER = 0x00000080,
            CANCELLEDBYOPERATOR = 0x00000100,
            ABORTEDBYSYSTEM = 0x00000200,
        }

        /// <summary>
        /// Only the CANCELLEDBYSHUTDOWN bit is tested. As with the reasons enum, a value that is
        /// not a member is first turned into NONE.
        /// </summary>
        [Flags]
        private enum xcmJobX2StateReasons
        {
            NONE = 0,
            CANCELLEDBYSHUTDOWN = 0x40000000,
        }

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrintJobListMibAccess()
        {
        }
        /// <summary>
        /// 印刷ジョブリストの更新
        /// </summary>
        /// <param name="logicalDevices"></param>
        /// <param name="pi"></param>
        /// <param name="communityName"></param>
        /// <param name="VersionSNMP"></param>
        /// <param name="targetJobList"></param>
        /// <param name="statusChangedJobList"></param>
        /// <param name="JobInfoDictionary"></param>
        /// <returns></returns>
        protected bool UpdateJobList(List<LogicalDevice> logicalDevices, PortInfo pi, string communityName, List<PrintJob> targetJobList, List<PrintJob> statusChangedJobList, int VersionSNMP, Dictionary<string, JobInfo> JobInfoDictionary)
        {
            // Returns true only when at least one job's Status changed in this call.
            // logicalDevices[0] is read here, so the list must not be empty. targetJobList and
            // statusChangedJobList are owned by the caller and changed in place.
            Logger.WriteInfo("UpdateJobList start: {0}", pi.ToString());
            Logger.WriteInfo("logicalDevice Name : {0}", logicalDevices[0].Name);

            ipAddress = pi.ToString();
            community = communityName;
            // Cleared first, so after the call this list holds only the jobs whose status changed
            // during this run.
            statusChangedJobList.Clear();

            // Order matters: FilterMyJobFromAllJobs reads both lstClientID and lstAllJobClientID,
            // and lcs must be set before the localized reads that follow.
            lstClientID = GetClientID();

            lcs = Connection_Net_withMIB.GetGeneralCurrentLocalization(ipAddress, community, VersionSNMP);
            Logger.WriteInfo("GetGeneralCurrentLocalization: {0}", lcs.ToString());

            lstAllJobClientID = GetAllJobClientID(VersionSNMP);
            Logger.WriteInfo("lstAllJobClientID count : {0}", lstAllJobClientID.Count());

            lstMyJobClientID = FilterMyJobFromAllJobs();
            Logger.WriteInfo("lstMyJobClientID count : {0}", lstMyJobClientID.Count());

            // USBデバイスから取得した印刷終了した印刷ジョブのリスト
            UpdateJobInfoDictionary(JobInfoDictionary);

            // 新しく追加された印刷ジョブリストをtargetJobListに追加する
            foreach (var lj in lstMyJobClientID)
            {
                // A job is added only when no entry in targetJobList has the same JobClientID.
                // Jobs already known are handled by the status loop further down.
                if (!targetJobList.Any(tjl => tjl.JobClientID == lj.value))
                {
                    // lj comes from lstMyJobClientID, so this lookup finds the same row again
                    // unless its value appears more than once in that list.
                    string oid = GetOid(lj.value);
                    DateTime? jobTimeStart = GetJobStartedProcessingTime(oid, VersionSNMP);
                    DateTime? jobTimeEnd = GetJobCompletionTime(oid, VersionSNMP);
                    // A job with no start time is not added now. Since it stays out of
                    // targetJobList, the next call tries it again.
                    if (jobTimeStart != null)
                    {
                        var pj = new PrintJob();
                        pj.JobClientID = lj.value;
                        // Stays Unknown unless USB-side job information exists for this job.
                        pj.JobKind = JobKind.Unknown;

                        //　宛先名称、ジョブ名称は前から取得
                        JobInfo currentJobInfo = GetJobInfo(JobInfoDictionary, lj.value);
                        // GetJobInfo returns a JobInfo with default fields when nothing matches,
                        // so a Time of 0 means no USB data. In that case the kind, name and
                        // address are not set from it.
                        if (currentJobInfo.Time != 0)
                        {
                            //　付随情報　はデバイスから取得したデータがある場合設定する。
                            // 宛先表示（FAX：＊＊＊－＊＊＊＊－＊＊＊＊、送信先アドレス（UnknowUserの場合）
                            pj.AddressInfo = " ";
                            pj.JobKind = this.ConvertJobType(currentJobInfo.JobType);

                            // ジョブ名称
                            pj.PrintDocumentName = currentJobInfo.JobName;
                        }
                        Logger.WriteInfo("JobKind : {0}", pj.JobKind);
                        Logger.WriteInfo("JobType : {0}", currentJobInfo.JobType);
                        // Fax jobs show RecipientNumber, and Print and Scan jobs show Destination.
                        // SecurePrint and Unknown keep the default address.
                        if (pj.JobKind == JobKind.Fax)
                        {
                            if (!string.IsNullOrEmpty(currentJobInfo.RecipientNumber))
                            {
                                pj.AddressInfo = currentJobInfo.RecipientNumber;
                            }
                        }
                        else if (pj.JobKind == JobKind.Print || pj.JobKind == JobKind.Scan)
                        {
                            if (!string.IsNullOrEmpty(currentJobInfo.Destination))
                            {
                                pj.AddressInfo = currentJobInfo.Destination;
                            }
                        }

                        // Safe to read .Value because the null case was skipped above. The end
                        // time stays unset until the device reports one.
                        pj.JobTimeStart = jobTimeStart.Value;
                        if (jobTimeEnd != null)
                        {
                            pj.JobTimeEnd = jobTimeEnd.Value;
                        }
                        Logger.WriteInfo("JobClientID : {0}/ Status : {1}", lj.value ?? string.Empty, pj.Status);
                        targetJobList.Add(pj);

                        // 処理した情報をリストから削除する。
                        if (JobInfoDictionary != null)
                        {
                            // 指定した印刷ジョブのJobInfoはdictionaryに削除する
                            string strJobClientId = pj.JobClientID;
                            // The dictionary key is everything after the first dot of JobClientID,
                            // for example "12.345.6" gives "345.6"; an ID with no dot is used
                            // whole. GetJobInfo uses the same rule.
                            int nPos = pj.JobClientID.IndexOf(".");
                            if (nPos > -1)
                            {
                                strJobClientId = pj.JobClientID.Substring(nPos + 1);
                            }
                            // Dictionary.Remove returns false without throwing when the key is
                            // missing. The entry is consumed once its job has been added.
                            JobInfoDictionary.Remove(strJobClientId);
                        }
                    }
                }
            }

            // Merges with the stored history for the logical devices, then refills the caller's
            // list from the merged result through the PrintJob(PrintJob) constructor, so the
            // caller's list object itself is kept.
            List<PrintJob> mergedJobList = PrintJobFile.Merge(logicalDevices, targetJobList);
            targetJobList.Clear();
            foreach (PrintJob tlj in mergedJobList)
            {
                targetJobList.Add(new PrintJob(tlj));
            }
            // The next loop revisits only jobs whose StatusDetail is not yet final (success and
            // alertstop are left out, cancelled is included) and reads their current state from
            // the device.
            Logger.WriteInfo("targetJobList count : {0}", targetJobList.Count());
            // ステータスが変化した印刷ジョブリストをstatusChangedJobListに追加する
            foreach (int i in Enumerable.Range(0, targetJobList.Count).Where(x =>
                             targetJobList[x].StatusDetail == PrintJobStatusDetail.unknown || // 処理中
                             targetJobList[x].StatusDetail == PrintJobStatusDetail.executing || // 実行中
                             targetJobList[x].StatusDetail == PrintJobStatusDetail.uploading ||
                             targetJobList[x].StatusDetail == PrintJobStatusDetail.stopping ||
                             targetJobList[x].StatusDetail == PrintJobStatusDetail.interrupted ||
                             targetJobList[x].StatusDetail == PrintJobStatusDetail.held || // 保留中
                             targetJobList[x].StatusDetail == PrintJobStatusDetail.cancelled
                         ))
            {
                // プリントジョブリストはエラーがあるとStatusがinterrputedまたはunknownになるが
                // ジョブ情報に反映されていなかった場合があるため再取得する
                // 実行中/保留中の印刷ジョブで処理中はジョブ状態に反映されていないが記憶しているジョブ状態を上書きしない
                Logger.WriteInfo("JobClientID : {0}", targetJobList[i].JobClientID);
                // A null OID means the job is no longer among this client's rows in the device's
                // job table.
                string oid = GetOid(targetJobList[i].JobClientID);
                if (oid != null)
                {
                    // プリントジョブの印刷ドキュメント名はMFPが設定できない場合があるため再取得する
                    if (string.IsNullOrEmpty(targetJobList[i].PrintDocumentName))
                    {
                        // Read only while the stored name is empty, so a name already found is
                        // never overwritten.
                        string docName = GetJobName(oid, VersionSNMP);
                        if (!string.IsNullOrEmpty(docName))
                        {
                            targetJobList[i].PrintDocumentName = docName;
                        }
                    }
                    // 保留中か処理中で機器がアイドル状態の場合は、印刷ジョブリストの状態から更新する
                    // 保留中でも状態が印刷ジョブリストと異なる場合は更新する
                    var jobState = GetJobState(oid, VersionSNMP);
                    // A job already stored as interrupted stays interrupted while the device still
                    // reports it as running. For example, stored interrupted plus device executing
                    // keeps interrupted.
                    if (targetJobList[i].StatusDetail == PrintJobStatusDetail.interrupted &&
                        (jobState == PrintJobStatusDetail.executing ||
                         jobState == PrintJobStatusDetail.stopping ||
                         jobState == PrintJobStatusDetail.uploading))
                    {
                        jobState = PrintJobStatusDetail.interrupted;
                    }
                    // A scratch PrintJob with only StatusDetail set lets the Status property of
                    // PrintJob be compared. The update branch runs only when that Status differs
                    // from the stored job's Status.
                    PrintJob target = new PrintJob();
                    target.StatusDetail = jobState;
                    if(target.Status != targetJobList[i].Status)
                    {
                        // The completion time is read again before deciding, because the
                        // success/cancelled branch below depends on whether an end time exists.
                        DateTime? jobTimeEnd = GetJobCompletionTime(oid, VersionSNMP);
                        if (jobTimeEnd != null)
                        {
                            targetJobList[i].JobTimeEnd = jobTimeEnd.Value;
                        }

                        // ジョブ再取得で印刷成功/印刷キャンセル...と状態取得できた場合、MIBから取得したジョブ終了時間と比較
                        if (jobState == PrintJobStatusDetail.success ||
                            jobState == PrintJobStatusDetail.cancelled)
                        {
                            // MIBから取得したジョブ終了時間と送信結果通知リストから取得した終了時間が異なる場合は保留にする
                            if (targetJobList[i].JobTimeEnd != DateTime.MinValue)
                                targetJobList[i].StatusDetail = jobState;
                            else
                            {
                                // 終了時間がない場合、ステータスが未知のままであれば
                                // 送信結果通知の到着待ちであることを示すため実行中にする
                                if (targetJobList[i].StatusDetail == PrintJobStatusDetail.unknown)
                                    targetJobList[i].StatusDetail = PrintJobStatusDetail.executing;
                            }
                        }
                        else
                        {
                            // For states other than success and cancelled, the device state is
                            // stored as is. Success and cancelled are stored only once JobTimeEnd
                            // is set; without one, an unknown job becomes executing and any other
                            // status is kept.
                            targetJobList[i].StatusDetail = jobState;
                        }
                        // Added even when the branch above left StatusDetail unchanged, because
                        // the Status comparison had already found a difference.
                        statusChangedJobList.Add(targetJobList[i]);
                    }
                    Logger.WriteInfo("StatusDetail : {0}", targetJobList[i].StatusDetail);
                }
                else
                {
                    //　機器から削除されている← 終了と表示する
                    if (targetJobList[i].StatusDetail != PrintJobStatusDetail.cancelled)
                    {
                        // Applies only to jobs that have vanished from the table and are not
                        // cancelled. When no end time is stored yet, the current local time is
                        // used.
                        targetJobList[i].StatusDetail = PrintJobStatusDetail.held;
                        // 印刷キャンセル以外の場合終了時間がなければ記憶している時間で更新する
                        if (targetJobList[i].JobTimeEnd == DateTime.MinValue)
                        {
                            targetJobList[i].JobTimeEnd = DateTime.Now;
                        }
                    }
                }
            }
            Logger.WriteInfo("statusChangedJobList count : {0}", statusChangedJobList.Count());

            // ステータスが変化した印刷ジョブので送信部数
            foreach (var i in Enumerable.Range(0, targetJobList.Count).Where(x =>
                                             targetJobList[x].StatusDetail == PrintJobStatusDetail.success && // 成功
                                             string.IsNullOrEmpty(targetJobList[x].SendSheets)))
            {
                // Only successful jobs with empty SendSheets are selected. A failed read stores
                // the unknown resource text, which is not empty, so each job is queried at most
                // once.
                string oid = GetOid(targetJobList[i].JobClientID);
                if (oid != null) targetJobList[i].SendSheets = GetSendSheets(oid, VersionSNMP);
                if (oid == null || string.IsNullOrEmpty(targetJobList[i].SendSheets))
                {
                    targetJobList[i].SendSheets = Resources.UID_JOB_STATUS_UNKNOWN;
                }
                Logger.WriteInfo("SendSheets : {0}", targetJobList[i].SendSheets);
            }

            // ステータスが変化した印刷ジョブの送信面数 
            foreach (var i in Enumerable.Range(0, targetJobList.Count).Where(x =>
                                             targetJobList[x].StatusDetail == PrintJobStatusDetail.success && // 成功
                                             string.IsNullOrEmpty(targetJobList[x].SendImpressions)))
            {
                // Same pattern as the sheet count: the read happens once, and a missing OID or an
                // empty value stores the unknown text.
                string oid = GetOid(targetJobList[i].JobClientID);
                if (oid != null) targetJobList[i].SendImpressions = GetSendImpressions(oid, VersionSNMP);
                if (oid == null || string.IsNullOrEmpty(targetJobList[i].SendImpressions))
                {
                    targetJobList[i].SendImpressions = Resources.UID_JOB_STATUS_UNKNOWN;
                }
                Logger.WriteInfo("SendImpressions : {0}", targetJobList[i].SendImpressions);
            }

            // ステータスが変化した印刷ジョブのエコレベルの判定（真偽値が反転したときに取る）
            if (Constants.bIsSupportEcoLevelOB)
            {
                // Runs only when eco level support is on. It covers successful Print or Scan jobs
                // whose EcoLevel is still unknown; if GetEcoLevel returns unknown again, or the
                // OID is null, the job is tried again on the next call.
                foreach (var i in Enumerable.Range(0, targetJobList.Count).Where(x =>
                                                 targetJobList[x].StatusDetail == PrintJobStatusDetail.success && // 成功
                                                 targetJobList[x].EcoLevel == Constants.VALUE_ECO_LEVEL_UNKNOWN && // 送信前、まだ判定していない
                                                 (targetJobList[x].JobKind == JobKind.Print || targetJobList[x].JobKind == JobKind.Scan)))
                {
                    string oid = GetOid(targetJobList[i].JobClientID);
                    if (oid != null) targetJobList[i].EcoLevel = GetEcoLevel(oid, VersionSNMP);
                    Logger.WriteInfo("EcoLevel : {0}", targetJobList[i].EcoLevel);
                }
            }

            // The history file is written on every call, whether or not anything changed. A failed
            // write is only logged and does not change the return value.
            if (PrintJobFile.Write(logicalDevices, targetJobList))
            {
                Logger.WriteInfo("could write job history file");
            }
            else
            {
                Logger.WriteInfo("could not write job history file");
                // ジョブファイルへの保存に失敗しても後続の印刷ジョブ処理は継続する
            }

            // The result depends only on statusChangedJobList; both paths log the same end
            // message.
            if (statusChangedJobList.Any())
            {
                Logger.WriteInfo("UpdateJobList end: {0}", pi.ToString());
                return true;
            }
            Logger.WriteInfo("UpdateJobList end: {0}", pi.ToString());
            return false;
        }

        /// <summary>
        /// OIDの取得
        /// </summary>
        /// <param name="jcid"></param>
        /// <returns></returns>
        protected string GetOid(string jcid)
        {
            // Single throws both when no row matches and when several rows share the value. Both
            // cases become null, which callers read as "not on the device".
            try
            {
                return this.lstMyJobClientID.Single(x => x.value == jcid).oid; // 取得できない場合はExceptionになる
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 自分のクライアントIDの取得
        /// </summary>
        /// <returns></returns>
        protected List<string> GetClientID()
        {
            // A fresh list is built on each call, so IDs from an earlier poll do not carry over.
            List<string> lstClientID = new List<string>();

            // 自分のClent_IDを取得
            Int32 cchClientIDList = NativeMethods.GetClientIDListSize();
            // Returns an empty list when the native side reports no client IDs.
            if (cchClientIDList <= 0) return lstClientID;
            // The buffer capacity is the size the native side reported, and the same size is
            // passed as the buffer length for the native fill.
            StringBuilder bufClientIDList = new StringBuilder(cchClientIDList);
            Int32 refcch = NativeMethods.GetClientIDList(bufClientIDList, cchClientIDList);
            if (refcch > 0)
            {
                // The native result is a comma-separated string, for example "A,B" gives
                // ["A","B"]. If the fill returns 0 or less, the list stays empty.
                string[] ids = bufClientIDList.ToString().Split(',');
                lstClientID = new List<string>(ids);
            }

            return lstClientID;
        }

        /// <summary>
        /// プリンター専用MIBから全ての印刷ジョブリストを取得
        /// </summary>
        /// <param name="VersionSNMP"></param>
        /// <returns></returns>
        private List<PrintJobListMibAccess.PrinterOid2> GetAllJobClientID(int VersionSNMP)
        {
            // Walks the job-identifier column with GetNext requests. Each PrinterOid holds a row's
            // full OID and its value, which is used as the job client ID.
            List<PrinterOid> lstAllJobClientID = Connection_Net_withMIB.GetNextMIBWithIPAddress(this.ipAddress, this.community, "1.3.6.1.4.1.253.8.59.6.1.1.3", VersionSNMP);
            List<PrinterOid2> lstJobsWithStartTime = new List<PrinterOid2>();
            foreach (PrinterOid x in lstAllJobClientID)
            {
                // Rows without a readable start time are dropped here, which also keeps the sort
                // below free of null times.
                DateTime? jobTimeStart = GetJobStartedProcessingTime(x.oid, VersionSNMP);
                if (jobTimeStart != null)
                {
                    lstJobsWithStartTime.Add(new PrinterOid2(x, jobTimeStart));
                }
            }
            var lstLatestJobs = new List<PrinterOid2>();
            PrinterOid2 lastJob = null;

            // Sorted by value, then by start time ascending, so equal values sit next to each
            // other with the newest last. For example (X,10:00), (X,10:05), (Y,09:00) yields
            // (X,10:05) and (Y,09:00). The result is in value order.
            foreach (var x in lstJobsWithStartTime.OrderBy(x => x.po.value).ThenBy(y => y.JobTimeStart))
            {
                // value(jc_id+USBファイル名、run_id)が同じものが見つかったら 
                // JobTimeStart(jobStartedProcessingTime)がより大きいもの = データが新しいものをlstLatestJobsに追加する
                if (lastJob?.po.value == x.po.value)
                {
                    lstLatestJobs.Remove(lastJob);
                }
                lstLatestJobs.Add(x);
                lastJob = x;
            }
            return lstLatestJobs;
        }

        /// <summary>
        /// ジョブ名の取得
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="VersionSNMP"></param>
        /// <returns></returns>
        private string GetJobName(string oid, int VersionSNMP)
        {
            // Stays null if no hr-device index is tried. Otherwise it holds the value from the
            // last index tried, even when that value is empty.
            string jobName = null;
            // Swaps the column prefix and keeps the index suffix. For example, a row OID of the
            // job-identifier prefix plus ".5.6" becomes the .5 column prefix plus ".5.6".
            string oid2 = "1.3.6.1.4.1.253.8.59.6.1.1.5" + oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", "");
            // oidは、 1.3.6.1.4.1.253.8.59.6.1.1.3 + jcid(.150.1.....)
            //「"1.3.6.1.4.1.253.8.59.6.1.1.5" + oid.Replace(Constants.JOB_IDENTIFIER_OID, "")」のOIDで、原稿名を取得した結果が「1.1.5」は、原稿名を取得した場合、戻り値が、
            //「▼ バイナリ 00 B9 FF 1E FF 1E」となり、これは、コードページであるため、
            //1.3.6.1.4.1.253.8.59.6.1.1.2 + xjm_entry_iddexの値(1・・)から取得した機器の言語設定と合わせて手動で2バイトコードに変換している

            //ジョブ一覧で取得したxjm_entry_iddexの値から取得した機器の言語設定
            string entryIndex = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, oid2, this.lcs, VersionSNMP);

            // The indexes are tried in the order GetHrDeviceIndex lists them, and the first
            // non-empty name wins.
            List<string> hrDeviceIndexList = GetHrDeviceIndex();
            foreach (string hrDeviceIndex in hrDeviceIndexList)
            {
                // The name OID is the name column prefix, then the hr-device index, then the entry
                // index read above, then the numeric localization from lcs, joined as shown.
                var oidJobName = "1.3.6.1.4.1.253.8.51.5.1.1.4" + hrDeviceIndex + "." + entryIndex + "." + GetCurrentLocalization();
                jobName = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, oidJobName, this.lcs, VersionSNMP);
                if (jobName.Length > 0)
                {
                    break;
                }
            }
            return jobName;
        }

        /// <summary>
        /// 印刷ジョブの状態の取得
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="VersionSNMP"></param>
        /// <returns></returns>
        private xcmJobCurrentState GetCurrentJobState(string oid, int VersionSNMP)
        {
            // Reads the state column for the job's suffix. A null or non-numeric, non-member value
            // makes Enum.Parse throw and yields UNKNOWN. A numeric value that matches no member
            // still parses and is returned as is.
            xcmJobCurrentState JobCurrentState = xcmJobCurrentState.UNKNOWN;
            string JobCurrentStateStr = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, "1.3.6.1.4.1.253.8.59.6.1.1.9" + oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", ""), this.lcs, VersionSNMP);
            Logger.WriteInfo("JobCurrentStateStr : {0}", JobCurrentStateStr ?? string.Empty);
            try
            {
                JobCurrentState = (xcmJobCurrentState)System.Enum.Parse(typeof(xcmJobCurrentState), JobCurrentStateStr);
            }
            catch
            {
                JobCurrentState = xcmJobCurrentState.UNKNOWN;
            }

            return JobCurrentState;
        }

        /// <summary>
        /// 印刷ジョブの状態理由の取得
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="VersionSNMP"></param>
        /// <returns></returns>
        private string GetJobStateReasons(string oid, int VersionSNMP)
        {
            // Returns the raw text of the reasons column; GetJobState parses it with int.Parse.
            string JobStateReasons = null;
            Logger.WriteInfo("oid.Replace : {0}", oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", ""));
            Logger.WriteInfo("JobStateReasons OID : {0}", "1.3.6.1.4.1.253.8.59.6.1.1.10" + oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", ""));
            JobStateReasons = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, "1.3.6.1.4.1.253.8.59.6.1.1.10" + oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", ""), this.lcs, VersionSNMP);

            return JobStateReasons;
        }

        /// <summary>
        /// 印刷ジョブの状態理由2の取得
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="VersionSNMP"></param>
        /// <returns></returns>
        private string GetJobX2StateReasons(string oid, int VersionSNMP)
        {
            // Reads the X2 reasons column for the same suffix. The raw text may be empty, which
            // GetJobState treats as held.
            string JobIdentifierX2 = null;
            Logger.WriteInfo("oid.Replace : {0}", oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", ""));
            Logger.WriteInfo("JobX2StateReasons OID : {0}", "1.3.6.1.4.1.253.8.59.6.1.1.12" + oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", ""));
            JobIdentifierX2 = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, "1.3.6.1.4.1.253.8.59.6.1.1.12" + oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", ""), this.lcs, VersionSNMP);

            return JobIdentifierX2;
        }

        /// <summary>
        /// デバイスの状態の取得（処理中）
        /// </summary>
        /// <param name="VersionSNMP"></param>
        /// <returns></returns>
        protected string GetDeviceStatus(int VersionSNMP)
        {
            // Reads hr-device-status for the printer device index. The value does not depend on
            // the job; GetJobState compares it to HR_DEVICESTATUS_DOWN.
            string deviceStatus = null;
            deviceStatus = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, "1.3.6.1.2.1.25.3.2.1.5" + Constants.HR_DEVICEINDEX_PRINTER, this.lcs, VersionSNMP);

            return deviceStatus;
        }

        /// <summary>
        /// ジョブステータスの変換
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="VersionSNMP"></param>
        /// <returns></returns>
        private PrintJobStatusDetail GetJobState(string oid, int VersionSNMP)
        {
            // held is the result for any state the branches below do not handle.
            var JobState = PrintJobStatusDetail.held;
            xcmJobCurrentState JobCurrentState = xcmJobCurrentState.UNKNOWN;
            string JobStateReason = null;
            string JobX2StateReason = null;
            string deviceStatus = null;
            // job-state値を取得する
            JobCurrentState = GetCurrentJobState(oid, VersionSNMP);
            Logger.WriteInfo("jobCurrentState : {0}", JobCurrentState);
            // Only a complete job reads the reasons. The bits are checked in order: cancel bits,
            // then errors, then success or warning.
            if (JobCurrentState == xcmJobCurrentState.COMPLETE)
            {
                //  job-state値が「Complete（完了）」の場合
                //  job-state-reasons値を取得する
                JobStateReason = GetJobStateReasons(oid, VersionSNMP);
                Logger.WriteInfo("JobStateReason : {0}", JobStateReason ?? string.Empty);
                // For example "128" becomes CANCELLEDBYUSER and returns cancelled, "64" returns
                // alertstop, and "16" returns success. Any value that is not a member becomes 0
                // and goes on to the X2 check.
                if (!System.Enum.IsDefined(typeof(xcmJobStateReasons), int.Parse(JobStateReason)))
                {
                    JobStateReason = xcmJobStateReasons.NONE.ToString("D");
                }
                // ステータスを判定する。（国際化対応のためbit値で判定）
                xcmJobStateReasons jobStateReason = (xcmJobStateReasons)(int.Parse(JobStateReason));
                if ((jobStateReason & xcmJobStateReasons.CANCELLEDBYUSER) != 0
                    || (jobStateReason & xcmJobStateReasons.CANCELLEDBYOPERATOR) != 0
                    || (jobStateReason & xcmJobStateReasons.ABORTEDBYSYSTEM) != 0) // job-state-reasons が、「Canceled-By-User」または「Canceled-By-Opertor」または「Aborted-By-System」の場合
                {
                    return PrintJobStatusDetail.cancelled;
                }
                else if ((jobStateReason & xcmJobStateReasons.COMPLETEDWITHERRORS) != 0) // job-state-reasons が、「Completed-With-Errors」の場合
                {
                    return PrintJobStatusDetail.alertstop;
                }
                else if ((jobStateReason & xcmJobStateReasons.SUCCESSFULCOMPLETION) != 0 // job-state-reasons が、「Successful-Completion」または「Completed-With-Warning」の場合
                      || (jobStateReason & xcmJobStateReasons.COMPLETEDWITHWARNING) != 0)
                {
                    return PrintJobStatusDetail.success;
                }
                else
                {
                    // 機器シャットダウン以外は終了時間をMIBから取得するので
                    // 終了してもMIBからステータス取得できない場合（XM未送信)は保留
                    // job-state-reasons が、「None」の場合
                    // job-identifier-X2値を取得する
                    JobX2StateReason = GetJobX2StateReasons(oid, VersionSNMP);
                    Logger.WriteInfo("JobX2StateReason : {0}", JobX2StateReason ?? string.Empty);

                    // With no X2 value, the finished job is held. Its final status is then left to
                    // later polls or to the vanished-job handling in UpdateJobList.
                    if (string.IsNullOrEmpty(JobX2StateReason))
                    {
                        return PrintJobStatusDetail.held;
                    }
                    else
                    {
                        // For example "1073741824" (0x40000000) is CANCELLEDBYSHUTDOWN and returns
                        // alertstop. Any other value ends as held.
                        if (!System.Enum.IsDefined(typeof(xcmJobX2StateReasons), int.Parse(JobX2StateReason)))
                        {
                            JobX2StateReason = xcmJobX2StateReasons.NONE.ToString("D");
                        }
                        // ステータスを判定する
                        xcmJobX2StateReasons jobX2StateReason = (xcmJobX2StateReasons)(int.Parse(JobX2StateReason));
                        if ((jobX2StateReason & xcmJobX2StateReasons.CANCELLEDBYSHUTDOWN) != 0) // job-identifier-X2 が、「Cancelled-By-Shutdown」の場合
                        {
                            return PrintJobStatusDetail.alertstop;
                        }
                        return PrintJobStatusDetail.held;
                    }
                }
            }
            else if (JobCurrentState == xcmJobCurrentState.CREATING || // jobステイタスが、CreatingまたはProcessingの場合
                 JobCurrentState == xcmJobCurrentState.PROCESSING ||
                 JobCurrentState == xcmJobCurrentState.TERMINATING)
            {
                // For creating, processing and terminating jobs, the device status decides: "5"
                // gives stopping, and anything else, including null, gives executing.
                deviceStatus = GetDeviceStatus(VersionSNMP);
                if (deviceStatus == HR_DEVICESTATUS_DOWN)
                { //hr-device-status値を取得する [5(downl)]
                    //hr-device-status値が「downl」場合
                    return PrintJobStatusDetail.stopping;
                }
                return PrintJobStatusDetail.executing; //実行中
            }
            else
            {
                // RETAINED maps to executing; PENDING, INTERRUPTED, HELD and PAUSED map to
                // stopping; UNKNOWN maps to held.
                switch (JobCurrentState) // job-state値が
                {
                    case xcmJobCurrentState.UNKNOWN:// 「Unknown(判定不能)」の場合
                        return PrintJobStatusDetail.held;
                    case xcmJobCurrentState.CREATING:// 「Creating(作成中)」の場合
                    case xcmJobCurrentState.PROCESSING:// 「Processing（処理中）」の場合
                    case xcmJobCurrentState.RETAINED:// 「Retained（再試行中）」の場合
                        return PrintJobStatusDetail.executing;
                    case xcmJobCurrentState.PENDING:// 「Pending」の場合
                    case xcmJobCurrentState.INTERRUPTED:// 「Interrupted」の場合
                    case xcmJobCurrentState.HELD:// 「Held」の場合
                    case xcmJobCurrentState.PAUSED:// 「Paused」の場合
                        return PrintJobStatusDetail.stopping;
                }
            }
            // Reached for parsed values that match no case, such as an undefined number.
            return JobState; // 保留
        }

        /// <summary>
        /// 自クライアントからのジョブをフィルタリング
        /// </summary>
        /// <returns></returns>
        protected List<PrinterOid> FilterMyJobFromAllJobs()
        {
            // For each client ID, a row is a candidate when its value contains the ID, or every
            // row is a candidate when IsClientIdPerUser(cid) is true. A candidate is kept only
            // when its text before the first dot equals the ID. For example, with cid "12", the
            // values "12.3", "112.4" and "5.12" keep only "12.3".
            List<PrinterOid> pl = new List<PrinterOid>();
            // lstClientID is empty when the native side reports no client IDs, so no job is kept.
            foreach (string cid in this.lstClientID)
            {
                var lstTemp = lstAllJobClientID.Where(x => x.po.value.Contains(cid) || NativeMethods.IsClientIdPerUser(cid)).ToList();
                foreach (var x in lstTemp)
                {
                    if (x.po.value.Split('.')[0] == cid)
                    {
                        // 自クライアントからのジョブだが、自クライアントの最終IDと前半部の数字が同じ違うクライアントのIDも引っかかるので、ここでチェック
                        pl.Add(x.po);
                    }
                }
            }
            return pl;
        }

        /// <summary>
        /// ジョブ実行中の時間（印刷）の取得
        /// </summary>
        /// <param name="oid">　印刷ジョブのOID　</param>
        /// <param name="VersionSNMP">SNMPバージョン</param>
        /// <returns>　印刷　 (精密な時間)</returns>
        private DateTime? GetJobStartedProcessingTime(string oid, int VersionSNMP)
        {
            //ジョブ実行中の時間（印刷）の取得
            //現在のOID(1.3.6.1.4.1.253.8.59.6.1.1.3(△△△△△))
            //→ 1.3.6.1.4.1.253.8.59.16.1.1.4(△△△△△)
            string OIDJobStartedProcessingTime = "1.3.6.1.4.1.253.8.59.16.1.1.4" + oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", "");
            // Maps the job row to the start-time column with the same suffix. A null result is
            // treated as "not started or not readable" throughout.
            return Connection_Net_withMIB.GetDateTimeWithIPAddress(this.ipAddress, this.community, OIDJobStartedProcessingTime, VersionSNMP);
        }

        /// <summary>
        ///　ジョブ終了時間の取得
        /// </summary>
        /// <param name="oid">　送信結果通知が完了したOID　</param>
        /// <param name="VersionSNMP">　SNMPバージョン　</param>
        /// <returns></returns>
        private DateTime? GetJobCompletionTime(string oid, int VersionSNMP)
        {
            //現在のOID(1.3.6.1.4.1.253.8.59.6.1.1.3(???????))
            //→ 1.3.6.1.4.1.253.8.59.16.1.1.7(???????)
            string OIDJobCompletionTime = "1.3.6.1.4.1.253.8.59.16.1.1.7" + oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", "");
            // A null result leaves the stored end time untouched in UpdateJobList, where
            // JobTimeEnd == DateTime.MinValue means no end time.
            return Connection_Net_withMIB.GetDateTimeWithIPAddress(this.ipAddress, this.community, OIDJobCompletionTime, VersionSNMP);
        }

        /// <summary>
        /// Returns the decimal value of lcs, for example an enum value of 3 gives "3". It is used
        /// as the last OID component in GetJobName.
        /// </summary>
        private string GetCurrentLocalization()
        {
            return ((int)this.lcs).ToString("D");
        }

        /// <summary>
        /// ジョブ指定キャンセル
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="VersionSNMP"></param>
        /// <returns></returns>
        public async virtual Task<PrintJobStatusDetail> SetJobCancel(string oid, int VersionSNMP)
        {
            // Stays unknown and is returned as is when IsMonitorPrintJob is "On", because no
            // polling happens then.
            PrintJobStatusDetail status = PrintJobStatusDetail.unknown;

            var targetOID = oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", "");
            Logger.WriteInfo("oid.Replace : {0}", targetOID);
            Logger.WriteInfo("SetJobCancel OID : {0}", "1.3.6.1.4.1.253.8.76.3.2.1.1" + targetOID);

            // Sends an SNMP SET of a 4-byte integer to the cancel column, indexed by the job's
            // suffix.
            Connection_Net_withMIB.SetMIBWithIPAddressAndCurrentLocalization(this.ipAddress,
                                                                             this.community,
                                                                             "1.3.6.1.4.1.253.8.76.3.2.1.1" + targetOID,
                                                                             BitConverter.GetBytes(1414),
                                                                             4,
                                                                             typeof(int),
                                                                             this.lcs,
                                                                             VersionSNMP,
                                                                             (int)Connection_Net.SNMP_TYPE.CMD_SET);

            // Replaces the first suffix component with 151 and keeps the rest. For example, a
            // suffix of ".20.4.9" gives the job-identifier prefix plus ".151.4.9", and that row is
            // the one polled for the result.
            string completeJcidOid = "1.3.6.1.4.1.253.8.59.6.1.1.3.151" + targetOID.Substring(targetOID.IndexOf(".", 1));
            // 設定によって印刷ジョブの監視を行わないプリンタもあるのでキャンセルするまで待つかの判定を行う
            if (!Settings.Default.IsMonitorPrintJob.Equals("On"))
            {
                // Polls at most 10 times, 500 ms apart (about 5 seconds), and stops early on
                // success or cancelled. Otherwise the last state read is returned.
                for (int i = 0; i < 10; i++)
                {
                    // 印刷ジョブのキャンセルは処理当たりの終了時間に影響を与えないので送信完了も含めて判定する
                    status = GetJobState(completeJcidOid, VersionSNMP);
                    if (status == PrintJobStatusDetail.success || status == PrintJobStatusDetail.cancelled)
                        break;
                    // Task.Delay waits without blocking the calling thread between polls.
                    await Task.Delay(500);
                }
            }
            return status;
        }

        #endregion

        /// <summary>
        /// Filled by GetJobOid when its jcid is empty, and searched by later calls that pass a
        /// jcid.
        /// </summary>
        protected List<PrinterOid2> jobs { get; set; }
        //メソッド名：オーバーライド可能な　int型パラメータ指定したMIB OIDの取得
        //説明：
        //・ジョブIDあり→現在のsnmp検索クラスで取得したジョブ一覧から、ジョブIDを指定して、一致するMIB OIDを取得する
        //・ジョブIDなし→エコレベル算出のためにXcmJobIdentifierのOIDの一覧の取得
        public virtual string GetJobOid(int VerSNMP, string ipAddr, string com, string jcid)
        {
            // The empty string is returned both for the list-loading call and for any failure.
            string strOid = string.Empty;
            try
            {
                // An empty jcid loads the job list and points the shared fields at the given
                // device. It must run before any lookup; a lookup while jobs is still null throws,
                // and the exception is caught below.
                if (string.IsNullOrEmpty(jcid))
                {
                    this.ipAddress = ipAddr;
                    this.community = com;
                    jobs = GetAllJobClientID(VerSNMP);
                }
                else
                {
                    // Single throws when the value matches no row or several rows. That is logged,
                    // and the empty string is returned.
                    strOid = this.jobs.Single(x => x.po.value == jcid).po.oid;
                }

            }
            catch (Exception e)
            {
                Logger.WriteError("GetJobOid Error: {0}", e.Message);
            }
            return strOid;
        }

        /// <summary>
        /// 問い合わせるhr-device-indexを取得する
        /// </summary>
        /// <returns></returns>
        private List<string> GetHrDeviceIndex()
        {
            // The order here is the order GetJobName tries device indexes, so it sets which name
            // wins.
            List<string> hrDeviceIndexList = new List<string>()
            {
                Constants.HR_DEVICEINDEX_PRINTER,
                Constants.HR_DEVICEINDEX_HOSTSYSTEM,
                Constants.HR_DEVICEINDEX_XCM_HR_DEVICEHOSTSYSTEMHISTORY
            };
            return hrDeviceIndexList;
        }

        /// <summary>
        /// USBデバイスから取得した印刷ジョブ情報を更新する。
        /// </summary>
        /// <param name="JobInfoDictionary"></param>
        /// <returns>更新データの有無</returns>
        protected internal static bool UpdateJobInfoDictionary(Dictionary<string, JobInfo> JobInfoDictionary)
        {
            // データ更新フラグ
            bool blUpdateFlag = false;

            // When null is passed, entries read from the files go into this local dictionary,
            // which the caller does not receive. The files are still processed and freed.
            if (JobInfoDictionary == null)
            {
                JobInfoDictionary = new Dictionary<string, JobInfo>();
            }

            try
            {
                // One 256-character buffer is reused for every file name, and the loop runs until
                // FindFile returns false.
                StringBuilder bufFindFileName = new StringBuilder(256);
                while (NativeMethods.JMLIBIF_FindFile(bufFindFileName, bufFindFileName.Capacity))
                {
                    // A zero pointer is logged and skipped. Nothing is freed for it, and the loop
                    // goes on to the next name.
                    IntPtr refPointer = NativeMethods.JMLIBIF_ReadAndDelete(bufFindFileName.ToString());
                    if (refPointer == IntPtr.Zero)
                    {
                        Logger.WriteError("Failed JMLIBIF_ReadAndDelete.");
                        continue;
                    }

                    Logger.WriteInfo("num of JobInfoDictionary before updating : {0}",JobInfoDictionary.Count);

                    // JobInfoDictionaryの更新
                    bool blTmp = App.UpdateJobInfoDictionary(refPointer, JobInfoDictionary);

                    Logger.WriteInfo("num of JobInfoDictionary after updating : {0}",JobInfoDictionary.Count);

                    // データ更新フラグ
                    if (blTmp)
                    {
                        blUpdateFlag = true;
                    }

                    // Each native buffer is freed right after its entries have been copied into
                    // the dictionary.
                    NativeMethods.JMLIBIF_FreePrinterInfo(refPointer);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends the loop and returns false, even if earlier files had already
                // updated the dictionary.
                Logger.WriteError(ex);
                return false;
            }

            return blUpdateFlag;
        }

        /// <summary>
        /// 指定した印刷ジョブのJobInfo情報を取得する。
        /// USBデバイスから取得した情報が得られない場合は名称のみの JobInfo を返す。
        /// </summary>
        /// <param name="jobClientID"></param>
        /// <returns></returns>
        protected JobInfo GetJobInfo(Dictionary<string, JobInfo> JobInfoDictionary, string jobClientID)
        {
            // 宛先が取得できない場合は、JobInfoを生成して、名称のみの情報を返す。
            JobInfo t_currentJobInfo = new JobInfo();

            // JobInfo情報取得
            if (JobInfoDictionary != null && JobInfoDictionary.Count > 0)
            {
                // 指定して印刷ジョブのJobInfoはdictionaryから取得する
                // 一致する印刷ジョブがあれば追加する
                string strJobClientId = jobClientID;
                // Keyed by the text after the first dot, the same rule UpdateJobList uses when it
                // removes the entry.
                int nPos = jobClientID.IndexOf(".");
                if (nPos > -1)
                {
                    strJobClientId = jobClientID.Substring(nPos + 1);
                }
                if (JobInfoDictionary.ContainsKey(strJobClientId))
                {
                    // The fields are copied into the separate JobInfo created above, so the caller
                    // receives its own object and not the dictionary entry.
                    t_currentJobInfo.JobName = JobInfoDictionary[strJobClientId].JobName;
                    t_currentJobInfo.Destination = JobInfoDictionary[strJobClientId].Destination;
                    t_currentJobInfo.RecipientName = JobInfoDictionary[strJobClientId].RecipientName;
                    t_currentJobInfo.RecipientNumber = JobInfoDictionary[strJobClientId].RecipientNumber;
                    t_currentJobInfo.JobType = JobInfoDictionary[strJobClientId].JobType;
                    t_currentJobInfo.Time = JobInfoDictionary[strJobClientId].Time;
                    t_currentJobInfo.DelayedTime = JobInfoDictionary[strJobClientId].DelayedTime;
                    t_currentJobInfo.Stapler = JobInfoDictionary[strJobClientId].Stapler;
                    t_currentJobInfo.PortName = JobInfoDictionary[strJobClientId].PortName;
                    t_currentJobInfo.Password = JobInfoDictionary[strJobClientId].Password;
                }
            }

            return t_currentJobInfo;
        }

        /// <summary>
        /// 機器のジョブ情報のタイプをアプリのタイプへ変換
        /// </summary>
        /// <param name="jobType"></param>
        /// <returns></returns>
        protected JobKind ConvertJobType(JMLibJobType jobType)
        {
            // Maps the native job type to the app's kind: SampleSet becomes Scan, and the three
            // fax types become Fax.
            switch (jobType)
            {
                case JMLibJobType.JMLibJobType_Print:
                    return JobKind.Print;
                case JMLibJobType.JMLibJobType_SecurePrint:
                    return JobKind.SecurePrint;
                case JMLibJobType.JMLibJobType_SampleSet:
                    return JobKind.Scan;

                //二つ目のプロパティ「送信先」には、以下のプロパティの値がセットされる。
                //二つ目のプロパティが未定義の場合、ASCII12文字のスペースをセットする（Unknownと表示される）
                case JMLibJobType.JMLibJobType_Fax:
                case JMLibJobType.JMLibJobType_DelayedFax:
                case JMLibJobType.JMLibJobType_InetFax:
                    //ファクス番号	
                    return JobKind.Fax;
                // Any other native type gives Unknown, so UpdateJobList leaves the default address
                // for such jobs.
                default:
                    return JobKind.Unknown;
            }
        }

        /// <summary>
        /// 印刷ジョブの送信部数を取得
        /// </summary>
        /// <param name="oid">判定したいジョブのOID</param>
        /// <param name="VersionSNMP"></param>
        /// <returns>送信部数</returns>
        private string GetSendSheets(string oid, int VersionSNMP)
        {
            // Reads the sheets-completed column for the job's suffix and returns the raw text.
            // UpdateJobList replaces an empty result with the unknown resource text.
            string key = oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", "");
            string OIDJobMediaSheetsCompleted = "1.3.6.1.4.1.253.8.59.16.1.1.6" + key;
            string JobMediaSheetsCompleted = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, OIDJobMediaSheetsCompleted, this.lcs, VersionSNMP);
            Logger.WriteInfo("JobMediaSheetsCompleted : {0}", JobMediaSheetsCompleted);
            return JobMediaSheetsCompleted;
        }

        /// <summary>
        /// 印刷ジョブの送信枚数を取得
        /// </summary>
        /// <param name="oid">判定したいジョブのOID</param>
        /// <param name="VersionSNMP"></param>
        /// <returns>送信枚数</returns>
        private string GetSendImpressions(string oid, int VersionSNMP)
        {
            // Reads the impressions-completed column for the job's suffix and returns the raw
            // text; the caller handles empty the same way as for sheets.
            string key = oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", "");
            string OIDJobImpressionsCompleted = "1.3.6.1.4.1.253.8.59.16.1.1.5" + key;
            string JobImpressionsCompleted = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, OIDJobImpressionsCompleted, this.lcs, VersionSNMP);
            Logger.WriteInfo("JobImpressionsCompleted : {0}", JobImpressionsCompleted);
            return JobImpressionsCompleted;
        }

        /// <summary>
        /// エコレベルを取得する。
        /// </summary>
        /// <param name="oid">判定したいジョブのOID</param>
        /// <param name="VersionSNMP"></param>
        /// <returns>エコレベル</returns>
        private string GetEcoLevel(string oid, int VersionSNMP)
        {
            // Builds four OIDs from the same suffix: toner save, sheets, impressions and N-up.
            string key = oid.Replace("1.3.6.1.4.1.253.8.59.6.1.1.3", "");
            string OIDPropJMExtAcctAttrTonerSave = "1.3.6.1.4.1.297.2.9999.59.10.1.1.3" + key;
            string OIDJobMediaSheetsCompleted = "1.3.6.1.4.1.253.8.59.16.1.1.6" + key;
            string OIDJobImpressionsCompleted = "1.3.6.1.4.1.253.8.59.16.1.1.5" + key;
            string OIDPropJMExtAcctAttrNup = "1.3.6.1.4.1.297.2.9999.59.10.1.1.1" + key;

            string PropJMExtAcctAttrTonerSave = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, OIDPropJMExtAcctAttrTonerSave, this.lcs, VersionSNMP);
            string JobMediaSheetsCompleted = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, OIDJobMediaSheetsCompleted, this.lcs, VersionSNMP);
            string JobImpressionsCompleted = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, OIDJobImpressionsCompleted, this.lcs, VersionSNMP);
            string PropJMExtAcctAttrNup = Connection_Net_withMIB.GetMIBWithIPAddressAndCurrentLocalization(this.ipAddress, this.community, OIDPropJMExtAcctAttrNup, this.lcs, VersionSNMP);

            Logger.WriteInfo("PropJMExtAcctAttrTonerSave : {0}", PropJMExtAcctAttrTonerSave);
            Logger.WriteInfo("JobMediaSheetsCompleted : {0}", JobMediaSheetsCompleted);
            Logger.WriteInfo("JobImpressionsCompleted : {0}", JobImpressionsCompleted);
            Logger.WriteInfo("PropJMExtAcctAttrNup : {0}", PropJMExtAcctAttrNup);
            // An empty value from any of the four reads returns unknown, so UpdateJobList retries
            // the job on the next call. Null is not caught here; it fails TryParse below and
            // counts as 0.
            if (PropJMExtAcctAttrTonerSave == "" || JobMediaSheetsCompleted == "" || JobImpressionsCompleted == "" || PropJMExtAcctAttrNup == "")
            {
                return Constants.VALUE_ECO_LEVEL_UNKNOWN;
            }

            int n;
            // Text that does not parse counts as 0, and 0 never raises the level.
            int TonerSave = (int.TryParse(PropJMExtAcctAttrTonerSave, out n)) ? n : 0;
            int Sheets = (int.TryParse(JobMediaSheetsCompleted, out n)) ? n : 0;
            int Impressions = (int.TryParse(JobImpressionsCompleted, out n)) ? n : 0;
            int NUP = (int.TryParse(PropJMExtAcctAttrNup, out n)) ? n : 0;

            return calcEcoLevel(Sheets, Impressions, NUP, TonerSave);
        }

        /// <summary>
        /// エコレベルを算出する。
        /// </summary>
        /// <param name="page"></param>
        /// <param name="surface"></param>
        /// <param name="nup"></param>
        /// <param name="tonerSave"></param>
        /// <returns>エコレベル</returns>
        protected string calcEcoLevel(int page, int surface, int nup, int tonerSave)
        {

            // Starts at 1 and adds 1 for two-sided output, 1 for N-up of 2 or more, 1 more for
            // N-up of 4 or more, and 1 for toner save of 2 or more, so the result runs from 1 to
            // 5. For example, 5 sheets, 10 impressions, N-up 4 and toner save 0 give 1+1+2 = 4,
            // which is level 4.
            int eco = 1;

            if (IsBothSurface(page, surface))
            {
                eco++;
            }

            if (nup >= 2)
            {
                eco++;
                if (nup >= 4)
                {
                    eco++;
                }
            }

            if (tonerSave >= 2)
            {
                eco++;
            }

            switch (eco)
            {
                case 1:
                    return Resources.UID_ECO_LEVEL_1;
                case 2:
                    return Resources.UID_ECO_LEVEL_2;
                case 3:
                    return Resources.UID_ECO_LEVEL_3;
                case 4:
                    return Resources.UID_ECO_LEVEL_4;
                case 5:
                    return Resources.UID_ECO_LEVEL_5;
                default:
                    return Resources.UID_ECO_LEVEL_3;
            }

        }
        /// <summary>
        /// Treats output as two-sided when impressions exceed sheets. For example, 3 sheets and 6
        /// impressions give true; 3 and 3 give false.
        /// </summary>
        private bool IsBothSurface(int page, int surface)
        {
            if (page < surface)
            {
                return true;
            }
            return false;
        }
    }
}
