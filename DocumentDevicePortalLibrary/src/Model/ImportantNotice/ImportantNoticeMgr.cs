/*
 * Runs the important-notice refresh as a named background task. First it refreshes every device's
 * identification, then it merges the devices' production codes with those already in the notice
 * list. Finally it asks the notice list to update for that merged set. Cancellation is checked
 * between the steps, and the method returns quietly, without throwing, when it is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    /// <summary>
    /// ImportantNotice のタスクを実行する
    /// </summary>
    public class ImportantNoticeMgr : TaskRunningManager
    {
        public ImportantNoticeList NoticeList { get; private set; }

        /// <summary>
        /// INList may be null, in which case each run still refreshes identifications but skips the
        /// notice update.
        /// </summary>
        public ImportantNoticeMgr(ImportantNoticeList INList)
              : base("ImportantNotice")
        {
            this.NoticeList = INList;
        }


        /// <summary>
        /// 更新処理を実施
        /// </summary>
        protected override async Task RunUpdateTask(bool bManual, CancellationToken cancellationToken, object InputParameter)
        {
            await UpdateImportantNoticeInfo(bManual, cancellationToken, InputParameter);
        }

        private async Task UpdateImportantNoticeInfo(bool bManual, CancellationToken cancellationToken, object InputParameter)
        {
            // InputParameter must be the DeviceList to work on. Anything else, including null,
            // throws ArgumentException.
            var DeviceList = InputParameter as DeviceList;
            if (DeviceList == null)
            {
                throw new ArgumentException("Parameter must be DeviceList.", "InputParameter");
            }

            if (cancellationToken.IsCancellationRequested)
            {
                Logger.WriteInfo("Cancel UpdateImportantNoticeInfo");
                return;
            }

            // Runs before the production codes are collected, so the codes reflect the
            // identification just read from the devices.
            await DeviceList.UpdateAllDeviceIdentification();

            if (cancellationToken.IsCancellationRequested)
            {
                Logger.WriteInfo("Cancel UpdateImportantNoticeInfo");
                return;
            }


            //GetImportantNotice
            if (this.NoticeList != null)
            {
                var Prodlist = new List<string>();
                GetProductionCodeList(DeviceList, Prodlist);

                // bManual and the cancellation token are passed on unchanged, along with the
                // devices' identification data.
                await NoticeList.Update(bManual, Prodlist, cancellationToken, DeviceList.GetIdentification());
            }

            if (cancellationToken.IsCancellationRequested)
            {
                Logger.WriteInfo("Cancel UpdateImportantNoticeInfo");
                return;
            }
        }

        private void GetProductionCodeList(DeviceList DeviceList, List<string> PCodeResult)
        {
            var listPCodeDevice = DeviceList.GetProductionCode();
            var listPCodeIN = NoticeList.GetProductionCode();

            // Union drops duplicates and keeps first-seen order. For example, device codes A, B
            // and notice codes B, C give A, B, C.
            PCodeResult.AddRange(listPCodeDevice.Union(listPCodeIN));
        }
    }
}
