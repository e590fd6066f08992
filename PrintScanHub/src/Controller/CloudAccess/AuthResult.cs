/*
 * Turns the text of an OAuth token-endpoint reply into tokens, an error string or a login result
 * code. The reply is kept as given. Each public method parses it again with JavaScriptSerializer
 * into a flat string-to-string dictionary, so its values must be plain strings. GetToken yields a
 * CloudTokenInfo only when both tokens are present and non-empty. ValidateAccessToken first
 * searches the lower-cased raw text for the error key and only then reads parsed values.
 */
using DocumentDevicePortalLibrary.Model.CloudService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace PrintScanHub.Controller.CloudAccess
{
    class AuthResult
    {
        /// <summary>
        /// Raw reply text from the constructor; nothing changes it afterwards, so repeated calls
        /// all parse the same JSON.
        /// </summary>
        private string OAuthUrl { get; set; }

        public AuthResult(string OAuthResult)
        {
            OAuthUrl = OAuthResult;
        }

        public CloudTokenInfo GetToken()
        {
            Dictionary<string, string> resultString = new Dictionary<string, string>();
            resultString = deserializeJson(OAuthUrl);
            if (resultString != null)
            {
                // An absent token key reads as null, so a response without both keys returns null.
                string accessToken;
                string refreshToken;
                resultString.TryGetValue(Constants.AUTHORIZATION_JSON_ACCESSTOKEN, out accessToken);
                resultString.TryGetValue(Constants.AUTHORIZATION_JSON_REFRESHTOKEN, out refreshToken);
                // An empty-string token counts as missing too, so a reply with an access token and
                // an empty refresh token returns null.
                if (!String.IsNullOrEmpty(accessToken) && !String.IsNullOrEmpty(refreshToken))
                {
                    return new CloudTokenInfo(accessToken, refreshToken);
                }
            }
            return null;
        }

        public string GetError()
        {
            Dictionary<string, string> resultString = new Dictionary<string, string>();
            resultString = deserializeJson(OAuthUrl);
            if (resultString != null)
            {
                string errorMsg = (resultString["error"]);
                return errorMsg;
            }
            return null;
        }
        private Dictionary<string, string> deserializeJson(string json)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            Dictionary<string, string> resultString = js.Deserialize<Dictionary<string, string>>(json);
            return resultString;
        }

        public Enum.LIEA_LOGIN_ERROR_CODE ValidateAccessToken()
        {
            Dictionary<string, string> resultString = new Dictionary<string, string>();
            resultString = deserializeJson(OAuthUrl);

            DocumentDevicePortalLibrary.Common.Logger.WriteInfo("OAuthUrl length:{0}", OAuthUrl == null ? 0 : OAuthUrl.Length);

             // The test is a substring match on the whole lower-cased text, so the error key
             // appearing anywhere, even inside a value, takes this branch before the access-token
             // check is tried.
             if (OAuthUrl.ToLowerInvariant().Contains(Constants.ERROR_JSON_ERROR))
             {
                if (resultString != null)
                {
                    string errorMsg = (resultString[Constants.ERROR_JSON_ERROR]);
                    string errorMsgDescription = null;
                    resultString.TryGetValue(Constants.ERROR_JSON_ERROR_DESCRIPTION, out errorMsgDescription);
                    // Only two error cases get their own code: the settings value, or the
                    // server-error value in both the error and the description. Anything else,
                    // including a null parse result, falls to OTHER_ERROR.
                    if (errorMsg.Equals(Constants.VALUE_ERROR_SETTINGS))
                    {
                        return Enum.LIEA_LOGIN_ERROR_CODE.SETTINGS_ERROR;
                    }

                    if (errorMsg.Equals(Constants.VALUE_SERVER_ERROR) && String.Equals(errorMsgDescription, Constants.VALUE_SERVER_ERROR))
                    {
                        return Enum.LIEA_LOGIN_ERROR_CODE.LOGIN_AUTHEN_METHOD_CHANGED;
                    }
                }
                return Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR;
             }
             else if (OAuthUrl.ToLowerInvariant().Contains(Constants.AUTHORIZATION_JSON_ACCESSTOKEN))
             {
                 return Enum.LIEA_LOGIN_ERROR_CODE.SUCCESS;
             }
             return Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR;
        }

        private Enum.LIEA_LOGIN_ERROR_CODE ValidateSignature(string AccessToken)
        {
            return Enum.LIEA_LOGIN_ERROR_CODE.LOGIN_AUTHEN_METHOD_CHANGED;
        }


    }
}
