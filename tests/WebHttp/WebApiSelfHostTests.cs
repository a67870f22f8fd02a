/*
 * Runs the services host in debug web mode with the example application's assembly and config
 * copied into its Web/Server directory, then exercises it over HTTP. The collection fixture is
 * created once for the tests in the "Web server" collection. It copies the files, reads the client
 * base address from the server's setup parameters and starts the host. On disposal it stops the
 * host and deletes the copied files. The tests share its HttpClient and block on each request.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Backend.Tests.ServiceModel;
using Lanlavik.Configuration;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.WebHttp
{
    /// <summary>
    /// ServicesHost started as the README says, in debug web mode (/DebugWeb), with the README's example application
    /// (Example.Web.Http.dll and its .dll.config, tests/WebHttp/Example) dropped in its Web/Server; the web server
    /// registers its endpoints with the application directory stand-in that the host fixture starts.
    /// </summary>
    public sealed class WebServerFixture : IDisposable
    {
        public readonly HttpClient Client = new HttpClient();
        public readonly string WebClientDirectory = Path.Combine(ServicesHostFixture.BuiltHostDirectory, "Web", "ClientWeb");
        private readonly string[] _example;
        internal readonly ServicesHostFixture Host;

        public WebServerFixture()
        {
            var host = new DirectoryInfo(ServicesHostFixture.BuiltHostDirectory);
            string webServer = Path.Combine(host.FullName, "Web", "Server");
            // Walks four levels up from the built host directory to reach the repository root,
            // then repeats the host directory's last two folder names under the example's bin
            // folder.
            string exampleBin = Path.Combine(host.Parent.Parent.Parent.Parent.FullName, "tests", "WebHttp", "Example", "bin", host.Parent.Name, host.Name);
            // Matches the assembly and any file whose name starts with it, such as its
            // .dll.config, and maps each one to its target path in Web/Server; Dispose deletes
            // these same paths.
            _example = Directory.GetFiles(exampleBin, "Example.Web.Http.dll*").Select(file => Path.Combine(webServer, Path.GetFileName(file))).ToArray();
            foreach (string file in _example)
            {
                File.Copy(Path.Combine(exampleBin, Path.GetFileName(file)), file, true);
            }

            SetupParameters web = SetupParameters.Load(Path.Combine(webServer, "Parameter.Setup.Config"));
            Client.BaseAddress = new Uri(web.Client.WebApiBaseAddress);

            try
            {
                // The host is started only after the files are copied. If startup throws, Dispose
                // removes the copies before the exception is rethrown.
                Host = new ServicesHostFixture("/DebugWeb");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Host is still null when its construction threw, hence the null check.
            Host?.Dispose();
            Client.Dispose();
            foreach (string file in _example)
            {
                File.Delete(file);
            }
        }
    }

    [CollectionDefinition("Web server")]
    public class WebServerCollection : ICollectionFixture<WebServerFixture>
    {
    }

    [Collection("Web server")]
    public class WebApiSelfHostTests
    {
        private readonly WebServerFixture _fixture;

        public WebApiSelfHostTests(WebServerFixture fixture)
        {
            _fixture = fixture;
        }

        private HttpResponseMessage Send(string path, HttpMethod method = null, string token = null)
        {
            var request = new HttpRequestMessage(method ?? HttpMethod.Get, path);
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            // Blocks on the task; the shared client resolves the relative path against the
            // configured base address.
            return _fixture.Client.SendAsync(request).Result;
        }

        private JObject Json(string path) => JObject.Parse(Send(path).Content.ReadAsStringAsync().Result);

        [Fact]
        public void StartServesOpenApiStaticFilesExplorerVersionedRoutesJwtAndRegistersEndpoints()
        {
            JToken delete = Json("swagger/private/docs/v1")["paths"]["/api/v{version}/persons/{id}"]["delete"];
            Assert.Contains(delete["parameters"], p => (string)p["name"] == "Authorization" && (string)p["in"] == "header");
            Assert.Equal(HttpStatusCode.NotFound, Send("swagger/private/docs/v9").StatusCode);

            string index = File.ReadAllText(Path.Combine(_fixture.WebClientDirectory, "index.html"));
            HttpResponseMessage served = Send("");
            Assert.Equal(index, served.Content.ReadAsStringAsync().Result);
            // The root and an unknown deep path both return the client's index.html, and the root
            // response has no-cache set.
            Assert.True(served.Headers.CacheControl.NoCache);
            Assert.Equal(index, Send("some/deep/link").Content.ReadAsStringAsync().Result);

            Assert.Contains(Json("api/explore")["requests"], r => (string)r["url"] == "api/v{version}/persons/{id}" && (string)r["method"] == "DELETE");

            Assert.Equal("Ada", (string)Json("api/v1/persons/7")["name"]);
            // v0 is not a registered version, so the request answers 400 rather than reaching the
            // action.
            Assert.Equal(HttpStatusCode.BadRequest, Send("api/v0/persons/7").StatusCode);

            HttpResponseMessage refused = Send("api/v1/persons/7", HttpMethod.Delete);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal("Bearer", refused.Headers.WwwAuthenticate.Single().Scheme);
            Assert.Equal(HttpStatusCode.Unauthorized, Send("api/v1/persons/7", HttpMethod.Delete, "not-a-token").StatusCode);

            Func<bool> registered = () => _fixture.Host.ApplicationDirectoryStandIn.GetFullCartography().Value.ServiceHostApplications
                .Any(host => host.PointsOfAccess.Any(point => point.Address.Contains("persons/{id}")));
            // Registration can lag behind the first requests, so this polls up to 100 times at 300
            // ms intervals, about 30 seconds, before asserting.
            for (int wait = 0; wait < 100 && !registered(); wait++)
            {
                Thread.Sleep(300);
            }
            Assert.True(registered());
        }

        [Fact]
        public void ResponseLimitedToSelectedFields()
        {
            // Id is declared two levels below SerializableEntity (Person : Entity): it is selected like the others.
            JObject person = Json("api/v1/persons/3?fields=id,addresses{city}");

            // Property names are sorted so the assertion does not depend on the order of the JSON
            // output.
            Assert.Equal(new[] { "addresses", "id" }, person.Properties().Select(p => p.Name).OrderBy(name => name));
            Assert.Equal(new[] { "city" }, ((JObject)person["addresses"][0]).Properties().Select(p => p.Name));
        }
    }
}
