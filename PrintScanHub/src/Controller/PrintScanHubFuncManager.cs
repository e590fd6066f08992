/*
 * Builds the important-notice objects at construction from package variable points. The feature
 * flag is read first, then the distribution server URL. Only when both reads succeed is the
 * provider configured with that URL and a UI language and then wrapped in the notice list that the
 * manager holds. Otherwise both the provider and the manager stay null.
 */
using DocumentDevicePortalLibrary.Model.ImportantNotice;
using PrintScanHub.Common;
using PrintScanHub.Controller.ImportantNotice;
using PrintScanHub.Properties;
using System;

namespace PrintScanHub.Controller
{
    public class PrintScanHubFuncManager
    {
        private string ServerURL { get; set; }
        /// <summary>
        /// important notice provider
        /// </summary>
        public IImportantNoticeProvider importantNoticeProvider { get; set; }
        /// <summary>
        /// check if importantNoticeMgr is null, return true or false;
        /// </summary>
        public bool bValidImportantNotice
        {
            get
            {
                // This is false whenever the feature flag was off or the URL read failed, since
                // the manager is assigned only after both checks pass.
                if (importantNoticeMgr != null) { return true; }
                return false;
            }
        }
        /// <summary>
        /// important notice manager
        /// </summary>
        public ImportantNoticeMgr importantNoticeMgr { get; set; }

        public PrintScanHubFuncManager()
        {
            Initialize();
        }

        private void Initialize()
        {
            CreateImportantNoticeRelatedInstances();
        }

        //create important notice related instances
        private void CreateImportantNoticeRelatedInstances()
        {
            string strValue = string.Empty;
            string bValue = string.Empty;
            VariablePointForPackage.GetValue("VP_ImportantNoticeFeature", ref bValue, null);
            // Convert.ToString(true) yields "True", so the match is case-sensitive: a stored
            // "true" leaves the feature disabled.
            if (bValue == Convert.ToString(true))
            {
                var ret = VariablePointForPackage.GetValue("VP_ImportantNoticeDistributionServerURL", ref strValue, null);
                //get server value from variable point firstly
                if ((ret == VariablePointForPackage.ERROR_STATE.NONE))
                {
                    ServerURL = strValue;
                    importantNoticeProvider = new ImportantNoticeProvider();
                    string strLang = CultureService.Current.Language;
                    // A language of "zh" with location "zh-HK" becomes "zh-TW". Location "zh-cn"
                    // keeps "zh" because the location is upper-cased before comparing.
                    if (strLang.Equals("zh")&&!CultureService.Current.LangLocation.ToUpperInvariant().Equals("ZH-CN"))
                    {
                        strLang = "zh-TW";
                    }
                    importantNoticeProvider.UpdateInfoProvider(strValue,
                        "<FIRMWARE_PLATFORM_KEY>",
                        "<APP_ID>",
                        "<APP_VERSION_ID>",
                         string.Empty,
                        "NONE",
                        strLang
                        );

                    bool bIsAutoMonitorUpdateInfo = false;
                    // If the setting cannot be parsed, TryParse sets false, so auto monitoring
                    // stays off.
                    bool.TryParse(Settings.Default.IsAutoMonitorUpdateInfo, out bIsAutoMonitorUpdateInfo);
                    importantNoticeMgr = new ImportantNoticeMgr(new ImportantNoticeList(importantNoticeProvider, new ImportantNoticeLoalData(), bIsAutoMonitorUpdateInfo));
                }
            }
        }
    }

}
