/*
 * Keeps the notices for each production code, refreshes them from a provider, and persists them
 * through a local data store. Update fetches into a fresh dictionary, optionally narrows it to the
 * notices that hit known serial numbers, then swaps it in. During the swap, notices already known
 * by ID and update time are carried over so they keep their read state. Reading notices marks
 * matching IDs across all codes, saves the data and raises the shared static event. Dictionary
 * swaps, lookups and read marking all go through one lock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using DocumentDevicePortalLibrary.Common;
using System.Linq;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    public class ImportantNoticeList
    {
        private IImportantNoticeProvider ImportantNoticeProvider = null;
        private IImportantNoticeLoalData ImportantNoticeLoalData = null;
        public delegate void EventNotifyChange(object sender, EventArgs e);
        public static event EventNotifyChange EventNotifyStatusChanged;
        /// <summary>
        /// Shared by all instances: set by the constructor that loads saved data, and cleared at
        /// the end of every Update.
        /// </summary>
        public static bool bLocalFlag = false;

        /// <summary>
        /// Keyed by production code. Update replaces this whole dictionary, and the previous one is
        /// then cleared.
        /// </summary>
        protected Dictionary<string, List<ImportantNoticeInfo>>
            NoticeDictionary = new Dictionary<string, List<ImportantNoticeInfo>>();

        private object LockObj = new object();

        public ImportantNoticeList(Dictionary<string, List<ImportantNoticeInfo>>
            BeforeDictionary, IImportantNoticeProvider InputProvider)
        {
            // Adopts the caller's dictionary itself rather than a copy, so the caller's object is
            // emptied once a later update swaps in new data.
            this.NoticeDictionary = BeforeDictionary;
            this.ImportantNoticeProvider = InputProvider;
        }

        public ImportantNoticeList(IImportantNoticeProvider InputProvider, IImportantNoticeLoalData InputLoalData, bool bAutoUpdate)
        {
            this.ImportantNoticeProvider = InputProvider;
            this.ImportantNoticeLoalData = InputLoalData;
            if (bAutoUpdate)
            {
                bLocalFlag = true;
                var datalist = this.ImportantNoticeLoalData.GetImportantNoticeData();
                if (null != datalist)
                {
                    foreach(ImportantSettingData item in datalist)
                    {
                        // Only the first saved entry for each production code is kept; later
                        // duplicates are ignored.
                        if(!this.NoticeDictionary.ContainsKey(item.ProductionCode))
                        {
                            this.NoticeDictionary.Add(item.ProductionCode, item.NoticeInfo);
                        }
                    }
                }
            }
            else
            {
                // Without auto-update, stored data is discarded and the list starts empty.
                this.ImportantNoticeLoalData.Delete();
            }
        }

        public static bool IsEventHandlerRegistered()
        {
            if (null != EventNotifyStatusChanged)
            {
                // A non-null event always has at least one handler, so this reports whether anyone
                // has subscribed.
                if (EventNotifyStatusChanged.GetInvocationList().Count() >= 1)
                {
                    return true;
                }
            }
            return false;
        }

        public async Task Update(bool bManual, List<string> ProductionCodeList, CancellationToken CancellationToken, List<DocumentDevicePortalLibrary.Common.IdentificationInfo> IdentifcationList = null)
        {
            try
            {
                Logger.WriteInfo("Update ImportantNoticeList");

                bool bret = false;
                Dictionary<string, List<ImportantNoticeInfo>>
                    NoticeDictNewest = new Dictionary<string, List<ImportantNoticeInfo>>();

                if (!CancellationToken.IsCancellationRequested)
                {
                    // The provider call runs on the thread pool with the empty dictionary to fill.
                    // Its return value decides whether the result is used at all.
                    await Task.Run(() =>
                    {
                        bret = this.ImportantNoticeProvider.Get(ProductionCodeList, NoticeDictNewest, CancellationToken);
                    });
                }

                // Cancellation is checked again after the fetch, so a cancelled or failed fetch
                // leaves the current notices and stored data untouched.
                if ((!CancellationToken.IsCancellationRequested) && bret)
                {
                    if(null != IdentifcationList)
                    {
                        if(IdentifcationList.Count() != 0)
                        {
                            NoticeDictNewest = FilterNoticeDict(NoticeDictNewest, IdentifcationList);
                        }
                    }

                    // The merge comes before persisting, so the saved data reflects the
                    // carried-over read flags.
                    UpdateNoticeDictionrary(bManual, NoticeDictNewest);
                    this.ImportantNoticeLoalData.SetNoticeDictionary(this.NoticeDictionary);
                    this.ImportantNoticeLoalData.Save();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                // Errors from automatic updates are only logged; a manual update rethrows so the
                // caller sees the failure.
                if (bManual)
                {
                    throw;
                }
            }
            finally
            {
                // This runs on every exit, including cancellation and errors, so subscribers are
                // always told the update has ended.
                ImportantNoticeList.bLocalFlag = false;

                ImportantNoticeList.EventNotifyStatusChanged?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Keeps only the production codes that have at least one identification, and for each one
        /// keeps the notices whose ranges hit that identification's serial. Identifications are
        /// tried in order; each result overwrites the last, and the loop stops at the first
        /// non-empty one. For example, if serial S1 hits nothing and S2 hits two notices, the code
        /// maps to those two. If none hit, the code maps to an empty list.
        /// </summary>
        private Dictionary<string, List<ImportantNoticeInfo>> FilterNoticeDict(Dictionary<string, List<ImportantNoticeInfo>> NoticeDictNewest, List<DocumentDevicePortalLibrary.Common.IdentificationInfo> IdentifcationList)
        {
            var retdict = new Dictionary<string, List<ImportantNoticeInfo>>();
            foreach(KeyValuePair<string, List<ImportantNoticeInfo>> pair in NoticeDictNewest)
            {
                var matchingIdentifications = IdentifcationList.Where(x => (x.ProductionCode == pair.Key));
                if (null != matchingIdentifications)
                {
                    if (matchingIdentifications.Count() != 0)
                    {
                        foreach (var identify in matchingIdentifications)
                        {
                            var retlist = NoticeDictNewest[pair.Key].FindAll(x => x.IsHit(identify.SerialNo));
                            if (null != retlist)
                            {
                                if(retdict.ContainsKey(identify.ProductionCode))
                                {
                                    retdict[identify.ProductionCode] = retlist;
                                }
                                else
                                {
                                    retdict.Add(identify.ProductionCode, retlist);
                                }
  
                                if (retlist.Count() != 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return retdict;
        }

        private void UpdateNoticeDictionrary(bool bManual, Dictionary<string, List<ImportantNoticeInfo>> NewsetDict)
        {
            // The lock covers the whole swap and merge, so readers never see a half-merged
            // dictionary. The fetch itself runs outside the lock.
            lock(LockObj)
            {
                // An empty or null result keeps the current notices, so an empty fetch does not
                // wipe known data.
                if ((null == NewsetDict) || (NewsetDict.Count() == 0))
                {
                    return;
                }

                var BeforeDict = this.NoticeDictionary;
                this.NoticeDictionary = NewsetDict;
                if (BeforeDict.Count() != 0)
                {
                    foreach (KeyValuePair<string, List<ImportantNoticeInfo>> pair in this.NoticeDictionary)
                    {
                        if (BeforeDict.ContainsKey(pair.Key))
                        {
                            List<ImportantNoticeInfo> targetlist = this.NoticeDictionary[pair.Key];
                            List<ImportantNoticeInfo> BeforeList = BeforeDict[pair.Key];
                            // The loop walks an array copy because the list is changed inside it.
                            // Each replaced notice is removed and re-added, so carried-over
                            // notices move to the end of the list.
                            var InfoArray = targetlist.ToArray();
                            for (int i = 0; i < InfoArray.Length; i++)
                            {
                                var info = InfoArray[i];
                                // An earlier notice with the same ID and update time replaces the
                                // new object, keeping its read flag. A manual update resets that
                                // flag to unread.
                                var knownInfo = BeforeList.Find(x => x.Equals(info));
                                if (knownInfo != null)
                                {
                                    targetlist.Remove(info);
                                    if (bManual)
                                    {
                                        knownInfo.UnRead();
                                    }
                                    targetlist.Add(knownInfo);
                                }
                            }
                        }
                    }
                }
                // Clears the old dictionary object itself, which matters to anyone still holding a
                // reference to it.
                BeforeDict.Clear();
            }
        }

        public List<string> GetProductionCode()
        {
            lock (LockObj)
            {
                // Returns a copy of the keys, so callers can iterate it while an update swaps the
                // dictionary.
                return new List<string>(NoticeDictionary.Keys);
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy. The result is null for an unknown code, and
        /// also when the lookup throws, as it does for a null code.
        /// </summary>
        public List<ImportantNoticeInfo> GetImportantNoticeInfo(string ProductionCode)
        {
            try
            {
                lock (LockObj)
                {
                    if (NoticeDictionary.ContainsKey(ProductionCode))
                    {
                        return NoticeDictionary[ProductionCode];
                    }
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        public void ReadImportantNotice(string ProductionCode, List<ImportantNoticeInfo> Targetlist)
        {
            lock (LockObj)
            {
                // Each given notice is marked read, and so is every stored notice with the same ID
                // under any production code. This matching uses the ID only, not the update time.
                foreach (var notice in Targetlist)
                {
                    notice.Read();
                    foreach (KeyValuePair<string, List<ImportantNoticeInfo>> pair in this.NoticeDictionary)
                    {
                        var list = NoticeDictionary[pair.Key];

                        foreach (ImportantNoticeInfo info in list)
                        {
                            if (notice.Notice.ID.Equals(info.Notice.ID))
                            {
                                info.Read();
                            }
                        }
                    }
                }
                // The data is saved and the event is raised while the lock is still held, so
                // handlers run inside it.
                ImportantNoticeLoalData.SetNoticeDictionary(this.NoticeDictionary);
                ImportantNoticeLoalData.Save();

                EventNotifyStatusChanged?.Invoke(null, null);
            }
        }

        public static bool HasNotReadInfo(List<ImportantNoticeInfo> InputList)
        {
            if (null != InputList)
            {
                // A null list has no unread notices.
                return InputList.Exists(x => (false == x.bRead));
            }
            return false;
        }

        public static ImportantNotice.IMPORTANCE GetNotReadItemImportance(List<ImportantNoticeInfo> InputList)
        {
            if (null != InputList)
            {
                // FindAll returns a new list, so sorting it leaves the caller's order unchanged.
                var UnReadList = InputList.FindAll(x => false == x.bRead);

                if (UnReadList.Count() > 0)
                {
                    // After the ascending sort, the first entry has the lowest enum value. For
                    // example, unread C and A yield A; with nothing unread, the result is NONE.
                    UnReadList.Sort(ImportantNoticeInfo.CompareImportanceAsc);

                    return UnReadList[0].Notice.NoticeImportance;
                }
            }
            return ImportantNotice.IMPORTANCE.NONE;
        }

    }
}
