using DocumentDevicePortalLibrary.Common;
using Microsoft.Win32.SafeHandles;
using PrintScanHub.Common;
using System;
using System.Collections.Generic;
using System.Printing;
using System.Threading;

namespace PrintScanHub.Controller.Device
{
    /// <summary>
    /// Watches one print queue of the spooler: each change of its jobs raises OnJobStatusChange
    /// with the printer name as sender and the queue's jobs at that moment.
    /// </summary>
    public class PrintQueueMonitor : IDisposable
    {
        #region Constants

        /// <summary>
        /// PRINTER_CHANGE_JOB: a job was added, set, deleted or written.
        /// </summary>
        private const int PRINTER_CHANGE_JOB = 0x0000FF00;

        #endregion

        #region Fields

        private readonly string m_PrinterName;
        private IntPtr m_PrinterHandle = IntPtr.Zero;
        private IntPtr m_ChangeHandle = IntPtr.Zero;
        /// <summary>
        /// Used only to carry the native change handle for the thread-pool wait. Its handle is
        /// replaced in the constructor.
        /// </summary>
        private readonly ManualResetEvent m_ChangeEvent = new ManualResetEvent(false);
        private RegisteredWaitHandle m_WaitHandle;

        #endregion

        /// <summary>
        /// Raised on a thread-pool thread, so handlers must marshal to the UI thread themselves.
        /// </summary>
        public event PrintJobStatusChanged OnJobStatusChange;

        /// <summary>
        /// Starts watching the queue of printer; a queue that cannot be opened is not watched.
        /// </summary>
        public PrintQueueMonitor(string printer)
        {
            m_PrinterName = printer;
            try
            {
                // On failure no change handle or wait is created, and the monitor never raises
                // OnJobStatusChange.
                if (!NativeMethods.OpenPrinter(m_PrinterName, out m_PrinterHandle, 0))
                {
                    return;
                }

                m_ChangeHandle = NativeMethods.FindFirstPrinterChangeNotification(m_PrinterHandle, PRINTER_CHANGE_JOB, 0, null);
                // Failure may be reported as zero or as INVALID_HANDLE_VALUE (-1), so both are
                // rejected. The printer handle stays open until Stop.
                if (m_ChangeHandle == IntPtr.Zero || m_ChangeHandle == new IntPtr(-1))
                {
                    return;
                }

                // ownsHandle is false, so disposing the event never closes the change handle; Stop
                // closes it with FindClosePrinterChangeNotification.
                m_ChangeEvent.SafeWaitHandle = new SafeWaitHandle(m_ChangeHandle, false);
                // An infinite timeout with executeOnlyOnce false runs the callback at every
                // signal, so timedOut is never true.
                m_WaitHandle = ThreadPool.RegisterWaitForSingleObject(m_ChangeEvent, PrinterNotifyWaitCallback, null, -1, false);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        #region Method

        /// <summary>
        /// Called on a pool thread each time the change notification is signalled.
        /// </summary>
        private void PrinterNotifyWaitCallback(object state, bool timedOut)
        {
            try
            {
                int change;
                IntPtr notifyInfo;
                // FindNextPrinterChangeNotification resets the signalled handle. Without this call
                // the wait would fire again at once. If it fails, nothing is raised.
                if (!NativeMethods.FindNextPrinterChangeNotification(m_ChangeHandle, out change, null, out notifyInfo))
                {
                    return;
                }

                if ((change & PRINTER_CHANGE_JOB) != 0 && OnJobStatusChange != null)
                {
                    // The snapshot is read only when there is a subscriber. An exception from a
                    // handler or from GetJobs is logged here and does not stop later callbacks.
                    OnJobStatusChange(m_PrinterName, new PrintJobChangeEventArgs(GetJobs()));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// The jobs now in the queue.
        /// </summary>
        private List<PrintJobSpooler> GetJobs()
        {
            List<PrintJobSpooler> jobs = new List<PrintJobSpooler>();
            // System.Printing opens the queue separately from the native handle. A queue removed
            // in the meantime throws, and the callback logs it.
            using (LocalPrintServer server = new LocalPrintServer())
            using (PrintQueue queue = server.GetPrintQueue(m_PrinterName))
            {
                foreach (PrintSystemJobInfo job in queue.GetPrintJobInfoCollection())
                {
                    jobs.Add(new PrintJobSpooler()
                    {
                        ID = job.JobIdentifier,
                        Name = job.Name,
                        Status = job.JobStatus.ToString(),
                        Submitted = job.TimeJobSubmitted,
                        Port = queue.QueuePort.Name,
                        PrintName = m_PrinterName,
                        NumberOfJob = queue.NumberOfJobs,
                        NumberOfPage = job.NumberOfPages,
                        NumberOfPagePrinted = job.NumberOfPagesPrinted,
                        Owner = job.Submitter,
                        Size = job.JobSize
                    });
                }
            }
            return jobs;
        }

        /// <summary>
        /// Stops watching: no event is raised after this.
        /// </summary>
        public void Stop()
        {
            // The wait is unregistered before the change handle is closed, so no new wait starts
            // on a closed handle.
            if (m_WaitHandle != null)
            {
                m_WaitHandle.Unregister(m_ChangeEvent);
                m_WaitHandle = null;
            }

            // Handles are zeroed after closing, so Stop can be called again and Dispose can follow
            // Stop.
            if (m_ChangeHandle != IntPtr.Zero && m_ChangeHandle != new IntPtr(-1))
            {
                NativeMethods.FindClosePrinterChangeNotification(m_ChangeHandle);
                m_ChangeHandle = IntPtr.Zero;
            }

            if (m_PrinterHandle != IntPtr.Zero)
            {
                NativeMethods.ClosePrinter(m_PrinterHandle);
                m_PrinterHandle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Stop();
            m_ChangeEvent.Dispose();
        }

        #endregion
    }
}
