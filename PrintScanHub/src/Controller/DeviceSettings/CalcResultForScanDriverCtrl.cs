/*
 * Turns the program's command-line arguments into a null-separated reply string built from the
 * saved push-scan settings. GetInfoFromArgument joins the arguments and loads the settings through
 * PushScanSettingCtrl. It then hands both to GetResultValue, which matches the joined switches.
 * ExitCode is set to 0 when a reply is built, 1 when the switches match nothing, and 2 when an
 * exception is thrown.
 */
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;
using System;

namespace PrintScanHub.Controller.DeviceSettings
{
    public class CalcResultForScanDriverCtrl
    {
        public string GetInfoFromArgument(string[] arrArguments, ref int ExitCode)
        {
            try
            {
                if (arrArguments == null)
                {
                    return string.Empty;
                }

                var strConvert = string.Empty;
                // Arguments are joined with no separator, so {"/o", "/p"} and {"/O/P"} both end up
                // as "/O/P" once GetResultValue upper-cases them.
                foreach (var str in arrArguments)
                {
                    strConvert += str;
                }
                strConvert.Trim();
                Logger.WriteInfo(LogMessage.PUSH_SCAN_AGRUMENT, strConvert);

                var pushScanSettingCtrl = new PushScanSettingCtrl();
                var setting = pushScanSettingCtrl.GetSettingFromFileConfig();

                var defaultFolder = setting.DefaultScanFolder;
                // A true ActionAfterScan maps to the word "Viewer" and a false one to "Explorer";
                // this word is the value that /O reports.
                var outPathViewerOrExplorer = (setting.ActionAfterScan) ? "Viewer" : "Explorer";
                Logger.WriteInfo(LogMessage.PUSH_SCAN_GET_SETTINGS, outPathViewerOrExplorer);
                var result = GetResultValue(strConvert, outPathViewerOrExplorer, defaultFolder);
                Logger.WriteInfo(LogMessage.PUSH_SCAN_AGRUMENT_RESULT, result);
                // An empty reply means the switches were not recognised, and that is reported as
                // exit code 1.
                ExitCode = (result == String.Empty) ? 1 : 0;
                return result;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                ExitCode = 2;
                return string.Empty;
            }
        }

        private string GetResultValue(string param, string selViewerOrExplorer, string pathOutput)
        {
            if(param == null)
            {
                return string.Empty;
            }
            // Fields are separated by one null character and the reply ends with two. For example,
            // "/P/O" with folder X and action Viewer gives "X\0Viewer\0\0".
            const string format1 = "{0}\0\0";
            const string format2 = "{0}\0{1}\0\0";

            // Only these four exact strings match, and the order of fields follows the order of
            // the switches. Anything else, such as "/O /P" with a space, falls through to the
            // empty result.
            switch (param.ToUpperInvariant())
            {
                case "/O":
                    return string.Format(format1, selViewerOrExplorer);
                case "/P":
                    return string.Format(format1, pathOutput);
                case "/O/P":
                    return string.Format(format2, selViewerOrExplorer, pathOutput);
                case "/P/O":
                    return string.Format(format2, pathOutput, selViewerOrExplorer);
                default:
                    break;
            }

            return String.Empty;
        }
    }
}
