using System.Threading;
using System.Threading.Tasks;

namespace DocumentDevicePortalLibrary.Common
{
    /// <summary>
    /// Runs one update task at a time. A caller that comes while a run is going waits for it
    /// and then runs its own; a manual run can be cancelled through Cancel.
    /// </summary>
    public abstract class TaskRunningManager
    {
        #region Fields

        private readonly SemaphoreSlim m_Lock = new SemaphoreSlim(1, 1);
        private CancellationTokenSource m_Cancel;
        private bool m_IsManualRunning;

        #endregion

        #region Properties

        public string Name { get; private set; }

        /// <summary>
        /// True while a manual update runs.
        /// </summary>
        public bool CanCancelManulUpdate
        {
            get
            {
                return m_IsManualRunning;
            }
        }

        #endregion

        protected TaskRunningManager(string name)
        {
            this.Name = name;
        }

        #region Methods

        protected abstract Task RunUpdateTask(bool bManual, CancellationToken cancellationToken, object InputParameter);

        public async Task Update(bool bManual, object InputParameter)
        {
            await m_Lock.WaitAsync();
            try
            {
                m_Cancel = new CancellationTokenSource();
                m_IsManualRunning = bManual;
                Logger.WriteInfo("Start update task {0}", this.Name);
                await RunUpdateTask(bManual, m_Cancel.Token, InputParameter);
            }
            finally
            {
                m_IsManualRunning = false;
                m_Lock.Release();
            }
        }

        public void Cancel()
        {
            var cancel = m_Cancel;
            if (cancel != null)
            {
                cancel.Cancel();
            }
        }

        #endregion
    }
}
