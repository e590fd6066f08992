/*
 * Implements the shared logger interface on top of System.Diagnostics.Trace. The constructor logs
 * a boot line with assembly, runtime and OS versions. When running under the short exe name, it
 * first registers a CustomTraceListener so trace output reaches a CSV log file. Each Write method
 * formats the message and prefixes the calling method's location and the event type name before
 * handing it to Trace, falling back to the raw text if that fails. Two helpers format dates for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;

namespace PrintScanHub.Common.Log
{
    internal class FileLogger : DocumentDevicePortalLibrary.Common.ILogger
    {
        public FileLogger()
        {
            try
            {
                var outputMessage = new StringBuilder();

                //バージョン出力
                var oAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                var assemblyName = new System.Reflection.AssemblyName(oAssembly.FullName);
                outputMessage.AppendLine(string.Format(Constants.LOG_FORMAT_BOOT_VERSION, assemblyName.Name, assemblyName.Version,
                    Environment.Version));

                //実行環境出力
                var os = System.Environment.OSVersion;
                outputMessage.AppendLine(string.Format(Constants.LOG_FORMAT_OS_VERSION, os.VersionString, os.ServicePack,
                    System.Environment.Version));

                //Log Write to File

                if (App.isExeShortName)
                {
                    string str = AppDataPath.GetBasePath("");
                    // The listener path is the app base path with the short exe name swapped for
                    // the long one, plus Log\Log.csv; when isExeShortName is false no listener is
                    // added here.
                    str = str.Replace(App.ExeShortName, App.ExeLongName) + "\\Log\\Log.csv";
                    Trace.Listeners.Add(new CustomTraceListener(str));
                }

                var textBootLog = Constants.LOG_BOOT + Constants.LOG_SPACE + TraceEventType.Information + Constants.LOG_SPACE + outputMessage;
                Trace.TraceInformation(textBootLog);
            }
            catch (Exception ex)
            {
                DocumentDevicePortalLibrary.Common.Logger.WriteError(ex);
            }
        }

        public static IEnumerable<IPAddress> GetIpAddress()
        {
            IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
            // Loopback addresses are dropped, and ToList materializes the result, so DNS is
            // queried once per call rather than once per enumeration.
            return hostEntry.AddressList.Where(ip => !IPAddress.IsLoopback(ip)).ToList();
        }

        public void WriteInfo(string str, params object[] args)
        {
            try
            {
                // str is a composite format string. If it does not match args, or GetCurrentMethod
                // fails, the catch traces str unformatted and without a location.
                string msg = string.Format(str, args);
                string message = string.Format(Constants.LOG_FORMAT_MSG, msg);
                string outputMessage = GetCurrentMethod() + Constants.LOG_SPACE + TraceEventType.Information + Constants.LOG_SPACE + message;
                Trace.TraceInformation(outputMessage);


            }
            catch
            {
                Trace.TraceInformation(str);
            }
        }

        public void WriteWarning(string str, params object[] args)
        {
            try
            {
                string msg = string.Format(str, args);
                string message = string.Format(Constants.LOG_FORMAT_MSG, msg);
                string outputMessage = GetCurrentMethod() + Constants.LOG_SPACE + TraceEventType.Warning + Constants.LOG_SPACE + message;
                Trace.TraceWarning(outputMessage);


            }
            catch
            {
                Trace.TraceWarning(str);
            }
        }

        public void WriteError(string str, params object[] args)
        {
            try
            {
                string msg = string.Format(str, args);
                string message = string.Format(Constants.LOG_FORMAT_MSG, msg);

                string outputMessage = GetCurrentMethod() + Constants.LOG_SPACE + TraceEventType.Error + Constants.LOG_SPACE + message;
                Trace.TraceError(outputMessage);

            }
            catch
            {
                Trace.TraceError(str);
            }
        }

        public void WriteVerbose(string str, params object[] args)
        {
            try
            {
                string msg = string.Format(str, args);
                string message = string.Format(Constants.LOG_FORMAT_MSG, msg);
                // The Verbose name embedded here is what CustomTraceListener matches to treat this
                // Error-level call as Verbose when filtering.
                string outputMessage = GetCurrentMethod() + Constants.LOG_SPACE + TraceEventType.Verbose + Constants.LOG_SPACE + message;
                Trace.TraceError(outputMessage);

            }
            catch
            {
                Trace.TraceError(str);
            }
        }

        public void WriteError(Exception ex)
        {
            try
            {
                var trace = new StackTrace(ex, true);
                // The last frame of the exception's trace is the outermost method it passed
                // through before being caught. An empty trace falls back to frame 0, and any
                // failure in this block drops the entry silently.
                int frame = trace.FrameCount > 0 ? trace.FrameCount - 1 : 0;
                var frameStack = trace.GetFrame(frame);
                var method = frameStack.GetMethod();
                string strErrorPoint = string.Format(Constants.LOG_FORMAT_METHOD, method.DeclaringType.FullName, method.Name, frameStack.GetFileLineNumber());

                string outputMessage = strErrorPoint + Constants.LOG_SPACE + TraceEventType.Error +
                                   Constants.LOG_SPACE + string.Format(Constants.LOG_FORMAT_MSG, ex.Message);
                Trace.TraceError(outputMessage);


            }
            catch
            {
            }
        }

        private string GetCurrentMethod()
        {
            var st = new StackTrace(true);

            //get calling method name
            var sf = st.GetFrame(3);
            var method = sf.GetMethod();

            // Line numbers come from the file-info stack trace and are 0 when no symbol file is
            // available.
            var res = string.Format(Constants.LOG_FORMAT_METHOD, method.DeclaringType.FullName, method.Name, sf.GetFileLineNumber());
            return res;
        }

        /// <summary>
        /// 最終更新日時などの文字を整形する
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetDateTimeFormat(string value)
        {
            DateTime input = DateTime.Now;
            DateTime.TryParse(value, out input);
            // Output is the culture's short date followed by a 24-hour time, so a parsed 14:05:09
            // ends in 14:05.
            return string.Format("{0} {1}", input.ToShortDateString(), input.ToString("HH:mm"));
        }

        /// <summary>
        /// ジョブ見れるやつで日時を整形する
        /// </summary>
        public string GetJobDateTimeFormat(DateTime date)
        {
            // Same layout as GetDateTimeFormat but with seconds, so 14:05:09 stays 14:05:09.
            return string.Format("{0} {1}", date.ToShortDateString(), date.ToString("HH:mm:ss"));
        }
    }
}
