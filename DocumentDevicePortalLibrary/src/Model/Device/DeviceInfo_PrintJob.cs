/*
 * Keeps a device's print job list and derives from it the states a view shows: an overall job
 * status, whether the alert is visible and whether the progress ring is visible. Update asks the
 * connection to refresh the job list and the list of jobs whose status changed, under a lock, and
 * then re-sorts the job list by its effective time. UpdateNotify is then used to recompute the
 * derived state from that list and to report whether anything visible changed. DeepCopy gives a
 * snapshot whose changed-job list is a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceInfo_PrintJob : DeviceInfo
    {
        /// <summary>
        /// Upper bound used by LimitPrintJobList_JobNumber: entries past index 999 are cut off.
        /// </summary>
        private const int MAXJOBNUMBER = 1000; // Max of PrintJob Number can be cached per device.
        /// <summary>
        /// Age limit in days used by LimitPrintJobList_Date; it is compared against each job's
        /// JobTimeProcessing date.
        /// </summary>
        private const int MAXJOBDAY = 30;

        /// <summary>
        /// Overall job status recomputed by UpdateNotify; the property below only wraps this field.
        /// </summary>
        public PrintJobStatus printJobStatus;
        public PrintJobStatus DeviceJobStatus
        {
            get
            {
                return printJobStatus;
            }
            set
            {
                printJobStatus = value;
            }
        }

        /// <summary>
        /// Visibility of the alert, recomputed by SetNotify.
        /// </summary>
        public Visibility visibleAlert;
        public Visibility VisibleAlert
        {
            get
            {
                return visibleAlert;
            }
            set
            {
                visibleAlert = value;
            }
        }

        /// <summary>
        /// Visibility of the progress ring, set by ShowOrHideProgressing from DeviceJobStatus.
        /// </summary>
        public Visibility visibleProgressring;
        public Visibility VisibleProgressing
        {
            get
            {
                return visibleProgressring;
            }
            set
            {
                visibleProgressring = value;
            }
        }

        public List<PrintJob> PrintJobList { get; set; }

        public List<PrintJob> StatusChangedJobs { get; set; }

        /// <summary>
        /// Serializes the connection's updates to the two job lists and the re-sort that follows.
        /// </summary>
        private object PrintJobUpdateLock = new object();

        public DeviceInfo_PrintJob DeepCopy()
        {
            // MemberwiseClone is shallow, so the copy's PrintJobList is the same list object as
            // this instance's.
            DeviceInfo_PrintJob deviceinfo = (DeviceInfo_PrintJob)this.MemberwiseClone();

            // StatusChangedJobs need deep copy
            deviceinfo.StatusChangedJobs = new List<PrintJob>();
            deviceinfo.StatusChangedJobs.AddRange(StatusChangedJobs.Select(i => new PrintJob(i)));
        
            return deviceinfo;
        }

        public override bool Update(List<LogicalDevice> RelatedLogicalDevices, IConnection devcon, ref PrinterSetting printer)
        {
            // Returns the connection's result, or false when any step throws, including an empty
            // RelatedLogicalDevices list, since index 0 is read.
            bool result = false;
            try
            {
                // Both lists are created before the lock so the connection always receives
                // non-null lists to fill.
                if (PrintJobList == null)
                {
                    PrintJobList = new List<PrintJob>();
                }
                if (StatusChangedJobs == null)
                {
                    StatusChangedJobs = new List<PrintJob>();
                }

                lock (this.PrintJobUpdateLock)
                {
                    result = devcon.UpdateJobList(RelatedLogicalDevices[0].Portinfo, RelatedLogicalDevices, this.PrintJobList, this.StatusChangedJobs);
                    Logger.WriteInfo("PrintJobList count : {0}", PrintJobList.Count());
                    Logger.WriteInfo("StatusChangedJobs count : {0}", StatusChangedJobs.Count());
                    // SortJobList returns a new ordered list that replaces the one just filled, so
                    // code holding the old reference keeps the unsorted list.
                    PrintJobList = SortJobList(devcon);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Chooses one status in priority order: any PENDING job gives PENDING, otherwise any
        /// PROCESSING gives PROCESSING, otherwise an ERROR job not yet checked by the user gives
        /// ERROR, otherwise SUCCEEDED. Example: 0 pending, 2 processing, 1 error gives PROCESSING.
        /// A null or empty list gives SUCCEEDED.
        /// </summary>
        private PrintJobStatus UpdateDeviceJobStatus()
        {
            PrintJobStatus proStatus = PrintJobStatus.SUCCEEDED;
            List<PrintJob> JobList = this.PrintJobList;
            if (null != JobList && JobList.Count > 0)
            {
                int pendingCount = JobList.Count(x => x.Status == PrintJobStatus.PENDING);
                Logger.WriteInfo("UpdateDeviceJobStatus pending job : {0}", pendingCount);
                int processingCount = JobList.Count(x => x.Status == PrintJobStatus.PROCESSING);
                Logger.WriteInfo("UpdateDeviceJobStatus processing job : {0}", processingCount);

                int errorCount = JobList.Count(x => x.Status == PrintJobStatus.ERROR);
                Logger.WriteInfo("UpdateDeviceJobStatus error job : {0}", errorCount);

                if (pendingCount > 0)
                {
                    proStatus = PrintJobStatus.PENDING;
                }
                else if (processingCount > 0)
                {
                    proStatus = PrintJobStatus.PROCESSING;
                }
                else if (errorCount > 0)
                {
                    // Errors the user has already checked do not count, so if every error job has
                    // bUserChecked set, the result is SUCCEEDED.
                    bool needNotify = false;
                    var errorJobList = JobList.Where(x => x.Status == PrintJobStatus.ERROR);
                    foreach(var job in errorJobList)
                    {
                        if (job.bUserChecked == false)
                        {
                            Logger.WriteInfo("UpdateDeviceJobStatus have job error no display: {0}", job.PrintDocumentName);
                            needNotify = true;
                            break;
                        }
                    }

                    if (needNotify)
                    {
                        proStatus = PrintJobStatus.ERROR;
                    }
                    else
                    {
                        proStatus = PrintJobStatus.SUCCEEDED;
                    }
                }
                else
                {
                    proStatus = PrintJobStatus.SUCCEEDED;
                }
            }
            Logger.WriteInfo("UpdateDeviceJobStatus proStatus : {0}", proStatus);
            return proStatus;
        }

        /// <summary>
        /// Update State Notify in Device
        /// </summary>
        public bool UpdateNotify()
        {
            // The old values are captured before recomputing so the return value can tell whether
            // a listener needs to refresh.
            PrintJobStatus oldStatus = DeviceJobStatus;

            // notify 
            DeviceJobStatus = UpdateDeviceJobStatus();
            // Must run after DeviceJobStatus is reassigned, because it reads that property.
            ShowOrHideProgressing();

            // Important notification
            Visibility oldVisibleAlert = VisibleAlert;

            this.SetNotify();

            // True if either the overall status or the alert visibility changed; a change in
            // progress ring visibility alone follows from a status change.
            if ((oldVisibleAlert != VisibleAlert) || (oldStatus != DeviceJobStatus))  
            {
                return true;
            }
            return false;
        }

        private void ShowOrHideProgressing()
        {
            if (DeviceJobStatus == PrintJobStatus.PENDING || DeviceJobStatus == PrintJobStatus.PROCESSING)
            {
                VisibleProgressing = Visibility.Visible;
            }
            else
            {
                VisibleProgressing = Visibility.Collapsed;
            }
        }

        public void SetNotify()
        {
            // Reset first, so a null or empty list leaves the alert collapsed.
            this.VisibleAlert = Visibility.Collapsed;
            List<PrintJob> JobList = this.PrintJobList;
            if (null != JobList && JobList.Count > 0)
            {
                // The loop stops at the first job that is PENDING or is an ERROR the user has not
                // checked; any one such job shows the alert.
                foreach (PrintJob job in JobList)
                {
                    if (PrintJobStatus.PENDING == job.Status)
                    {
                        this.VisibleAlert = Visibility.Visible;
                        break;
                    }

                    if (PrintJobStatus.ERROR == job.Status && false == job.bUserChecked)
                    {
                        this.VisibleAlert = Visibility.Visible;
                        break;
                    }                  
                }
            }
        }
        /// <summary>
        /// Sets each job's effective time and display text, then returns the jobs ordered newest
        /// first by that time. An empty or null list gives a new empty list. On an exception the
        /// current list is returned unsorted.
        /// </summary>
        private List<PrintJob> SortJobList(IConnection devcon )
        {
            try{
                string strLocalize_Start = devcon.GetLocalize("UID_JOB_TIME_START");
                string strLocalize_End = devcon.GetLocalize("UID_JOB_TIME_END");

                List<PrintJob> TargetList = new List<PrintJob>();
                if (null != this.PrintJobList && this.PrintJobList.Count > 0)
                {
                    foreach (PrintJob target in this.PrintJobList)
                    {
                        // Jobs still queued or running, or with no end time (DateTime.MinValue),
                        // use their start time and the localized start label, and their eco level
                        // is set to unknown.
                        if (target.Status == PrintJobStatus.PENDING || target.Status == PrintJobStatus.PROCESSING || target.JobTimeEnd == DateTime.MinValue)
                        {
                            target.JobTimeProcessing = target.JobTimeStart;
                            target.DisplayTime = string.Format("{0} {1}", Logger.GetJobDateTimeFormat(target.JobTimeProcessing), strLocalize_Start);
                            target.EcoLevel = PrintJob.VALUE_ECO_LEVEL_UNKNOWN;
                        }
                        else
                        {
                            // Finished jobs use their end time and the localized end label.
                            target.JobTimeProcessing = target.JobTimeEnd;
                            target.DisplayTime = string.Format("{0} {1}", Logger.GetJobDateTimeFormat(target.JobTimeProcessing), strLocalize_End);
                        }
                    }
                    TargetList = this.PrintJobList.OrderByDescending(x => x.JobTimeProcessing).ToList();
                }
                return TargetList;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return this.PrintJobList;
            }
        }

        /// <summary>
        /// Trims the list in place, first by count and then by age. A null list is ignored, and any
        /// exception is swallowed, so a failed trim leaves the list partly trimmed or untrimmed.
        /// </summary>
        private void LimitPrintJobList(List<PrintJob> targetList)
        {
            if (null == targetList)
            {
                return;
            }
            try
            {
                LimitPrintJobList_JobNumber(targetList);
                LimitPrintJobList_Date(targetList);
            }
            catch
            {
                return;
            }
        }

        private void LimitPrintJobList_JobNumber(List<PrintJob> targetList)
        {
            if (targetList.Count() > MAXJOBNUMBER)
            {
                // Keeps the first 1000 entries in their current order and removes the rest.
                // Example: 1005 jobs removes 5 starting at index 1000.
                targetList.RemoveRange(MAXJOBNUMBER, targetList.Count() - MAXJOBNUMBER);
            }

        }

        private void LimitPrintJobList_Date(List<PrintJob> targetList)
        {
            DateTime nowDate = DateTime.Now;
            // Only the date parts are compared, so a job dated exactly 30 days ago is kept and one
            // dated 31 days ago is removed, whatever the time of day.
            DateTime limitday = nowDate.AddDays(-MAXJOBDAY);

            targetList.RemoveAll(
                delegate(PrintJob target)
                {
                    return (target.JobTimeProcessing.Date < limitday.Date);
                }
            );

        }

    }
}
