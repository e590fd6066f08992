using System.Collections.Generic;

namespace PrintScanHub
{
    /// <summary>
    /// Cloud hub, account (OAuth) and upload values. The stand-in server (stubs/ServiceHost) uses the
    /// same paths, names and values.
    /// </summary>
    public static partial class Constants
    {
        #region Cloud hub API paths (appended to CloudSettings.BaseClouldPath)
        public const string URL_GET_SERVICES = "/api/services";
        public const string URL_VALIDATION_USER = "/api/validation";
        public const string URL_USER = "/api/user";
        public const string URL_GET_CONTAINER = "/api/containers";
        public const string URL_SEARCH_DOCUMENTS = "/api/search";
        public const string URL_GET_DOCUMENT_ATTR = "/api/documents/attributes";
        public const string URL_GET_DOCUMENT_TASKS = "/api/tasks";
        public const string URL_SUB_SIGNUP = "/signup";
        public const string URL_SUB_SIGNUPNEW = "/signup/new";
        #endregion

        #region Query parameter names
        public const string NAME_DEVICE_ID = "deviceId";
        public const string NAME_LOCATION = "location";
        public const string NAME_VENDER_ID = "vendorId";
        public const string NAME_LANGUAGES = "languages";
        public const string NAME_ATTR_RESPOND = "attrRespond";
        public const string NAME_CONTAINER = "container";
        public const string NAME_CONTAINER_SCOPE = "containerScope";
        public const string NAME_SERVICE = "service";
        public const string NAME_SERVICE_TYPE = "serviceType";
        public const string NAME_ID = "id";
        public const string NAME_PART = "part";
        public const string NAME_MEDIA_TYPE = "mediaType";
        public const string NAME_SORT = "sort";
        public const string NAME_RESOURCE_TYPE = "resourceType";
        public const string NAME_FILTER = "filter";
        public const string NAME_FILTER_OP = "filterOp";
        public const string NAME_ACCEPT_MEDIA_TYPE = "acceptMediaType";
        #endregion

        #region Query parameter values
        public const string VALUE_NAME = "name";
        public const string VALUE_UPDATED = "updated";
        public const string VALUE_MEDIA_TYPE = "mediaType";
        public const string VALUE_SIZE = "size";
        public const string VALUE_NUM_OF_PAGES = "numOfPages";
        public const string VALUE_FILE_TYPE_ICON_SMALL = "fileTypeIconSmall";
        public const string VALUE_FILE_TYPE_ICON_MEDIUM = "fileTypeIconMedium";
        public const string VALUE_SERVICE_ICON_MEDIUM = "serviceIconMedium";
        public const string VALUE_DISPLAY_NAME = "displayName";
        public const string VALUE_STORAGE = "storage";
        public const string VALUE_CONTAINER = "container";
        public const string VALUE_DOCUMENT = "document";
        public const string VALUE_CONTENT = "content";
        public const string VALUE_SUBTREE = "subtree";
        public const string VALUE_OR = "or";
        public const string VALUE_ANY = "any";
        public const string VALUE_APPLICATION_PDF = "application/pdf";
        /// <summary>
        /// The hub's root container is the path "/" itself.
        /// </summary>
        public const string VALUE_CSB_ROOT_CONTAINER = "/";
        /// <summary>
        /// Same text as VALUE_NAME, so the default sort is by name.
        /// </summary>
        public const string DEFAULT_SORT = "name";
        #endregion

        #region Replies of the hub
        /// <summary>
        /// Same texts as VALUE_CONTAINER and VALUE_DOCUMENT, but these are compared with what the
        /// hub returns.
        /// </summary>
        public const string BROWSE_FILE_CONTAINER = "container";
        public const string BROWSE_FILE_DOCUMENT = "document";
        public const string STATUS_COMPLETE = "complete";
        public const string STATUS_DOCUMENT_READY = "documentReady";
        public const string STATUS_RETRIEVING = "retrieving";
        public const string STATUS_STORING = "storing";
        public const string STATUS_DOCUMENT_PROCESSING = "documentProcessing";
        /// <summary>
        /// Compared with the hub's error text to tell an expired access token from other failures.
        /// </summary>
        public const string TOKEN_EXPIRED = "token_expired";
        public const string APP_JSON = "application/json";
        #endregion

