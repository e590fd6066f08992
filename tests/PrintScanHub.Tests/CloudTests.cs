/*
 * Tests the cloud client end to end against an HttpServiceHost that serves a temporary folder.
 * Each top-level subfolder acts as one service of a single account, and user.txt holds the display
 * name. The constructor gives each test a fresh folder and host, swaps the client-assertion signer
 * for a locally generated RSA key and points the certification URL at the host; Dispose stops the
 * host and deletes the folder. SignIn drives the login view model through the authorize redirect
 * and token request, SignedInAccess turns its tokens into a logged-on CloudAccess, and List reads
 * one container's children sorted by date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.Model.PullScan;
using DocumentDevicePortalLibrary.ViewModel.CloudAccess;
using PrintScanHub.Common;
using PrintScanHub.Controller.CloudAccess;
using PrintScanHub.Controller.PullScan;
using PrintScanHub.Extensions;
using PrintScanHub.OEM;
using ServiceHost;
using Xunit;

namespace PrintScanHub.Tests
{
    /// <summary>
    /// Cloud access against the stand-in server on 127.0.0.1. CloudContext is shared by
    /// the whole process and a refresh saves the user settings, hence the collection.
    /// </summary>
    [Collection("User settings")]
    public class CloudTests : IDisposable
    {
        /// <summary>
        /// Uploads and downloads are compared byte for byte against this array, so any round trip
        /// must return it unchanged.
        /// </summary>
        private static readonly byte[] PdfBytes = Encoding.ASCII.GetBytes("%PDF-1.4 cloud test\n%%EOF\n");

        /// <summary>
        /// A GUID in "N" format (32 hex digits, no hyphens) makes the folder unique to each test
        /// instance.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "psh-cloud-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Its BaseUrl serves as the authorize host, the token host and the cloud base path alike.
        /// </summary>
        private readonly HttpServiceHost m_Host;

        /// <summary>
        /// One account with two services: Drive (Scans/2024, Scans/a.pdf, photo.png) and Box (empty).
        /// </summary>
        public CloudTests()
        {
            // Creating Drive/Scans/2024 also creates Drive and Scans; 2024 stays the only
            // subfolder of Scans, which the two-level browsing test relies on.
            Directory.CreateDirectory(Path.Combine(m_Folder, "Drive", "Scans", "2024"));
            Directory.CreateDirectory(Path.Combine(m_Folder, "Box"));
            // Read back as the display name "Test User" by the sign-in tests.
            File.WriteAllText(Path.Combine(m_Folder, "user.txt"), "Test User\n");
            File.WriteAllBytes(Path.Combine(m_Folder, "Drive", "Scans", "a.pdf"), PdfBytes);
            // Placed at the Drive root so the faultstring test can ask for it as a PDF.
            File.WriteAllBytes(Path.Combine(m_Folder, "Drive", "photo.png"), new byte[] { 137, 80, 78, 71 });
            m_Host = new HttpServiceHost(m_Folder);
            // Both this adapter and the URL below are static and stay set after the test; the
            // xUnit collection keeps these tests from running at the same time.
            CryptographyAdapter.cryptographyadapter = new TestKey();
            OEMString.URL_CLOUD_CERTIFICATION = m_Host.BaseUrl;
        }

        public void Dispose()
        {
            // Stops the host first, then deletes the folder recursively, including every file the
            // tests wrote into it.
            m_Host.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Signs the client assertion with a key made here (the program's key is withheld).
        /// </summary>
        private class TestKey : CryptographyAdapter
        {
            /// <summary>
            /// Generated once per TestKey instance, so each test signs with its own key.
            /// </summary>
            private readonly RSA m_Key = RSA.Create(2048);

            public override byte[] GetSecretKey(string part1, string part2)
            {
                // Signs the UTF-8 bytes of both parts joined by a dot, as in a JWT signing input,
                // using RSA PKCS#1 v1.5 over SHA-256.
                return m_Key.SignData(Encoding.UTF8.GetBytes(part1 + "." + part2), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>
        /// The sign-in window's steps: the authorize URL, the redirect carrying the code
        /// (Navigating), the token request (Navigated) and its check, as CloudBridgeLoginWindow does.
        /// </summary>
        private async Task<AuthResult> SignIn()
        {
            // One instance must serve all three steps: Navigated receives no code, so it can only
            // use what Navigating recorded.
            CloudBridgeLoginViewModel viewModel = new CloudBridgeLoginViewModel();
            string url = viewModel.NavigateWebToAuthorizationURL(m_Host.BaseUrl, Constants.AUTHENTICATE_CLIENT_ID,
                m_Host.BaseUrl + "/authorize.json", Constants.AUTHENTICATE_SCOPE,
                Constants.AUTHENTICATE_REQUEST_URL_FOR_AUTHORIZE, Constants.AUTHENTICATE_REQUEST_URL_FOR_ACCESSTOKEN);
            // With redirects off, the Location header carrying the code is read rather than
            // followed, the way the sign-in window intercepts navigation.
            using (HttpClient browser = new HttpClient(new HttpClientHandler() { AllowAutoRedirect = false }))
            {
                HttpResponseMessage redirect = await browser.GetAsync(url);
                // Navigating must accept the code-bearing redirect; false would mean the view
                // model did not recognize it.
                Assert.True(viewModel.Navigating(redirect.Headers.Location.AbsoluteUri));
            }
            // Navigated returns the raw token reply, which AuthResult wraps so callers can
            // validate it and extract tokens.
            return new AuthResult(await viewModel.Navigated(Constants.AUTHENTICATE_GET_ACCESSTOKEN_HEADER, Constants.AUTHENTICATE_CLIENT_ASSERTION_TYPE));
        }

        /// <summary>
        /// A cloud access as the program makes it, signed in, aimed at the stand-in.
        /// </summary>
        private async Task<CloudAccess> SignedInAccess()
        {
            CloudAccess cloudAccess = new CloudAccess(new LeiaAccess());
            // CloudContext.Current is process-wide, so the base path is set again before every
            // LogOn.
            CloudContext.Current.Settings.BaseClouldPath = m_Host.BaseUrl;
            cloudAccess.LogOn((await SignIn()).GetToken());
            return cloudAccess;
        }

        private static async Task<List<Child>> List(CloudAccess cloudAccess, string service, string container)
        {
            // Any failed listing fails the test here rather than later in ReadObject.
            CloudResult<ListContainer> result = await cloudAccess.CloudBridgeAccess.GetContainers(service, container, null);
            Assert.True(result.IsSuccess);
            List<Child> children = (await result.ReadObject()).Children;
            // SortData takes the list by ref, so callers use whatever list it leaves in children.
            Utilities.SortData(ref children, SORT_TYPE.DATE, true);
            return children;
        }

        [Fact]
        public async Task SignInWithACodeLogsOnAndReadsTheUsersName()
        {
            AuthResult result = await SignIn();
            Assert.Equal(Enum.LIEA_LOGIN_ERROR_CODE.SUCCESS, result.ValidateAccessToken());
            // An error reply maps to OTHER_ERROR instead of SUCCESS.
            Assert.Equal(Enum.LIEA_LOGIN_ERROR_CODE.OTHER_ERROR, new AuthResult("{\"error\":\"access_denied\"}").ValidateAccessToken());
            // A token reply without a refresh token gives no tokens.
            Assert.Null(new AuthResult("{\"access_token\":\"a\"}").GetToken());

            CloudAccess cloudAccess = new CloudAccess(new LeiaAccess());
            CloudContext.Current.Settings.BaseClouldPath = m_Host.BaseUrl;
            cloudAccess.LogOn(result.GetToken());
            Assert.True(cloudAccess.CloudBridgeAccess.HasToken());
            // After LogOn the tokens alone are enough for LoginAsync to succeed against the base
            // path.
            Assert.True((await cloudAccess.CloudBridgeAccess.LoginAsync(CloudContext.Current.Settings.BaseClouldPath, null)).IsSuccess);
            CloudResult<UserInfo> user = await cloudAccess.CloudBridgeAccess.GetDislayUserName(null);
            Assert.Equal("Test User", (await user.ReadObject()).DisplayName);
        }

        [Fact]
        public async Task ServiceListNamesEveryServiceOfTheAccount()
        {
            CloudAccess cloudAccess = await SignedInAccess();

            CloudResult<ListService> result = await cloudAccess.CloudBridgeAccess.GetServicesAsync(null);

            // The names are sorted before comparing, so the server's order does not matter.
            Assert.Equal(new[] { "Box", "Drive" }, (await result.ReadObject()).Services.Select(s => s.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task AnUnknownAccessTokenIsRefreshedOnceAndTheRequestRetried()
        {
            CloudTokenInfo signedIn = (await SignIn()).GetToken();
            LeiaAccess access = new LeiaAccess();
            CloudContext.Current.Settings.BaseClouldPath = m_Host.BaseUrl;
            // Pairs a valid refresh token with an access token the server does not know, so the
            // first request is refused and must be refreshed.
            access.SetTokenInfo(new CloudTokenInfo("unknown-token", signedIn.RefreshToken));

            CloudResult<ListService> result = await access.GetServicesAsync(null);

            Assert.True(result.IsSuccess);
            // The refreshed access token replaces the unknown one, while the refresh token stays
            // as it was.
            Assert.NotEqual("unknown-token", access.GetTokenInfo().AccessToken);
            Assert.Equal(signedIn.RefreshToken, access.GetTokenInfo().RefreshToken);

            // A refresh token the server refuses ends the session.
            access.SetTokenInfo(new CloudTokenInfo("unknown-token", "unknown-refresh-token"));
            // A failed refresh surfaces as a thrown LeiaException, not as an unsuccessful result.
            LeiaException failed = await Assert.ThrowsAsync<LeiaException>(() => access.GetServicesAsync(null));
            Assert.Equal(Enum.LIEA_ERROR_CODE.REFRESH_TOKEN_FAILD, failed.ErrorCode);
            // An upload of a scan then ends in the status that the scan page answers.
            Assert.Equal(Enum.SAVE_IMAGE_STATUS.REFRESH_TOKEN_FAILD, await PrintScanHub.Controller.PullScan.SaveFactory.SaveImageFromCloud(
                access, "Drive", "/Scans", Path.Combine(m_Folder, "scan.pdf"), new System.Threading.CancellationTokenSource()));
        }

        [Fact]
        public async Task AKeptSignInStartsSignedInUntilTheUserSignsOut()
        {
            // Saved so the finally block can restore the user's real setting, because the test
            // persists its own values.
            bool kept = Properties.Settings.Default.KeepMeLoggedIn;
            try
            {
                // Set before SaveLoginStatus, which consults it to decide whether the sign-in is
                // kept.
                Properties.Settings.Default.KeepMeLoggedIn = true;
                (await SignedInAccess()).CloudBridgeAccess.SaveLoginStatus();

                // The next start: only the refresh token was kept.
                CloudAccess next = new CloudAccess(new LeiaAccess());
                CloudContext.Current.Settings.BaseClouldPath = m_Host.BaseUrl;
                // A fresh CloudAccess starts in LOGON from the saved state alone, without any call
                // to LogOn.
                Assert.Equal(CloudAccess.ACCESS_STATUS.LOGON, next.AccessStatus);
                // The first request succeeds with only the kept refresh token.
                Assert.Equal("Test User", (await (await next.CloudBridgeAccess.GetDislayUserName(null)).ReadObject()).DisplayName);

                // Signing out, as LoginInfomation does, forgets it.
                next.LogOut();
                Properties.Settings.Default.KeepMeLoggedIn = false;
                next.CloudBridgeAccess.SaveLoginStatus();
                // With KeepMeLoggedIn false and saved, the next CloudAccess starts in LOGOFF.
                Assert.Equal(CloudAccess.ACCESS_STATUS.LOGOFF, new CloudAccess(new LeiaAccess()).AccessStatus);
            }
            finally
            {
                // Restored and saved even when an assertion failed, so later runs see the original
                // setting.
                Properties.Settings.Default.KeepMeLoggedIn = kept;
                Properties.Settings.Default.Save();
            }
        }

        [Fact]
        public async Task BrowsingListsTheFoldersOfTwoLevels()
        {
            CloudAccess cloudAccess = await SignedInAccess();

            List<Child> top = await List(cloudAccess, "Drive", Constants.VALUE_CSB_ROOT_CONTAINER);
            // Drive's root also holds photo.png, yet only Scans comes back, so GetContainers
            // yields folders only.
            Assert.Equal(new[] { "Scans" }, top.Select(c => c.Name));
            // A child's Id serves as the container argument for the next level down.
            List<Child> scans = await List(cloudAccess, "Drive", top[0].Id);
            Assert.Equal(new[] { "2024" }, scans.Select(c => c.Name));
            Assert.Equal(Constants.BROWSE_FILE_CONTAINER, scans[0].Type);
        }

        [Fact]
        public async Task AnUploadedScanIsStoredInTheChosenFolder()
        {
            CloudAccess cloudAccess = await SignedInAccess();
            string scan = Path.Combine(m_Folder, "scan.pdf");
            File.WriteAllBytes(scan, PdfBytes);

            // The target folder is given as a slash-separated path within the service.
            await cloudAccess.CloudBridgeAccess.UploadImage("Drive", "/Scans/2024", new Dictionary<string, string>(),
                "scan.pdf", scan, string.Empty, new System.Threading.CancellationTokenSource());

            Assert.Equal(PdfBytes, File.ReadAllBytes(Path.Combine(m_Folder, "Drive", "Scans", "2024", "scan.pdf")));

            // A scan page that closes while another one saves leaves that save its token source.
            SaveCtrl.IsSaving = true;
            // Kept in a local so the save below uses the very token source that Dispose saw.
            System.Threading.CancellationTokenSource saving = SaveCtrl.SaveTokenSource = new System.Threading.CancellationTokenSource();
            // Disposing a scan page while IsSaving is true must leave the shared token source
            // uncancelled.
            new SaveCtrl(new ScanSaveOption(), cloudAccess).Dispose();
            // Reset so later tests do not see a save still in progress.
            SaveCtrl.IsSaving = false;
            // A successful save here shows the source survived the Dispose above.
            Assert.Equal(Enum.SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS, await SaveFactory.SaveImageFromCloud(cloudAccess.CloudBridgeAccess, "Drive", "/Scans", scan, saving));
            Assert.Equal(PdfBytes, File.ReadAllBytes(Path.Combine(m_Folder, "Drive", "Scans", "scan.pdf")));
        }

        [Fact]
        public async Task ADocumentIsDownloadedThroughItsTask()
        {
            CloudAccess cloudAccess = await SignedInAccess();
            CloudResult<ListDocumentResult> listing = await cloudAccess.CloudBridgeAccess.GetDocuments("Drive", "/Scans", null);
            // Single passes only because Scans holds exactly one document, a.pdf, next to the 2024
            // folder.
            Child document = (await listing.ReadObject()).Children.Single(c => c.Type == Constants.BROWSE_FILE_DOCUMENT);
            string path = Path.Combine(m_Folder, "download");
            DownloadCtrl downloadCtrl = new DownloadCtrl(cloudAccess, new DownloadData()
            {
                Path = path,
                Data = new List<Child>() { document },
                Type = (int)Enum.DOWNLOAD_TYPE.PDF
            });

            DownloadDocumentError result = await Task.Run(() => downloadCtrl.StartDownload(document, "a.pdf", new System.Threading.CancellationTokenSource()));

            Assert.Equal((int)Enum.LIEA_ERROR_CODE.NO_ERROR, result.ErrorCode);
            // The path is joined with a backslash, as the download writes it on Windows.
            Assert.Equal(PdfBytes, File.ReadAllBytes(path + "\\" + "a.pdf"));

            // A folder where the file goes cannot be written: the user is told so.
            File.Delete(path + "\\" + "a.pdf");
            // A directory with the file's name makes the write fail, and that failure maps to
            // UNAUTHORIZED_LOCAL.
            Directory.CreateDirectory(path + "\\" + "a.pdf");
            result = await Task.Run(() => downloadCtrl.StartDownload(document, "a.pdf", new System.Threading.CancellationTokenSource()));
            Assert.Equal((int)Enum.LIEA_ERROR_CODE.UNAUTHORIZED_LOCAL, result.ErrorCode);
        }

        [Fact]
        public async Task AFaultstringOfTheServerIsMappedToItsCode()
        {
            CloudAccess cloudAccess = await SignedInAccess();
            string path = Path.Combine(m_Folder, "download");
            // The target folder exists beforehand, so only the server's refusal can stop the
            // write.
            Directory.CreateDirectory(path);

            // The hub converts nothing, so asking a PNG for PDF is refused with a faultstring.
            DownloadDocumentError result = await Task.Run(() => cloudAccess.CloudBridgeAccess.DownloadDocumentAsync(
                "Drive", "/photo.png", "photo.pdf", path, new System.Threading.CancellationTokenSource()));

            // The faultstring is mapped to UNAUTHORIZED_UP, and its text is passed on in
            // ErrorContent.
            Assert.Equal((int)Enum.LIEA_ERROR_CODE.UNAUTHORIZED_UP, result.ErrorCode);
            Assert.StartsWith("unsupported", result.ErrorContent);
            // A refused conversion leaves no partial file behind.
            Assert.False(File.Exists(path + "\\" + "photo.pdf"));
        }

        [Fact]
        public async Task TheConnectedServicesLeaveOutAServiceThatAnswersWithAnError()
        {
            CloudAccess cloudAccess = await SignedInAccess();
            foreach (Service service in (await (await cloudAccess.CloudBridgeAccess.GetServicesAsync(null)).ReadObject()).Services)
            {
                // Each service is registered as a clone, so ServiceInfo does not share the object
                // read from the listing.
                cloudAccess.ListCloudService.Add(new DocumentDevicePortalLibrary.Entities.CloudService(service.Clone()));
            }
            // Removed after the services were registered, so Box is still listed but now answers
            // with an error.
            Directory.Delete(Path.Combine(m_Folder, "Box"), true);

            List<DocumentDevicePortalLibrary.Entities.CloudService> connected = await cloudAccess.GetConnectedCloudServiceListAsync();

            // Compared by ServiceInfo.Id, which the expected value shows is the folder name here.
            Assert.Equal(new[] { "Drive" }, connected.Select(c => c.ServiceInfo.Id));
        }
    }
}
