/*
 * Captures the highest-priority unread important-notice level for one refresh, together with the
 * level from the previous refresh. From the two it detects the moment when unread notices first
 * appear.
 */
using System.Collections.Generic;
using DocumentDevicePortalLibrary.Model.ImportantNotice;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class ImportantNoticeNotify
    {
        public bool IsNotifyOn
        {
            get
            {
                return (this.Importance != ImportantNotice.ImportantNotice.IMPORTANCE.NONE);
            }
        }

        public ImportantNotice.ImportantNotice.IMPORTANCE Importance { get; private set; } = ImportantNotice.ImportantNotice.IMPORTANCE.NONE;
        public ImportantNotice.ImportantNotice.IMPORTANCE PreviousImportance { get; private set; } = ImportantNotice.ImportantNotice.IMPORTANCE.NONE;



        /// <summary>
        /// Without a previous notifier and with bLocalFlag set, the current level is treated as
        /// already notified, so the first instance reports no change. Without the flag, the
        /// previous level stays NONE.
        /// </summary>
        public ImportantNoticeNotify(List<ImportantNoticeInfo> InputList, ImportantNoticeNotify Previous)
        {
            if (Previous != null)
            {
                this.PreviousImportance = Previous.Importance;
            }
            else if (ImportantNoticeList.bLocalFlag)
            {
                //初回は現時点の状態を通知を出したのとみなして前回スタンプに入れる
                this.PreviousImportance = ImportantNoticeList.GetNotReadItemImportance(InputList);
            }

            // With no unread notice, Importance stays NONE and IsNotifyOn is false.
            if (ImportantNoticeList.HasNotReadInfo(InputList))
            {
                this.Importance = ImportantNoticeList.GetNotReadItemImportance(InputList);
            }
        }

        public bool IsChangedToNotRead()
        {
            bool Result = (this.PreviousImportance == ImportantNotice.ImportantNotice.IMPORTANCE.NONE) && (this.Importance != ImportantNotice.ImportantNotice.IMPORTANCE.NONE);
            // Importance is fixed after construction, so after this update further calls on the
            // same instance return false.
            this.PreviousImportance = this.Importance;

            return Result;
        }
    }
}
