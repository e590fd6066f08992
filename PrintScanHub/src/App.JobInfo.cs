using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;
using PrintScanHub.Controller;
using PrintScanHub.Controller.DataObject;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PrintScanHub
{
    /// <summary>
    /// The job information that the print path leaves for each job (JMLib job-info files), kept by
    /// job ID for the job lists of every device.
    /// </summary>
    public partial class App
    {
        #region Job information

        /// <summary>
        /// Job information of all devices, keyed by job ID (the part of a job client ID after its
        /// first dot).
        /// </summary>
        public static Dictionary<string, JobInfo> AllDeviceJobInfoDictionary { get; set; }

        /// <summary>
        /// Reads every job-info file waiting (each is deleted as it is read) into
        /// AllDeviceJobInfoDictionary, which is made when there is none.
        /// </summary>
        public static void MakeAllJobInfoDictionary()
        {
            if (AllDeviceJobInfoDictionary == null)
            {
                AllDeviceJobInfoDictionary = new Dictionary<string, JobInfo>();
            }

            PrintJobListMibAccess.UpdateJobInfoDictionary(AllDeviceJobInfoDictionary);
        }

        /// <summary>
        /// Adds (or replaces) the jobs of one job-info record in JobInfoDictionary; true when a
        /// job was added.
        /// </summary>
        public static bool UpdateJobInfoDictionary(IntPtr pPrinterInfo, Dictionary<string, JobInfo> JobInfoDictionary)
        {
            bool blUpdateFlag = false;
            StringBuilder friendlyName = new StringBuilder(256);
            StringBuilder printerPortName = new StringBuilder(256);
            StringBuilder owner = new StringBuilder(256);
            NativeMethods.JMLibParamType paramType = NativeMethods.JMLibParamType.JMLibParamType_1;
            NativeMethods.JMLibGroupType groupType = NativeMethods.JMLibGroupType.JMLibGroupType_None;
            if (!NativeMethods.JMLIBIF_GetPrinterInfo(pPrinterInfo, friendlyName, printerPortName, owner, ref paramType, ref groupType))
            {
                return false;
            }

            uint count = NativeMethods.JMLIBIF_GetJobInfoNum(pPrinterInfo);
            for (int i = 0; i < count; i++)
            {
                IntPtr pJobInfo = NativeMethods.JMLIBIF_GetJobInfoPtr(pPrinterInfo, i);
                StringBuilder jobId = new StringBuilder(256);
                StringBuilder jobName = new StringBuilder(256);
                StringBuilder outputDest = new StringBuilder(256);
                StringBuilder recipientName = new StringBuilder(256);
                StringBuilder recipientNumber = new StringBuilder(256);
                StringBuilder portName = new StringBuilder(256);
                StringBuilder password = new StringBuilder(256);
                JMLibJobType jobType = JMLibJobType.JMLibJobType_Print;
                int time = 0;
                uint delayedTime = 0;
                bool stapler = false;
                if (pJobInfo == IntPtr.Zero ||
                    !NativeMethods.JMLIBIF_GetJobInfo(pJobInfo, jobId, jobName, outputDest, recipientName, recipientNumber, ref jobType, ref time, ref delayedTime, ref stapler, portName, password) ||
                    jobId.Length == 0)
                {
                    continue;
                }

                JobInfo jobInfo = new JobInfo();
                jobInfo.JobName = jobName.ToString();
                jobInfo.Destination = outputDest.ToString();
                jobInfo.RecipientName = recipientName.ToString();
                jobInfo.RecipientNumber = recipientNumber.ToString();
                jobInfo.JobType = jobType;
                // The record gives the time in seconds since 1970 (UTC); JobInfo keeps the local
                // time as the number yyyyMMddHHmmss.
                jobInfo.Time = (time == 0) ? 0 : long.Parse(DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                jobInfo.DelayedTime = delayedTime;
                jobInfo.Stapler = stapler;
                jobInfo.PortName = (portName.Length > 0) ? portName.ToString() : printerPortName.ToString();
                jobInfo.Password = password.ToString();

                JobInfoDictionary[jobId.ToString()] = jobInfo;
                blUpdateFlag = true;
            }

            return blUpdateFlag;
        }

        #endregion
    }
}
