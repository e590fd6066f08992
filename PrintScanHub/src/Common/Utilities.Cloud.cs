using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using PrintScanHub.Enum;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Helpers of the cloud access: error codes and texts, sorting of listings, download file names.
    /// </summary>
    public static partial class Utilities
    {
        #region Cloud errors

        /// <summary>
        /// The error code of a failed cloud call. A JSON body with a faultstring gives
        /// ERRORS_FROM_SERVICE with the faultstring as the message; no network gives NETWORK_ERROR;
        /// anything else OTHER.
        /// </summary>
        public static LIEA_ERROR_CODE GetLeiaErrorCode<T>(CloudResult<T> cloudResult, out string message)
        {
            message = string.Empty;
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return LIEA_ERROR_CODE.NETWORK_ERROR;
            }
            if (cloudResult.Response == null || cloudResult.Response.HttpResponse == null)
            {
                return LIEA_ERROR_CODE.OTHER;
            }
            var content = cloudResult.Response.HttpResponse.Content;
            if (content.Headers.ContentType == null || !content.Headers.ContentType.ToString().Contains(Constants.APP_JSON))
            {
                return LIEA_ERROR_CODE.OTHER;
            }
            return GetLeiaErrorCode(content.ReadAsStringAsync().Result, out message);
        }

        /// <summary>
        /// The error code of a failed upload or listing request: no answer gives NETWORK_ERROR, an
        /// answer is read as in GetLeiaErrorCode of a CloudResult.
        /// </summary>
        public static LIEA_ERROR_CODE GetLeiaErrorCode(WebException webException, out string message)
        {
            message = string.Empty;
            if (webException.Response == null || !NetworkInterface.GetIsNetworkAvailable())
            {
                return LIEA_ERROR_CODE.NETWORK_ERROR;
            }
            if (webException.Response.ContentType == null || !webException.Response.ContentType.Contains(Constants.APP_JSON))
            {
                return LIEA_ERROR_CODE.OTHER;
            }
            using (StreamReader reader = new StreamReader(webException.Response.GetResponseStream()))
            {
                return GetLeiaErrorCode(reader.ReadToEnd(), out message);
            }
        }

        private static LIEA_ERROR_CODE GetLeiaErrorCode(string jsonString, out string message)
        {
            message = string.Empty;
            try
            {
                DocHubError error = JsonParser.Parse<DocHubError>(jsonString);
                if (!string.IsNullOrEmpty(error.faultstring))
                {
                    message = error.faultstring;
                    return LIEA_ERROR_CODE.ERRORS_FROM_SERVICE;
                }
            }
            catch (Exception ex)
            {
                DocumentDevicePortalLibrary.Common.Logger.WriteError(ex);
            }
            return LIEA_ERROR_CODE.OTHER;
        }

        /// <summary>
        /// The text shown for an error code; the server's own text where it gave one. Success and
        /// cancels give an empty text.
        /// </summary>
        public static string CreateLeiaErrorContent(LIEA_ERROR_CODE errorCode, string errorMessage)
        {
            switch (errorCode)
            {
                case LIEA_ERROR_CODE.NO_ERROR:
                case LIEA_ERROR_CODE.CANCEL:
                case LIEA_ERROR_CODE.CANCEL_DOWNLOAD:
                    return string.Empty;
                case LIEA_ERROR_CODE.NETWORK_DOWN:
                case LIEA_ERROR_CODE.NETWORK_ERROR:
                    return Properties.Resources.UID_NETWORK_ERROR;
                case LIEA_ERROR_CODE.DISK_FULL:
                    return Properties.Resources.MSG_INSUFFICIENT_DISK_SPACE;
                case LIEA_ERROR_CODE.UNAUTHORIZED_LOCAL:
                    return Properties.Resources.MSG_NOT_PERMISSION_SAVE;
                case LIEA_ERROR_CODE.REFRESH_TOKEN_FAILD:
                case LIEA_ERROR_CODE.TOKEN_EXPIRED:
                    return Properties.Resources.UID_LOGIN_USER_PASS_FAILD;
            }
            return string.IsNullOrEmpty(errorMessage) ? Properties.Resources.MSG_UNEXPECTED_ERROR : errorMessage;
        }

        #endregion

        #region Listings and downloads

        /// <summary>
        /// Sorts entries of a listing by name, type or update time (the server's ISO text sorts by
        /// time); other sort types sort by name.
        /// </summary>
        public static void SortData(ref List<Child> listData, SORT_TYPE type, bool isAsc)
        {
            Func<Child, string> key;
            switch (type)
            {
                case SORT_TYPE.TYPE:
                    key = o => o.Type;
                    break;
                case SORT_TYPE.LASTMODIFIED:
                    key = o => o.Updated;
                    break;
                default:
                    key = o => o.Name;
                    break;
            }
            listData = isAsc ? listData.OrderBy(key, StringComparer.OrdinalIgnoreCase).ToList()
                             : listData.OrderByDescending(key, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Gives fileName a " (n)" suffix before its extension while a file of that name is in the
        /// folder, so that a download does not overwrite an earlier one.
        /// </summary>
        public static void CreateDownloadFileName(ref string fileName, string path)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            string candidate = fileName;
            for (int i = 1; File.Exists(Path.Combine(path, candidate)); i++)
            {
                candidate = name + " (" + i + ")" + extension;
            }
            fileName = candidate;
        }

        /// <summary>
        /// The text with every non-ASCII character replaced by '?'.
        /// </summary>
        public static string ConvertStringToASCII(string value)
        {
            return Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(value));
        }

        #endregion
    }
}