        #region Upload (multipart POST)
        public const string METHOD_POST = "POST";
        public const string ACCEPT_ALL = "*/*";
        /// <summary>
        /// Must not occur inside any uploaded part, or the receiver splits the body there.
        /// </summary>
        public const string BOUNDARY = "PrintScanHub-Boundary-7d1f2a9c";
        /// <summary>
        /// The header value is this plus BOUNDARY. In the body each part opens with DOUBLE_HYPHEN +
        /// BOUNDARY + BREAK_LINE, and the body closes with DOUBLE_HYPHEN + BOUNDARY +
        /// DOUBLE_HYPHEN.
        /// </summary>
        public const string MULTIPART_BOUDARY = "multipart/form-data; boundary=";
        public const string DOUBLE_HYPHEN = "--";
        /// <summary>
        /// Multipart lines end with CRLF; a bare "\n" would not separate the headers.
        /// </summary>
        public const string BREAK_LINE = "\r\n";
        /// <summary>
        /// The part name and a closing quote follow, e.g. name="mediaType".
        /// </summary>
        public const string CONTENT_DISPOSITION = "Content-Disposition: form-data; name=\"";
        public const string CONTENT_TYPE = "Content-Type: ";
        public const string CONTENT_TYPE_APP_JSON = "Content-Type: application/json";
        public const string MEDIA_TYPE = "mediaType";
        public const string FILENAME = "name";
        public const string SUBJECT_EMAIL = "subject";

        /// <summary>
        /// Media type of an upload by its lower-case extension; the scan saves PDF, PNG and JPG.
        /// </summary>
        public static readonly Dictionary<string, string> MAPPINGEXTENSION = new Dictionary<string, string>
        {
            { ".pdf", "application/pdf" },
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
        };
        #endregion

        #region Account server (OAuth 2)
        public const string AUTHENTICATE_CLIENT_ID = "printscanhub-desktop";
        /// <summary>
        /// Inserted into the authorize URL as is, so it is already URL-encoded.
        /// </summary>
        public const string AUTHENTICATE_SCOPE = "openid%20storage";
        public const string AUTHENTICATE_REQUEST_URL_FOR_AUTHORIZE = "/oauth2/authorize";
        public const string AUTHENTICATE_REQUEST_URL_FOR_ACCESSTOKEN = "/oauth2/token";
        /// <summary>
        /// Content type of the token request body.
        /// </summary>
        public const string AUTHENTICATE_GET_ACCESSTOKEN_HEADER = "application/x-www-form-urlencoded";
        /// <summary>
        /// Percent-encoded like AUTHENTICATE_SCOPE; decoded it is
        /// urn:ietf:params:oauth:client-assertion-type:jwt-bearer.
        /// </summary>
        public const string AUTHENTICATE_CLIENT_ASSERTION_TYPE = "urn%3Aietf%3Aparams%3Aoauth%3Aclient-assertion-type%3Ajwt-bearer";
        public const string AUTHORIZATION_JSON_ACCESSTOKEN = "access_token";
        public const string AUTHORIZATION_JSON_REFRESHTOKEN = "refresh_token";
        public const string ERROR_JSON_ERROR = "error";
        public const string ERROR_JSON_ERROR_DESCRIPTION = "error_description";
        /// <summary>
        /// OAuth error codes compared with the ERROR_JSON_ERROR field of a failed token reply.
        /// </summary>
        public const string VALUE_ERROR_SETTINGS = "unauthorized_client";
        public const string VALUE_SERVER_ERROR = "server_error";
        #endregion

        #region Other cloud values
        public const string VALUE_EMAIL = "email_";
        /// <summary>
        /// A single backslash; the literal escapes it.
        /// </summary>
        public const string STR_DOUBLE_S = "\\";
        public const string VALUE_DUMMY_CSB_USER = "csb-user";
        public const string VALUE_DUMMY_CSB_PASS = "csb-pass";
        #endregion
    }
}
