using PrintScanHub.Enum;
using System.Text;

namespace PrintScanHub.Common
{
    public static class RegionAndLanguageHelper
    {
        private enum GeoClass
        {
            /// <summary>
            /// Local values that are not used by the method below, which passes SYSGEOTYPE
            /// constants instead.
            /// </summary>
            Nation = 16,
            Region = 14
        }

        /// <summary>
        /// Get Current Location of Machine
        /// </summary>
        /// <returns></returns>
        public static string GetMachineCurrentLocation()
        {
            //Get Current Geo ID
            int geoID = NativeMethods.GetUserGeoID(SYSGEOTYPE.GEOCLASS_NATION);
            // get the lcid we want to use
            int geoLcid = NativeMethods.GetUserDefaultLCID();

            // The buffer capacity is passed as the size limit, so GetGeoInfo writes at most 100
            // characters.
            StringBuilder result = new StringBuilder(100);
            // The user default LCID is cast to short as the language id; the RFC 1766 tag of the
            // user's nation is returned, or an empty string if the call writes nothing.
            NativeMethods.GetGeoInfo(geoID, SYSGEOTYPE.GEO_RFC1766, result, result.Capacity, (short)geoLcid);

            //Trim white space
            return result.ToString().Trim();
        }
    }
}
