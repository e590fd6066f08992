using System;
using System.Configuration;
using System.Globalization;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Reads the appSettings of the program's app.config (PrintScanHub.dll.config beside the
    /// program).
    /// </summary>
    public class AppConfigAccess
    {
        private Configuration m_Configuration = ConfigurationManager.OpenExeConfiguration(typeof(AppConfigAccess).Assembly.Location);

        /// <summary>
        /// The value of key converted to T.
        /// </summary>
        public T GetAppConfigWithType<T>(string key)
        {
            string value = m_Configuration.AppSettings.Settings[key].Value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
