using System;

namespace DocumentDevicePortalLibrary.Common
{
    /// <summary>
    /// Static front of the application's ILogger. The application hands its logger over
    /// through Instance at start; until then every call is dropped.
    /// </summary>
    public static class Logger
    {
        #region Properties

        /// <summary>
        /// The logger that every call is handed to.
        /// </summary>
        public static ILogger Instance { get; set; }

        #endregion

        #region Methods

        public static void WriteInfo(string str, params object[] args)
        {
            if (Instance != null)
            {
                Instance.WriteInfo(str, args);
            }
        }

        public static void WriteWarning(string str, params object[] args)
        {
            if (Instance != null)
            {
                Instance.WriteWarning(str, args);
            }
        }

        public static void WriteError(string str, params object[] args)
        {
            if (Instance != null)
            {
                Instance.WriteError(str, args);
            }
        }

        public static void WriteError(Exception ex)
        {
            if (Instance != null)
            {
                Instance.WriteError(ex);
            }
        }

        /// <summary>
        /// The job time as the logger formats it; the current culture's short form without one.
        /// </summary>
        public static string GetJobDateTimeFormat(DateTime date)
        {
            if (Instance != null)
            {
                return Instance.GetJobDateTimeFormat(date);
            }
            return date.ToString("g");
        }

        #endregion
    }
}
