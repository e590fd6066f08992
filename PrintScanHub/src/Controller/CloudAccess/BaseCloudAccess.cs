/*
 * Wraps a document cloud's REST endpoints for a print and scan hub. It builds CloudService
 * requests, sends them, and returns CloudResult wrappers or download error codes. The constructor
 * fills the shared CloudContext.Current.Settings with culture, vendor, device id and base path.
 * Every request builder later reads those settings through the PickUrl helpers and
 * SetDeviceIdAndLocation, so settings must exist first. Downloads run in stages: resolve a task
 * id, poll the task until it settles, then stream the content to disk. Uploads send a hand-built
 * multipart POST, and token handling, credentials and the request hook are virtual for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using DocumentDevicePortalLibrary.Entities;
using System.IO;
namespace PrintScanHub.Controller.CloudAccess
{
    public partial class BaseCloudAccess : ICloudBridgeAccess
    {

        /// <summary>
        /// Replaces whatever Settings the shared CloudContext already holds. A new instance
        /// therefore resets a base path that an earlier LoginAsync set on the same context.
        /// </summary>
        public BaseCloudAccess()
        {

            SetupSettings(PrintScanHub.OEM.OEMString.URL_CLOUD);

        }
        /// <summary>
        /// Each PickUrl helper joins the current base path and an endpoint constant by plain
        /// concatenation. The setting is read at call time, so a base path changed by LoginAsync
        /// applies to the next request built.
        /// </summary>
        private string PickUrlGetServices()
        {
            return CloudContext.Current.Settings.BaseClouldPath + Constants.URL_GET_SERVICES;
        }

        private string PickUrlValidationUser()
        {
            return CloudContext.Current.Settings.BaseClouldPath + Constants.URL_VALIDATION_USER;
        }

        private string PickUrlUser()
        {
            return CloudContext.Current.Settings.BaseClouldPath + Constants.URL_USER;
        }

        private string PickUrlGetContainers()
        {
            return CloudContext.Current.Settings.BaseClouldPath + Constants.URL_GET_CONTAINER;
        }

        private string PickUrlSearchDocument()
        {
            return CloudContext.Current.Settings.BaseClouldPath + Constants.URL_SEARCH_DOCUMENTS;
        }

        private string PickUrlGetDocumentAttr()
        {
            return CloudContext.Current.Settings.BaseClouldPath + Constants.URL_GET_DOCUMENT_ATTR;
        }

        private string PickUrlGetDocumentTasks()
        {
            return CloudContext.Current.Settings.BaseClouldPath + Constants.URL_GET_DOCUMENT_TASKS;
        }

        /// <summary>
        /// GetNativeSystemInfo reports the machine's real architecture even for a 32-bit process on
        /// 64-bit Windows. The chosen platform name then becomes the tail of the device id.
        /// </summary>
        private void SetupSettings(string baseCloudPath)
        {
            SYSTEM_INFO systemInfo = new SYSTEM_INFO();
            PrintScanHub.Common.NativeMethods.GetNativeSystemInfo(ref systemInfo);
            string platform = string.Empty;
            // Architecture codes not listed here, including PROCESSOR_ARCHITECTURE_UNKNOWN, fall
            // to the Unknown platform name.
            switch (systemInfo.wProcessorArchitecture)
            {
                case PROCESSOR_ARCHITECTURE_INTEL:
                    platform = Enum.Platform.x86.ToString();
                    break;
                case PROCESSOR_ARCHITECTURE_ARM:
                    platform  = Enum.Platform.ARM.ToString();
                    break;
                case PROCESSOR_ARCHITECTURE_IA64:
                    platform  = Enum.Platform.IA64.ToString();
                    break;
                case PROCESSOR_ARCHITECTURE_AMD64:
                    platform  = Enum.Platform.x64.ToString();
                    break;
                default:
                    platform  = Enum.Platform.Unknown.ToString();
                    break;
            }
            
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // A whole new CloudSettings object is assigned, so values set on the previous object,
            // such as a URL stored by LoginAsync, are dropped.
            CloudContext.Current.Settings = new CloudSettings()
            {
                Languages = CultureService.Current.Culture,
                Location = CultureService.Current.Location,
                VenderId = PrintScanHub.OEM.OEMString.VALUE_VENDOR_D,
                DeviceId = PrintScanHub.OEM.OEMString.DEVICEID + version + "_" + platform,
                BaseClouldPath = baseCloudPath
            };
        }
        /// <summary>
        /// Sets credentials on the shared proxy, using the default web proxy when none is set yet.
        /// UploadImage hands this same CloudContext proxy to its HttpWebRequest.
        /// </summary>
        public void SetProxyInfo(string proxyUser, string proxyPass)
        {
            if (CloudContext.Current.Proxy == null)
            {
                CloudContext.Current.Proxy = WebRequest.DefaultWebProxy;
            }
            CloudContext.Current.Proxy.Credentials = new NetworkCredential(proxyUser, proxyPass);
        }

        /// <summary>
        /// Maps a failed CloudResult to a DownloadDocumentError. No network gives NETWORK_DOWN. A
        /// JSON body with a non-empty faultstring gives UNAUTHORIZED_UP and keeps the text in
        /// ErrorContent. An empty body, a JSON body without faultstring, or a non-JSON content type
        /// gives UNDEFINE.
        /// </summary>
        private async Task<DownloadDocumentError> ParseToDocumentError<T>(CloudResult<T> cloudResult) where T : class
        {
            var result = new DownloadDocumentError();
            // The network check comes first, so an offline machine reports NETWORK_DOWN without
            // the response being read at all.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                result.ErrorCode = (int)Enum.LIEA_ERROR_CODE.NETWORK_DOWN;
            }
            else if (cloudResult.Response.HttpResponse.Content.Headers.ContentType.ToString().Contains(Constants.APP_JSON))
            {
                string jsonString = await cloudResult.Response.HttpResponse.Content.ReadAsStringAsync();
                
                if (!string.IsNullOrEmpty(jsonString))
                {
                    // faultstring from the parsed error decides the code. Its text is stored
                    // before the check, so ErrorContent may end up empty or null when the code is
                    // UNDEFINE.
                    DocHubError error = JsonParser.Parse<DocHubError>(jsonString);

                    result.ErrorContent = error.faultstring;
                    if (!string.IsNullOrEmpty(result.ErrorContent))
                    {
                        result.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNAUTHORIZED_UP;
                    }
                    else
                    {
                        result.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                    }
                }
                else
                {
                    result.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                }

            }
            else
            {
                result.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
            }
            return result;
        }

        /// <summary>
        /// Adds device id, location, vendor id and language from the settings built by
        /// SetupSettings. Every CloudService request built in this class calls it, so these four
        /// parameters travel with each call.
        /// </summary>
        private void SetDeviceIdAndLocation(CloudService service)
        {
            service.AddQueryParameter(Constants.NAME_DEVICE_ID, CloudContext.Current.Settings.DeviceId);
            service.AddQueryParameter(Constants.NAME_LOCATION, CloudContext.Current.Settings.Location);
            service.AddQueryParameter(Constants.NAME_VENDER_ID, CloudContext.Current.Settings.VenderId);
            service.AddQueryParameter(Constants.NAME_LANGUAGES, CloudContext.Current.Settings.Languages);
        }

        /// <summary>
        /// Adds the same attribute-response name six times with different values: name, update
        /// time, media type, medium file icon, page count and size. The query therefore carries
        /// repeated keys.
        /// </summary>
        private void AppendDocumentAttribute(CloudService service)
        {
            service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_NAME);
            service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_UPDATED);
            service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_MEDIA_TYPE);
            service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_FILE_TYPE_ICON_MEDIUM);
            service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_NUM_OF_PAGES);
            service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_SIZE);
        }

        /// <summary>
        /// Adds one container parameter per cached service, each pairing that service's id with the
        /// root container id, so a search spans every known service. If the service list was never
        /// loaded, no container parameter is added.
        /// </summary>
        private void AppendAllServices(CloudService service)
        {
            if (CloudContext.Current.Services != null)
            {
                foreach (Service item in CloudContext.Current.Services.Services)
                {
                    service.AddQueryParameter(Constants.NAME_CONTAINER,
                        QueryParameter.ToValueMulti
                        (
                            new QueryParameter(Constants.NAME_SERVICE
                            , item.Id)
                            , new QueryParameter(Constants.NAME_ID
                            , Constants.VALUE_CSB_ROOT_CONTAINER)
                    ));
                }
            }
        }

        /// <summary>
        /// Processor architecture codes as Windows reports them in wProcessorArchitecture.
        /// SetupSettings matches the first four, and anything else falls to Unknown.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        internal const ushort PROCESSOR_ARCHITECTURE_ARM = 5;
        internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff;

        /// <summary>
        /// Managed mirror of the Windows SYSTEM_INFO structure. Sequential layout keeps the fields
        /// in native order so GetNativeSystemInfo can fill it by reference. Only
        /// wProcessorArchitecture is read in this class.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SYSTEM_INFO
        {
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            /// <summary>
            /// IntPtr and UIntPtr make these fields pointer-sized, so the struct size and offsets
            /// match the native layout in both 32-bit and 64-bit processes.
            /// </summary>
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        };

        /// <summary>
        /// Looks up the lower-cased extension in MAPPINGEXTENSION. For example, scan.PDF looks up
        /// .pdf. A name whose extension is not in the map returns an empty string.
        /// </summary>
        protected string GetFileType(string fileName)
        {
            string fileExtendsion = Path.GetExtension(fileName).ToLowerInvariant();

            if (Constants.MAPPINGEXTENSION.ContainsKey(fileExtendsion))
            {
                return Constants.MAPPINGEXTENSION[fileExtendsion];
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the first multipart part: the opening boundary line, a JSON content-type header,
        /// a blank line, then a serialized UploadDocument holding the attributes, ending with a
        /// line break.
        /// </summary>
        protected string CreateBoundaryMessageAttr(string imageName, string mediaType, string subjectEmail)
        {
            StringBuilder stringBuilder = new StringBuilder(Constants.DOUBLE_HYPHEN);

            stringBuilder.Append(Constants.BOUNDARY);
            stringBuilder.Append(Constants.BREAK_LINE);

            stringBuilder.Append(Constants.CONTENT_TYPE_APP_JSON);
            stringBuilder.Append(Constants.BREAK_LINE);
            stringBuilder.Append(Constants.BREAK_LINE);
            UploadDocument scanSendingSetting = new UploadDocument();
            List<DocumentDevicePortalLibrary.Entities.Attribute> attributes = new List<DocumentDevicePortalLibrary.Entities.Attribute>();
            attributes.Add(new DocumentDevicePortalLibrary.Entities.Attribute(Constants.MEDIA_TYPE, mediaType));
            // Media type is always sent. File name and email subject are added only when
            // non-empty, so the attribute list holds one to three entries.
            if (!string.IsNullOrEmpty(imageName))
            {
                attributes.Add(new DocumentDevicePortalLibrary.Entities.Attribute(Constants.FILENAME, imageName));
            }
            if (!string.IsNullOrEmpty(subjectEmail))
            {
                attributes.Add(new DocumentDevicePortalLibrary.Entities.Attribute(Constants.SUBJECT_EMAIL, subjectEmail));
            }
            scanSendingSetting.attributes = attributes;
            stringBuilder.Append(JsonParser.ParseToString<UploadDocument>(scanSendingSetting));


            stringBuilder.Append(Constants.BREAK_LINE);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds the second part. Each postData entry becomes a form field closed by a boundary
        /// line, then a Content-Type header and blank line precede the raw file bytes that
        /// WriteFileByte sends next. The media type here comes from the file path, while the JSON
        /// part uses imageName.
        /// </summary>
        protected string CreateBoundaryMessage(string fileName, Dictionary<string, string> postData)
        {
            StringBuilder stringBuilder = new StringBuilder(Constants.DOUBLE_HYPHEN).Append(Constants.BOUNDARY);

            stringBuilder.Append(Constants.BREAK_LINE);
            //Print data
            foreach (var contentDisposition in postData.Keys)
            {
                stringBuilder.Append(Constants.CONTENT_DISPOSITION).Append(contentDisposition);
                // Appends a closing quote and line break after the field name. The next BREAK_LINE
                // then forms the blank line between the part's header and its value.
                stringBuilder.Append("\"\r\n");
                stringBuilder.Append(Constants.BREAK_LINE);
                stringBuilder.Append(postData[contentDisposition]);
                stringBuilder.Append(Constants.BREAK_LINE);
                stringBuilder.Append(Constants.DOUBLE_HYPHEN);
                stringBuilder.Append(Constants.BOUNDARY);
                stringBuilder.Append(Constants.BREAK_LINE);
            }

            //File data.
            string mediaType = GetFileType(fileName);
            // The two BREAK_LINE calls end the header and leave the blank line that must come
            // right before the file bytes.
            stringBuilder.Append(Constants.CONTENT_TYPE).Append(mediaType).Append(Constants.BREAK_LINE).Append(Constants.BREAK_LINE);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reads the whole file into memory and writes it in one call. The stream is not disposed
        /// here, so the caller keeps ownership of it.
        /// </summary>
        protected void WriteFileByte(string filePath, Stream writer)
        {
            byte[] bytes = System.IO.File.ReadAllBytes(filePath);

            writer.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// First download stage. It asks the document-attribute endpoint for the document's content
        /// as PDF and returns the taskId from the reply. On a non-200 status only Response is set
        /// and Object stays unset, and DownloadDocumentAsync then maps that response through
        /// ParseToDocumentError.
        /// </summary>
        private async Task<CloudResult<string>> GetDocumentTaskID(string serviceID,
            string documentID, System.Threading.CancellationTokenSource tokenSource)
        {
            CloudResult<string> documentTaskresult = new CloudResult<string>();
            try
            {
                CloudService service =  CloudService.CreateService(PickUrlGetDocumentAttr(),
                    CloudContext.Current, tokenSource, GetTokenInfo());
                service.AddQueryParameter(Constants.NAME_SERVICE, serviceID);
                service.AddQueryParameter(Constants.NAME_ID, documentID);
                service.AddQueryParameter(Constants.NAME_PART, Constants.VALUE_CONTENT);
                service.AddQueryParameter(Constants.NAME_MEDIA_TYPE, Constants.VALUE_APPLICATION_PDF);
                SetDeviceIdAndLocation(service);

                CloudResponse taskResponse = await RequestAsyncWithTokenValidation(service);
                if (taskResponse.HttpResponse.StatusCode != HttpStatusCode.OK)
                {
                    documentTaskresult.Response = taskResponse;
                    return documentTaskresult;
                }
                GetAttributeDocumentResult getAttributeDocument = await JsonParser.Parse<GetAttributeDocumentResult>(taskResponse);
                documentTaskresult.Object = getAttributeDocument.taskId;
                return documentTaskresult;
            }
            catch (LeiaException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Every CloudService request in this class is sent through this hook. Subclasses can
        /// override it to add token checks around sending; the base version just sends.
        /// </summary>
        protected virtual async Task<CloudResponse> RequestAsyncWithTokenValidation(CloudService service)
        {
            CloudResponse taskResponse = await service.RequestAsync();

            return taskResponse;
        }

        /// <summary>
        /// Polls one task and sets two flags. COMPLETE or DOCUMENT_READY means it can download and
        /// should stop waiting. RETRIEVING, STORING or DOCUMENT_PROCESSING means keep waiting. A
        /// failed call, no task, or any other status means no download and stop waiting.
        /// </summary>
        private async Task<AvailableDownLoad> CheckAvailableToDownload(string taskID, System.Threading.CancellationTokenSource tokenSource)
        {
            try
            {
                AvailableDownLoad availableDownload = new AvailableDownLoad();
                CloudResult<ClouldTask> getClouldTaskResult = await GetTask(taskID, tokenSource);
                ClouldTask clouldTask = await getClouldTaskResult.ReadObject();
                if (!getClouldTaskResult.IsSuccess || clouldTask == null)
                {
                    availableDownload.CanDownLoad = false;
                    availableDownload.Nowait = true;
                    return availableDownload;
                }
                // The ready statuses are checked before the in-progress ones. An unknown status
                // skips both branches and ends waiting without a download.
                if (clouldTask.status == Constants.STATUS_COMPLETE || clouldTask.status == Constants.STATUS_DOCUMENT_READY)
                {
                    availableDownload.CanDownLoad = true;
                    availableDownload.Nowait = true;
                    return availableDownload;
                }
                if (clouldTask.status == Constants.STATUS_RETRIEVING
                    || clouldTask.status == Constants.STATUS_STORING || clouldTask.status == Constants.STATUS_DOCUMENT_PROCESSING)
                {
                    availableDownload.CanDownLoad = false;
                    availableDownload.Nowait = false;
                    return availableDownload;
                }
                availableDownload.CanDownLoad = false;
                availableDownload.Nowait = true;
                return availableDownload;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Queries the tasks endpoint by id and returns the first task listed. An empty list leaves
        /// Object unset, which CheckAvailableToDownload treats as a failure.
        /// </summary>
        private async Task<CloudResult<ClouldTask>> GetTask(string taskID, System.Threading.CancellationTokenSource tokenSource)
        {
            CloudResult<ClouldTask> result = new CloudResult<ClouldTask>();
            try
            {
                CloudService service = CloudService.CreateService(PickUrlGetDocumentTasks(),
                    CloudContext.Current, tokenSource, GetTokenInfo());
                // The id key here comes from QueryParameter.NAME_ID, while GetDocumentTask uses
                // Constants.NAME_ID for the same endpoint.
                service.AddQueryParameter(QueryParameter.NAME_ID, taskID);
                SetDeviceIdAndLocation(service);
                CloudResponse taskResponse = await RequestAsyncWithTokenValidation(service);
                if (taskResponse.HttpResponse.StatusCode != HttpStatusCode.OK)
                {
                    result.Response = taskResponse;
                    return result;
                }
                ListTaskResult listTashResult = await JsonParser.Parse<ListTaskResult>(taskResponse);
                if (listTashResult.tasks.Count > 0)
                {
                    result.Object = listTashResult.tasks[0];
                }
                return result;
            }
            catch (LeiaException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Final download stage. It requests the task's document part and returns the response with
        /// its body unread, so DownloadDocumentAsync can stream it straight to disk.
        /// </summary>
        private async Task<CloudResult<object>> GetDocumentTask(string taskID, System.Threading.CancellationTokenSource tokenSource)
        {
            CloudResult<object> result = new CloudResult<object>();
            try
            {
                CloudService service = CloudService.CreateService(PickUrlGetDocumentTasks(),
                    CloudContext.Current, tokenSource, GetTokenInfo(), true);
                service.AddQueryParameter(Constants.NAME_ID, taskID);
                service.AddQueryParameter(Constants.NAME_PART, Constants.VALUE_DOCUMENT);
                SetDeviceIdAndLocation(service);
                CloudResponse taskResponse = await RequestAsyncWithTokenValidation(service); 
                result.Response = taskResponse;
                return result;
            }
            catch (LeiaException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the container URL with its query string but does not send it. Going through
        /// CloudService gives the upload URL the same identity parameters as the other calls.
        /// </summary>
        protected string CreateUploadUrl(string serviceID, string containerID, System.Threading.CancellationTokenSource tokenSource)
        {
            CloudService service = CloudService.CreateService(PickUrlGetContainers(), CloudContext.Current,
                tokenSource, GetTokenInfo());
            service.AddQueryParameter(Constants.NAME_SERVICE, serviceID);
            service.AddQueryParameter(Constants.NAME_ID, containerID);
            service.AddQueryParameter(Constants.NAME_CONTAINER_SCOPE, Constants.VALUE_CONTAINER);
            SetDeviceIdAndLocation(service);
            return service.BuildQueryRequest();
        }

        /// <summary>
        /// Lists storage-type services with medium icons. Only the raw Response is stored, and
        /// parsing is left to the caller.
        /// </summary>
        public async Task<CloudResult<ListService>> GetServicesAsync(System.Threading.CancellationTokenSource tokenSource)
        {
            CloudResult<ListService> result = new CloudResult<ListService>();
            CloudService service = CloudService.CreateService(PickUrlGetServices(), CloudContext.Current,
                tokenSource, GetTokenInfo());
            service.AddQueryParameter(Constants.NAME_SERVICE_TYPE, Constants.VALUE_STORAGE);
            service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_SERVICE_ICON_MEDIUM);
            SetDeviceIdAndLocation(service);
            CloudResponse response = await RequestAsyncWithTokenValidation(service);
            result.Response = response;
            return result;

        }

        /// <summary>
        /// Subclasses supply these credentials. LoginAsync uses them only when both are non-null.
        /// </summary>
        protected virtual string User { get; set; }
        protected virtual string Pass { get; set; }

        /// <summary>
        /// Points the shared settings at the given base URL and calls the user-validation endpoint.
        /// When User and Pass are both set, they become the shared Credentials before the request
        /// and the shared UserName and Password after it. UploadImage later reads these for Basic
        /// authorization. A null or empty URL clears the base path and throws LeiaException with
        /// code OTHER.
        /// </summary>
        public async Task<CloudResult<object>> LoginAsync(string url, System.Threading.CancellationTokenSource tokenSource)
        {
            CloudResult<object> result = new CloudResult<object>();
            try
            {
                if (User != null && Pass != null)
                {
                    CloudContext.Current.Credentials = new NetworkCredential(this.User, this.Pass);
                }
                if (!string.IsNullOrEmpty(url))
                {
                    // Must be set before PickUrlValidationUser runs, because that helper reads the
                    // base path at call time. The new path stays in place even if the request then
                    // fails.
                    CloudContext.Current.Settings.BaseClouldPath = url;
                    CloudService service = CloudService.CreateService(PickUrlValidationUser(), CloudContext.Current,
                        tokenSource, GetTokenInfo());
                    SetDeviceIdAndLocation(service);
                    result.Response = await RequestAsyncWithTokenValidation(service);
                }
                else
                {
                    CloudContext.Current.Settings.BaseClouldPath = string.Empty;
                    throw new LeiaException(string.Empty, Enum.LIEA_ERROR_CODE.OTHER);
                }
                // Stored only after the request returns. If the request throws, Credentials
                // already hold the new pair while UserName and Password keep their earlier values.
                if (User != null && Pass != null)
                {
                    CloudContext.Current.UserName = this.User;
                    CloudContext.Current.Password = this.Pass;

                }

                return result;
            }
            catch (LeiaException lex)
            {
                Logger.WriteError(lex);
                throw lex;
            }
            catch (WebException noConnectEx)
            {
                Logger.WriteError(noConnectEx);
                throw noConnectEx;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Requests the current user with only the display-name attribute. The raw response is
        /// returned for the caller to parse.
        /// </summary>
        public async Task<CloudResult<UserInfo>> GetDislayUserName(System.Threading.CancellationTokenSource tokenSource)
        {
            CloudResult<UserInfo> result = new CloudResult<UserInfo>();
            try
            {
                CloudService service = CloudService.CreateService(PickUrlUser(), CloudContext.Current, tokenSource, GetTokenInfo());
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_DISPLAY_NAME);
                SetDeviceIdAndLocation(service);
                CloudResponse response = await RequestAsyncWithTokenValidation(service);
                result.Response = response;
                return result;

            }
            catch (LeiaException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists child containers of containerID in one service, limited to container resources and
        /// sorted by DEFAULT_SORT, with name, update time and small icon. UploadImage also calls it
        /// to confirm the target container answers with 200 before posting.
        /// </summary>
        public async Task<CloudResult<ListContainer>> GetContainers(string serviceID, string containerID,
                                System.Threading.CancellationTokenSource tokenSource)
        {
            CloudResult<ListContainer> result = new CloudResult<ListContainer>();
            try
            {
                CloudService service = CloudService.CreateService(PickUrlGetContainers(), CloudContext.Current,
                                                                             tokenSource, GetTokenInfo());

                service.AddQueryParameter(Constants.NAME_CONTAINER_SCOPE, QueryParameter.VALUE_CONTAINER);
                service.AddQueryParameter(Constants.NAME_SERVICE, serviceID);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_NAME);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_UPDATED);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_FILE_TYPE_ICON_SMALL);
                service.AddQueryParameter(Constants.NAME_ID, containerID);
                service.AddQueryParameter(Constants.NAME_SORT, Constants.DEFAULT_SORT);
                service.AddQueryParameter(Constants.NAME_RESOURCE_TYPE, Constants.VALUE_CONTAINER);
                SetDeviceIdAndLocation(service);
                service.AddQueryParameter(Constants.NAME_PART, QueryParameter.VALUE_CONTENT);
                CloudResponse response = await RequestAsyncWithTokenValidation(service);
                result.Response = response;
                if (result.IsSuccess)
                {
                    // The body is read as a string only to log it together with the service and
                    // container ids.
                    string content = await result.Response.HttpResponse.Content.ReadAsStringAsync();
                    Logger.WriteInfo(LogMessage.CLOUD_GET_DOCUMENTS_RESULT, serviceID, containerID, content);
                }
                return result;
            }
            catch (LeiaException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the documents in a container, accepting only PDF media type, with the attributes
        /// from AppendDocumentAttribute. VALUE_SIZE is requested again on its own line. A
        /// successful body is logged the same way as in GetContainers.
        /// </summary>
        public async Task<CloudResult<ListDocumentResult>> GetDocuments(string serviceID, string containerID,
                                System.Threading.CancellationTokenSource tokenSource)
        {
            CloudResult<ListDocumentResult> result = new CloudResult<ListDocumentResult>();
            try
            {
                CloudService service = CloudService.CreateService(PickUrlGetContainers(), CloudContext.Current,
                                                                                    tokenSource, GetTokenInfo());
                SetDeviceIdAndLocation(service);
                service.AddQueryParameter(Constants.NAME_CONTAINER_SCOPE, Constants.VALUE_CONTAINER);
                service.AddQueryParameter(Constants.NAME_SERVICE, serviceID);
                AppendDocumentAttribute(service);
                service.AddQueryParameter(Constants.NAME_ID, containerID);
                service.AddQueryParameter(Constants.NAME_SORT, Constants.DEFAULT_SORT);
                service.AddQueryParameter(Constants.NAME_PART, Constants.VALUE_CONTENT);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_SIZE);
                service.AddQueryParameter(Constants.NAME_ACCEPT_MEDIA_TYPE, Constants.VALUE_APPLICATION_PDF);
                CloudResponse response = await RequestAsyncWithTokenValidation(service);
                result.Response = response;
                if (result.IsSuccess)
                {
                    string content = await result.Response.HttpResponse.Content.ReadAsStringAsync();
                    Logger.WriteInfo(LogMessage.CLOUD_GET_DOCUMENTS_RESULT, serviceID, containerID, content);
                }
                return result;
            }
            catch (LeiaException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Searches documents matching key across a container's whole subtree. When serviceID
        /// equals VALUE_ANY, containerID is not used and the search covers the root container of
        /// every cached service. Otherwise it is limited to the given service and container.
        /// </summary>
        public async Task<CloudResult<SearchResult>> SearchDocuments(string serviceID, string containerID, string key, System.Threading.CancellationTokenSource tokenSource)
        {
            try
            {
                CloudResult<SearchResult> result = new CloudResult<SearchResult>();
                CloudService service = CloudService.CreateService(PickUrlSearchDocument(), CloudContext.Current,
                                                                                            tokenSource, GetTokenInfo());
                SetDeviceIdAndLocation(service);
                if (serviceID == Constants.VALUE_ANY)
                {
                    AppendAllServices(service);
                }
                else
                {
                    service.AddQueryParameter(Constants.NAME_CONTAINER,
                        QueryParameter.ToValueMulti(
                            new QueryParameter(Constants.NAME_SERVICE, serviceID)
                            , new QueryParameter(Constants.NAME_ID, containerID))
                            );
                }

                service.AddQueryParameter(Constants.NAME_RESOURCE_TYPE, Constants.VALUE_DOCUMENT);
                service.AddQueryParameter(Constants.NAME_FILTER_OP, Constants.VALUE_OR);
                // The key is placed inside single quotes as given. For example, key invoice gives
                // the filter defaults='invoice'.
                service.AddQueryParameter(Constants.NAME_FILTER, "defaults='" + key + "'");
                service.AddQueryParameter(Constants.NAME_CONTAINER_SCOPE, Constants.VALUE_SUBTREE);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_SERVICE_ICON_MEDIUM);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_NAME);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_UPDATED);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_MEDIA_TYPE);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_FILE_TYPE_ICON_MEDIUM);
                service.AddQueryParameter(Constants.NAME_ATTR_RESPOND, Constants.VALUE_SIZE);
                service.AddQueryParameter(Constants.NAME_ACCEPT_MEDIA_TYPE, Constants.VALUE_APPLICATION_PDF);
                CloudResponse response = await RequestAsyncWithTokenValidation(service);
                result.Response = response;
                if (result.IsSuccess)
                {
                    string content = await result.Response.HttpResponse.Content.ReadAsStringAsync();
                    // The search key is logged along with the ids and the response text.
                    Logger.WriteInfo(LogMessage.CLOUD_SEARCH_DOCUMENTS_RESULT, serviceID, containerID, key, content);
                }
                return result;
            }
            catch (LeiaException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Downloads a document to path\fileName and returns a status code instead of throwing. The
        /// stages are: get the task id, poll the task, request the content, then stream it to a new
        /// file. The finally block deletes the local file whenever the final code is not NO_ERROR.
        /// </summary>
        public async Task<DocumentDevicePortalLibrary.Entities.DownloadDocumentError> DownloadDocumentAsync(string serviceID, string documentID, string fileName, string path, System.Threading.CancellationTokenSource tokenSource)
        {

            var downloadResult = new DocumentDevicePortalLibrary.Entities.DownloadDocumentError();
            string localFile = null;
            try
            {
                // An invalid name throws ArgumentException here, and the last catch maps it to
                // UNDEFINE, or CANCEL_DOWNLOAD if cancellation was requested. localFile stays
                // null, so the finally block deletes nothing.
                localFile = BuildDownloadPath(path, fileName);
                Task contentDownloadTask = null;
                CloudResult<string> documentTaskIDResult = await GetDocumentTaskID(serviceID, documentID, tokenSource);
                if (!documentTaskIDResult.IsSuccess)
                {
                    downloadResult = await ParseToDocumentError(documentTaskIDResult);
                    return downloadResult;
                }

                // An empty or null task id means the server gave no task, and this is reported as
                // UNDEFINE.
                string taskID = await documentTaskIDResult.ReadObject();
                if (string.IsNullOrEmpty(taskID))
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                    return downloadResult;
                }
                // The loop has no count limit and ends only when a check reports Nowait or throws.
                // Each pass checks again first and then waits five seconds, and Task.Delay is
                // given no token.
                var checkAvailableDownload = await CheckAvailableToDownload(taskID, tokenSource);
                while (!checkAvailableDownload.Nowait)
                {
                    checkAvailableDownload = await CheckAvailableToDownload(taskID, tokenSource);
                    await Task.Delay(5000);
                }

                // Reached when the task call failed, no task came back, or the task ended in a
                // status other than the ready ones.
                if (!checkAvailableDownload.CanDownLoad)
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                    return downloadResult;
                }

                // The task is kept unawaited so ContinueWith can chain on it. Awaiting the
                // finished task again below simply returns the same result.
                var readContentTaskResult = GetDocumentTask(taskID, tokenSource);

                if (!(await readContentTaskResult).IsSuccess)
                {
                    downloadResult = await ParseToDocumentError(await readContentTaskResult);
                    return downloadResult;
                }

                // The continuation only starts the streaming work with Task.Run and stores it in
                // contentDownloadTask. Awaiting continuationTask first guarantees that variable is
                // assigned before it is awaited, and any failure inside then surfaces at the
                // second await.
                Task continuationTask = readContentTaskResult.ContinueWith(
                    t =>
                    {
                        contentDownloadTask = Task.Run(async () =>
                        {
                            try
                            {
                                // Cancellation is checked once before the file is created, so an
                                // early cancel leaves no file. It is checked again before each
                                // chunk; a mid-file cancel returns CANCEL_DOWNLOAD and the finally
                                // block removes the partial file.
                                using (var readStream = await t.Result.Response.HttpResponse.Content.ReadAsStreamAsync())
                                {
                                    if (tokenSource.IsCancellationRequested)
                                    {
                                        downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.CANCEL_DOWNLOAD;
                                        return;
                                    }
                                    using (FileStream output = new FileStream(localFile, FileMode.Create, FileAccess.Write))
                                    {
                                        // Copies 4096 bytes at a time until Read returns 0 at the
                                        // end of the stream.
                                        byte[] buffer = new byte[4096];

                                        for (int BytesRead = readStream.Read(buffer, 0, buffer.Length); BytesRead > 0; BytesRead = readStream.Read(buffer, 0, buffer.Length))
                                        {
                                            if (tokenSource.IsCancellationRequested)
                                            {
                                                downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.CANCEL_DOWNLOAD;
                                                return;
                                            }
                                            output.Write(buffer, 0, BytesRead);
                                        }
                                    }
                                }
                            }
                            catch (LeiaException leiaex)
                            {
                                // Each inner catch logs and rethrows. The exception faults
                                // contentDownloadTask and is mapped to a code by the matching
                                // outer catch, which logs it again.
                                Logger.WriteError(leiaex);
                                throw leiaex;
                            }
                            catch (IOException ioex)
                            {
                                Logger.WriteError(ioex);
                                throw ioex;
                            }
                            catch (WebException webException)
                            {
                                Logger.WriteError(webException);
                                throw webException;
                            }
                            catch (TaskCanceledException tce)
                            {
                                Logger.WriteError(tce);
                                throw tce;
                            }
                            catch (UnauthorizedAccessException uae)
                            {
                                Logger.WriteError(uae);
                                throw uae;
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteError(ex);
                                throw ex;
                            }
                            // Reached only when the copy finished without cancellation. This is
                            // the only line in this method that sets NO_ERROR, and the finally
                            // block keeps the file only for that code.
                            downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.NO_ERROR;
                        });
                    }
                );
                await continuationTask;
                await contentDownloadTask;
                return downloadResult;
            }
            catch (LeiaException lex)
            {
                Logger.WriteError(lex);
                // A LeiaException keeps REFRESH_TOKEN_FAILD when that is its own code. Every other
                // LeiaException code is reported as NETWORK_DOWN.
                downloadResult.ErrorCode = lex.ErrorCode == Enum.LIEA_ERROR_CODE.REFRESH_TOKEN_FAILD ? (int)Enum.LIEA_ERROR_CODE.REFRESH_TOKEN_FAILD : (int)Enum.LIEA_ERROR_CODE.NETWORK_DOWN;
                return downloadResult;
            }
            catch (IOException ioException)
            {
                Logger.WriteError(ioException);

                // An IOException counts as a network fault when no interface is available, and
                // otherwise is reported as DISK_FULL.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.NETWORK_DOWN;
                }
                else
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.DISK_FULL;
                }
                return downloadResult;
            }
            catch (WebException webException)
            {
                Logger.WriteError(webException);
                // Uses the same mapping as ParseToDocumentError but reads the WebException's own
                // response. A non-empty faultstring gives UNAUTHORIZED_UP with the text kept, and
                // an empty body, missing response or non-JSON type gives UNDEFINE.
                if (webException.Response != null && webException.Response.ContentType.Contains(Constants.APP_JSON))
                {
                    using (StreamReader respondeReader = new StreamReader(webException.Response.GetResponseStream()))
                    {
                        string jsonString = respondeReader.ReadToEnd();
                        if (!string.IsNullOrEmpty(jsonString))
                        {
                            DocHubError error = JsonParser.Parse<DocHubError>(jsonString);

                            downloadResult.ErrorContent = error.faultstring;
                            if (!string.IsNullOrEmpty(downloadResult.ErrorContent))
                            {
                                downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNAUTHORIZED_UP;
                            }
                            else
                            {
                                downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                            }
                            return downloadResult;
                        }
                        else
                        {
                            downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                            return downloadResult;
                        }
                    }
                }
                else
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                    return downloadResult;
                }
            }
            catch (TaskCanceledException tce)
            {
                Logger.WriteError(tce);
                // A TaskCanceledException counts as a user cancel only if this token source was
                // cancelled. Otherwise it is reported as UNDEFINE.
                if (tokenSource.IsCancellationRequested)
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.CANCEL_DOWNLOAD;
                }
                else
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                }
                return downloadResult;
            }
            catch (UnauthorizedAccessException uae)
            {
                Logger.WriteError(uae);
                // Creating or writing the local file was refused, which is reported as
                // UNAUTHORIZED_LOCAL.
                downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNAUTHORIZED_LOCAL;
                return downloadResult;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                if (tokenSource.IsCancellationRequested)
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.CANCEL_DOWNLOAD;
                }
                else
                {
                    downloadResult.ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE;
                }
                return downloadResult;
            }
            finally
            {
                // Runs after every return above, so it sees the final code. The file is deleted
                // only when a path was built, the code is not NO_ERROR, and the file exists.
                string delFile = localFile;
                if (delFile != null && downloadResult.ErrorCode != (int)Enum.LIEA_ERROR_CODE.NO_ERROR && System.IO.File.Exists(delFile))
                    Common.Utilities.DeleteFile(delFile);
            }
        }

        /// <summary>
        /// Rejects names that are null or empty, made only of dots and spaces, or containing a
        /// directory part. For example, ..\a.pdf fails because GetFileName returns a.pdf, and ..
        /// fails after trimming. The accepted name is joined to path with a backslash.
        /// </summary>
        private static string BuildDownloadPath(string path, string fileName)
        {
            if (string.IsNullOrEmpty(fileName)
                || fileName.TrimEnd('.', ' ').Length == 0
                || Path.GetFileName(fileName) != fileName)
            {
                throw new ArgumentException("Invalid file name.", "fileName");
            }
            return path + "\\" + fileName;
        }

        /// <summary>
        /// Posts a local file to a container as multipart form data. It first checks the container
        /// with GetContainers and throws a LeiaException from that result on any non-200 status. It
        /// then writes the JSON attribute part, the form fields, the raw file bytes and the closing
        /// boundary, in that order. Errors are logged and rethrown rather than turned into codes.
        /// </summary>
        public virtual async Task UploadImage(string serviceId, string containerID,
                    Dictionary<string, string> postData, string imageName, string filePath, string subject, System.Threading.CancellationTokenSource tokenSource)
        {
            try
            {
                CloudResult<ListContainer> documentsOfFilesystem = await GetContainers(serviceId, containerID, tokenSource);

                string mesg;
                Enum.LIEA_ERROR_CODE errorCode;
                // Utilities.GetLeiaErrorCode turns the failed container result into the code and
                // message of the thrown exception.
                if (documentsOfFilesystem.HttpCode != HttpStatusCode.OK)
                {
                    Logger.WriteInfo(LogMessage.CLOUD_CONNECT_TO_SERVICE, serviceId, documentsOfFilesystem.HttpCode);
                    errorCode = Utilities.GetLeiaErrorCode(documentsOfFilesystem, out mesg);
                    throw new LeiaException(mesg, errorCode);
                }
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(CreateUploadUrl(serviceId, containerID, tokenSource));
                // When LoginAsync stored credentials, a Basic Authorization header is also set by
                // hand from UserName:Password as UTF-8 Base64. For example, user a with pass b
                // gives Basic YTpi.
                if (CloudContext.Current.Credentials != null)
                {
                    webRequest.Credentials = CloudContext.Current.Credentials;
                    string encodedString = CloudContext.Current.UserName + ":" + CloudContext.Current.Password;
                    encodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes(encodedString));
                    webRequest.Headers["Authorization"] = "Basic " + encodedString;
                }
                if (CloudContext.Current.Proxy != null)
                {
                    webRequest.Proxy = CloudContext.Current.Proxy;
                }
                webRequest.Method = Constants.METHOD_POST;
                // The boundary in this header must match the one in every part and in the closing
                // delimiter. All of them use Constants.BOUNDARY.
                webRequest.ContentType = Constants.MULTIPART_BOUDARY + Constants.BOUNDARY;
                webRequest.Accept = Constants.ACCEPT_ALL;
                using (StreamWriter streamWriter = new StreamWriter(await webRequest.GetRequestStreamAsync()))
                {
                    // The JSON part's media type comes from imageName, while the file part's
                    // Content-Type in CreateBoundaryMessage comes from filePath.
                    string mediaType = GetFileType(imageName);
                    streamWriter.Write(CreateBoundaryMessageAttr(imageName, mediaType, subject));
                    streamWriter.Write(CreateBoundaryMessage(filePath, postData));
                    // Flushes the text parts before the file bytes are written through the stream
                    // from a second GetRequestStreamAsync call. This keeps the headers ahead of
                    // the bytes in the body.
                    streamWriter.Flush();
                    WriteFileByte(filePath, await webRequest.GetRequestStreamAsync());
                    // Closing delimiter: a line break, two hyphens, the boundary, two hyphens and
                    // a final line break.
                    streamWriter.Write(Constants.BREAK_LINE + Constants.DOUBLE_HYPHEN + Constants.BOUNDARY + Constants.DOUBLE_HYPHEN + Constants.BREAK_LINE);
                    streamWriter.Flush();
                    // Getting the response sends the request, and an error status surfaces as a
                    // WebException. The response body is not read.
                    using (HttpWebResponse webResponse = (HttpWebResponse)await webRequest.GetResponseAsync())
                    {
                    }
                }
            }
            catch (WebException wex)
            {
                Logger.WriteError(wex);
                throw wex;
            }
            catch (TaskCanceledException tex)
            {
                Logger.WriteError(tex);
                throw tex;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The base class keeps no token, so setting one has no effect here.
        /// </summary>
        public virtual void SetTokenInfo(CloudTokenInfo x)
        {

        }
        /// <summary>
        /// Returning null means every CloudService in this class is created without token info
        /// unless a subclass overrides this.
        /// </summary>
        public virtual CloudTokenInfo GetTokenInfo()
        {
            return null;
        }
        /// <summary>
        /// Subclasses clear their own session state here; the base does nothing.
        /// </summary>
        public virtual void Clear()
        {

        }
        /// <summary>
        /// Subclasses persist their login state here; the base does nothing.
        /// </summary>
        public virtual void SaveLoginStatus()
        {

        }
        /// <summary>
        /// Authentication data slot for subclasses; nothing in this class reads or writes it.
        /// </summary>
        protected virtual CloudAuthenticationInfo AuthInfo { get; set; }
        /// <summary>
        /// The base never holds a token, so this always reports false unless a subclass overrides
        /// it.
        /// </summary>
        public virtual bool HasToken()
        {
            return false;
        }
    }
}
