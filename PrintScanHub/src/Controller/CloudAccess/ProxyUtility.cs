using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.Common;
using PrintScanHub.Common.CredentialManagement;
using PrintScanHub.View.UserControls;

namespace PrintScanHub.Controller.CloudAccess
{
    /// <summary>
    /// Checks that the cloud service can be reached through the system's proxy, and asks for the
    /// proxy's credentials (ProxySettings) when the proxy wants them. Remembered credentials are
    /// kept in the Windows Credential Manager.
    /// </summary>
    public class ProxyUtility : IProxy
    {
        #region Member variables

        /// <summary>
        /// Name of the remembered proxy credential in the Credential Manager.
        /// </summary>
        private const string PROXY_CREDENTIAL_TARGET = "PrintScanHub_Proxy";

        /// <summary>
        /// CRED_PERSIST_LOCAL_MACHINE: kept for this user on this computer.
        /// </summary>
        private const uint CRED_PERSIST_LOCAL_MACHINE = 2;

        #endregion

        #region Functions

        /// <summary>
        /// OK when the URL is reached directly or through the proxy. When the proxy asks for
        /// credentials, the remembered ones are tried, then the user is asked for them; the answer
        /// stays PROXY_AUTHO_FAIL when those fail too or the dialog is cancelled.
        /// </summary>
        public async Task<SERVERSTATUS> CheckProxyFromServer(string url)
        {
            if (CheckBypassedProxy(url))
            {
                return SERVERSTATUS.OK;
            }
            if (string.IsNullOrEmpty(Proxy.Instance.UserName))
            {
                ReadProxyFromCredential();
            }
            SERVERSTATUS status = await Task.Run(() => CheckProxy(url));
            if (status == SERVERSTATUS.PROXY_AUTHO_FAIL)
            {
                ProxySettings proxySettings = null;
                Utilities.RunInUiThreadSync(() => proxySettings = new ProxySettings());
                await SwitchPages.ShowWindowDialog(proxySettings);
                if (proxySettings.MessageResult == Enum.MSG_RESULT.OK)
                {
                    status = await Task.Run(() => CheckProxy(url));
                    if (status == SERVERSTATUS.OK && Proxy.Instance.ProxyRemember)
                    {
                        SaveProxyToCredential();
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// True when no proxy stands between this computer and the URL.
        /// </summary>
        public bool CheckBypassedProxy(string Url)
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            return proxy == null || proxy.IsBypassed(new Uri(Url));
        }

        /// <summary>
        /// Asks the URL through the system's proxy, with the entered credentials if there are any.
        /// Any HTTP answer of the server is OK; the proxy's 407 is PROXY_AUTHO_FAIL; no answer is
        /// DISCONNECTED.
        /// </summary>
        public SERVERSTATUS CheckProxy(string Url)
        {
            try
            {
                IWebProxy proxy = WebRequest.GetSystemWebProxy();
                if (!string.IsNullOrEmpty(Proxy.Instance.UserName))
                {
                    proxy.Credentials = new NetworkCredential(Proxy.Instance.UserName, Proxy.Instance.PassWord);
                }
                else
                {
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                }
                HttpWebRequest request = WebRequest.CreateHttp(Url);
                request.Proxy = proxy;
                request.Method = "HEAD";
                using (request.GetResponse())
                {
                }
                return SERVERSTATUS.OK;
            }
            catch (WebException ex)
            {
                Logger.WriteError(ex);
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    return SERVERSTATUS.DISCONNECTED;
                }
                return response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired ? SERVERSTATUS.PROXY_AUTHO_FAIL : SERVERSTATUS.OK;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return SERVERSTATUS.DISCONNECTED;
            }
        }

        /// <summary>
        /// Keeps the entered proxy credentials in the Credential Manager.
        /// </summary>
        public bool SaveProxyToCredential()
        {
            byte[] blob = Encoding.Unicode.GetBytes(Proxy.Instance.PassWord ?? string.Empty);
            Utilities.CREDENTIAL credential = new Utilities.CREDENTIAL()
            {
                Type = CredentialType.Generic,
                TargetName = Marshal.StringToCoTaskMemUni(PROXY_CREDENTIAL_TARGET),
                UserName = Marshal.StringToCoTaskMemUni(Proxy.Instance.UserName),
                CredentialBlobSize = (uint)blob.Length,
                CredentialBlob = Marshal.AllocCoTaskMem(Math.Max(blob.Length, 1)),
                Persist = CRED_PERSIST_LOCAL_MACHINE
            };
            try
            {
                Marshal.Copy(blob, 0, credential.CredentialBlob, blob.Length);
                return NativeMethods.CredWrite(ref credential, 0);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
            finally
            {
                Marshal.FreeCoTaskMem(credential.TargetName);
                Marshal.FreeCoTaskMem(credential.UserName);
                Marshal.FreeCoTaskMem(credential.CredentialBlob);
            }
        }

        /// <summary>
        /// Fills Proxy.Instance with the remembered proxy credentials, if there are any.
        /// </summary>
        private void ReadProxyFromCredential()
        {
            try
            {
                IntPtr credentialPtr;
                if (NativeMethods.CredRead(PROXY_CREDENTIAL_TARGET, CredentialType.Generic, 0, out credentialPtr))
                {
                    try
                    {
                        Utilities.CREDENTIAL credential = Marshal.PtrToStructure<Utilities.CREDENTIAL>(credentialPtr);
                        Proxy.Instance.UserName = Marshal.PtrToStringUni(credential.UserName);
                        Proxy.Instance.PassWord = Marshal.PtrToStringUni(credential.CredentialBlob, (int)credential.CredentialBlobSize / 2);
                        Proxy.Instance.ProxyRemember = true;
                    }
                    finally
                    {
                        NativeMethods.CredFree(credentialPtr);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        #endregion
    }
}
