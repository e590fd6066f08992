using System.Globalization;

namespace PrintScanHub.Common
{
    /// <summary>
    /// The language and location the program reports to its servers, taken from the user's UI
    /// culture when first asked for.
    /// </summary>
    public class CultureService
    {
        private static CultureService m_Current;

        /// <summary>
        /// The one instance.
        /// </summary>
        public static CultureService Current
        {
            get
            {
                if (m_Current == null)
                {
                    m_Current = new CultureService(CultureInfo.CurrentUICulture);
                }
                return m_Current;
            }
        }

        /// <summary>
        /// Culture name, for example "en-US".
        /// </summary>
        public string Culture { get; private set; }

        /// <summary>
        /// Two-letter language, for example "zh".
        /// </summary>
        public string Language { get; private set; }

        /// <summary>
        /// Language with its location, for example "zh-CN".
        /// </summary>
        public string LangLocation { get; private set; }

        /// <summary>
        /// Two-letter region, for example "US".
        /// </summary>
        public string Location { get; private set; }

        private CultureService(CultureInfo culture)
        {
            Culture = culture.Name;
            Language = culture.TwoLetterISOLanguageName;
            LangLocation = culture.Name;
            Location = RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}
