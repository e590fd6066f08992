using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using Xunit;

namespace PrintScanHub.Tests
{
    public class CloudModelTests
    {
        /// <summary>
        /// Wraps the JSON as a 200 UTF-8 JSON reply, so the model's parsing runs without a server.
        /// </summary>
        private static CloudResult<T> Reply<T>(string json)
        {
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.OK);
            response.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return new CloudResult<T>() { Response = new CloudResponse() { HttpResponse = response } };
        }

        [Fact]
        public async Task ServiceListIsReadFromTheServersJson()
        {
            // The second service has no serviceIconMedium, so a missing field must not stop the
            // list being read.
            ListService services = await JsonParser.ParseServices(Reply<ListService>(
                "{\"services\":[{\"id\":\"svc1\",\"name\":\"Box\",\"serviceIconMedium\":\"x.png\"},{\"id\":\"svc2\",\"name\":\"Drive\"}]}").Response);

            Assert.Equal(new[] { "svc1", "svc2" }, new[] { services.Services[0].Id, services.Services[1].Id });
        }

        [Fact]
        public async Task ContainerListingIsReadWithItsChildren()
        {
            ListContainer listing = await Reply<ListContainer>(
                "{\"children\":[{\"id\":\"f1\",\"name\":\"Scans\",\"type\":\"container\",\"updated\":\"2024-05-01T10:00:00Z\",\"fileTypeIconSmall\":\"i.png\"}," +
                "{\"id\":\"d1\",\"name\":\"a.pdf\",\"type\":\"document\"}]}").ReadObject();

            Assert.Equal(2, listing.Children.Count);
            Assert.Equal("Scans", listing.Children[0].Name);
            Assert.Equal("container", listing.Children[0].Type);
            // The date is compared as the server's text, so Updated is not converted on the way
            // in.
            Assert.Equal("2024-05-01T10:00:00Z", listing.Children[0].Updated);
            Assert.Equal("d1", listing.Children[1].Id);
        }

        [Fact]
        public void DeepestFolderOfTheChainIsTheUploadTarget()
        {
            DirectoryOnCloud a = new DirectoryOnCloud() { Id = "a", Name = "Docs" };
            DirectoryOnCloud b = new DirectoryOnCloud() { Id = "b", Name = "Work" };
            DirectoryOnCloud c = new DirectoryOnCloud() { Id = "c", Name = "Scans" };
            CloudService cloud = new CloudService(new Service() { Id = "svc1", Name = "Box" });
            cloud.CurrentDirectory = a;
            a.CurrentDirectory = b;
            b.CurrentDirectory = c;

            // The chain is walked down to the directory with no CurrentDirectory. That last
            // directory answers with itself.
            Assert.Same(c, cloud.CurrentDirectory.GetChildDirectoryOnCloud());
            Assert.Same(c, c.GetChildDirectoryOnCloud());
        }

        [Fact]
        public void CloneKeepsTheChainWhenBrowsingRelinksIt()
        {
            // Browsing up cuts the chain (directory.CurrentDirectory = null); a cancelled dialog
            // restores the clone taken when it opened.
            DirectoryOnCloud a = new DirectoryOnCloud() { Id = "a", Name = "Docs" };
            DirectoryOnCloud b = new DirectoryOnCloud() { Id = "b", Name = "Work" };
            a.CurrentDirectory = b;
            // The clone copies the whole chain, so cutting a's link later leaves the snapshot's
            // chain intact.
            DirectoryOnCloud snapshot = a.Clone();

            a.CurrentDirectory = null;

            Assert.Equal("b", snapshot.GetChildDirectoryOnCloud().Id);
            Assert.NotSame(b, snapshot.CurrentDirectory);
            // Once cut, a has no child and is its own upload target.
            Assert.Same(a, a.GetChildDirectoryOnCloud());
        }
    }
}
