/*
 * Wraps a notice with a read flag guarded by a lock, and gives it an identity of ID plus update
 * time that is used for equality and hashing.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    public class ImportantNoticeInfo
    {
        public ImportantNotice Notice { set; get; } = new ImportantNotice();

        private bool bread = false;

        public bool bRead
        {
            get
            {
                lock (breadlock)
                {
                    return bread;
                }
            }

            // Only Read and UnRead change the flag.
            private set
            {
                lock (breadlock)
                {
                    bread = value;
                }
            }
        }

        private object breadlock = new object();
        public void Read()
        {
            this.bRead = true;
        }

        public void UnRead()
        {
            this.bRead = false;
        }

        public bool IsHit(string SerialNo)
        {
            return Notice.IsHit(SerialNo);
        }

        /// <summary>
        /// Orders by enum value, so A sorts before B, C and NONE. A null entry sorts before any
        /// non-null one.
        /// </summary>
        public static int CompareImportanceAsc(ImportantNoticeInfo a, ImportantNoticeInfo b)
        {
            if (null == a)
            {
                if (null == b)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (null == b)
                    return 1;
                else
                    return a.Notice.NoticeImportance.CompareTo(b.Notice.NoticeImportance);
            }
        }

        /// <summary>
        /// Two entries are equal when their notice IDs and update times match, and the read flag is
        /// ignored. A notice reissued with a new update time therefore counts as a different
        /// notice.
        /// </summary>
        public override bool Equals(object obj)
        {
            ImportantNoticeInfo Compareobj = this;
            ImportantNoticeInfo targetobj = obj as ImportantNoticeInfo;
            if (null == targetobj)
            {
                return false;
            }

            if (Compareobj.Notice.ID == targetobj.Notice.ID)
            {
                if (Compareobj.Notice.UpdateDateTime == targetobj.Notice.UpdateDateTime)
                {
                    return true;
                }
            }
            return false;

        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal entries hash alike.
            return this.Notice.ID.GetHashCode() ^ this.Notice.UpdateDateTime.GetHashCode();
        }
    }
}
