using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using System.Web.Http;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.IdentityModel;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.WebApi;
using Lanlavik.Web.Http;
using Lanlavik.Web.Http.Controllers;
using Lanlavik.Web.Http.SelfHost;
using Lanlavik.Web.Http.Serialization;
using Lanlavik.Web.Http.Versioning;
using Newtonsoft.Json.Linq;
using Swashbuckle.Application;
using Xunit;

namespace Backend.Tests.WebHttp
{
    /// <summary>The project's WebApiApplication, as the application deriving from the base would declare it.</summary>
    public class TestWebApiApplication : WebApiApplicationBase
    {
        protected override bool HasAnyLinkedSqlInstance => false;

        public override Action<VersionInfoBuilder> SwaggerVersionInfoBuilderConfiguration()
        {
            return builder =>
            {
                builder.Version("v1", "Persons");
                builder.Version("v2", "Persons v2");
            };
        }
    }

    public class Place : SerializableEntity
    {
        public string City { get; set; }
    }

    /// <summary>Two levels below SerializableEntity: its own fields are selected like the others.</summary>
    public class Address : Place
    {
        public string Street { get; set; }
    }

    public class Person : SerializableEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Secret { get; set; }
        public List<Address> Addresses { get; set; }
    }

    [ApiVersionRange(To = "1.0")]
    [RoutePrefix("api/v{version:apiVersion}/persons")]
    public class PersonsV1Controller : ExtendedApiControllerBase<HttpRequestContextBase>
    {
        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Get(int id, string fields = null)
        {
            var person = new Person { Id = id, Name = "v1", Secret = "s", Addresses = new List<Address> { new Address { City = "Lyon", Street = "Rue" } } };
            if (fields != null)
            {
                person.DefineSerialisationFilter(fields);
            }
            return HttpGetResult(new BusinessResult<Person> { Value = person });
        }
    }

    [ApiVersionRange(From = "2.0")]
    [RoutePrefix("api/v{version:apiVersion}/persons")]
    public class PersonsV2Controller : ExtendedApiControllerBase<HttpRequestContextBase>
    {
        [HttpGet, Route("{id:int}"), AllowAnonymous]
        public IHttpActionResult Get(int id) => HttpGetResult(new BusinessResult<Person> { Value = new Person { Id = id, Name = "v2" } });
    }

    /// <summary>Starts the self-host once, on 127.0.0.1, with a loopback Application Directory.</summary>
    public sealed class SelfHostFixture : IDisposable
    {
        public readonly HttpClient Client = new HttpClient();
        public readonly Task<string> Registration;
        private readonly IDisposable _host;
        private readonly HttpListener _directory = new HttpListener();
        private readonly string _webFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "ClientWeb");

        public SelfHostFixture()
        {
            string baseAddress = "http://127.0.0.1:" + Loopback.FreePort() + "/";
            string directoryAddress = "http://127.0.0.1:" + Loopback.FreePort() + "/";
            Directory.CreateDirectory(Path.Combine(_webFolder, "app"));
            File.WriteAllText(Path.Combine(_webFolder, "app", "index.html"), "<html>spa</html>");

            // The WCF client configuration that the server deploys comes from the service model files shipped with ServicesHost.
            string configSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "ServicesHost", "Config");
            foreach (string file in Directory.GetFiles(configSource, "ServicesHost.ServiceModel.*.Config"))
            {
                File.Copy(file, Path.Combine(Lanlavik.IO.PathUtils.GetCurrentAssemblyPath(), Path.GetFileName(file)), true);
            }

            SetupParameters setup = SetupParameters.Load(Path.Combine(configSource, "Parameter.Setup.Config"));
            setup.Client["RadicalApplication"] = "ServicesHost";
            setup.Client["WebApiBaseAddress"] = baseAddress;
            setup.Client["ApplicationDirectoryBaseAddress"] = directoryAddress;
            setup.Client["ActivateWebAPIAuthentication"] = true;
            setup.Diagnostic["IsAzure"] = false;
            SetupParameters.Default = setup;

            _directory.Prefixes.Add(directoryAddress + "WebApi/");
            _directory.Start();
            Registration = _directory.GetContextAsync().ContinueWith(t =>
            {
                using (var reader = new StreamReader(t.Result.Request.InputStream))
                {
                    string body = reader.ReadToEnd();
                    t.Result.Response.StatusCode = 204;
                    t.Result.Response.Close();
                    return t.Result.Request.Url.AbsolutePath + " " + body;
                }
            });

            VersionConfiguration.Instance.AddVersion("1.0");
            VersionConfiguration.Instance.AddVersion("2.0");
            CallContext.LogicalSetData("WebHostManager.IsModeDev", true);
            // The base type comes from the progiciel's IP.Web.Http.dll, which is not in this repository.
            typeof(WebHostManager).Assembly.GetType("Lanlavik.ServiceModel.WebApi.WebApiLoadHelper")
                .GetField("_baseType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, typeof(TestWebApiApplication).BaseType);
            WebHostManager.RegisterStartingInfo(typeof(TestWebApiApplication).Assembly.GetName().Name, typeof(TestWebApiApplication).FullName);

            // As ServicesHost does before it mounts the web servers.
            ConfigDeployment.DeployServeurConfiguration("ServicesHost", Lanlavik.IO.PathUtils.GetCurrentAssemblyPath(), TypeHost.ServicesHostTools);

            var marshal = new WebApiMarshalByRefType();
            _host = marshal.Start();
            Client.BaseAddress = new Uri(marshal.GetServerUrl());
        }

        public void Dispose()
        {
            _host.Dispose();
            _directory.Close();
            Client.Dispose();
            Directory.Delete(_webFolder, true);
        }
    }

    /// <summary>The host sets process-wide parameters, so its tests run apart from the others.</summary>
    [CollectionDefinition("WebHttp self-host", DisableParallelization = true)]
    public class SelfHostCollection : ICollectionFixture<SelfHostFixture>
    {
    }

    [Collection("WebHttp self-host")]
    public class WebApiSelfHostTests
    {
        private readonly SelfHostFixture _fixture;

        public WebApiSelfHostTests(SelfHostFixture fixture)
        {
            _fixture = fixture;
        }

        private static string Token() => JsonWebTokenHelper.GenerateToken(Encoding.ASCII.GetBytes("a-test-secret-long-enough-for-hmac-sha256"), "", "tests", new Claim[0], 5);

        private HttpResponseMessage Get(string path, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return _fixture.Client.SendAsync(request).Result;
        }

        [Fact]
        public void J8_SelfHostServesExplorerVersionsJwtOpenApiStaticFilesAndRegistersEndpoints()
        {
            JObject explorer = JObject.Parse(Get("api/explore").Content.ReadAsStringAsync().Result);
            Assert.Contains(explorer["requests"], r => (string)r["url"] == "api/v{version}/persons/{id}" && (string)r["method"] == "GET");

            Assert.Equal("v2", (string)JObject.Parse(Get("api/v2/persons/7").Content.ReadAsStringAsync().Result)["name"]);
            Assert.Equal(HttpStatusCode.BadRequest, Get("api/v0/persons/7").StatusCode);

            HttpResponseMessage refused = Get("api/v1/persons/7");
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal("Bearer", refused.Headers.WwwAuthenticate.Single().Scheme);
            Assert.Equal(HttpStatusCode.Unauthorized, Get("api/v1/persons/7", "not-a-token").StatusCode);
            Assert.Equal("v1", (string)JObject.Parse(Get("api/v1/persons/7", Token()).Content.ReadAsStringAsync().Result)["name"]);

            JObject openApi = JObject.Parse(Get("swagger/private/docs/v1").Content.ReadAsStringAsync().Result);
            JToken operation = openApi["paths"]["/api/v{version}/persons/{id}"]["get"];
            Assert.Contains(operation["parameters"], p => (string)p["name"] == "Authorization" && (string)p["in"] == "header");
            Assert.Equal(HttpStatusCode.NotFound, Get("swagger/private/docs/v9").StatusCode);

            HttpResponseMessage index = Get("");
            Assert.Equal("<html>spa</html>", index.Content.ReadAsStringAsync().Result);
            Assert.True(index.Headers.CacheControl.NoCache);
            Assert.Equal("<html>spa</html>", Get("some/deep/link").Content.ReadAsStringAsync().Result);

            Assert.True(_fixture.Registration.Wait(TimeSpan.FromSeconds(30)));
            Assert.StartsWith("/WebApi/webapihost ", _fixture.Registration.Result);
            Assert.Contains("persons/{id}", _fixture.Registration.Result);
        }

        [Fact]
        public void J9_ResponseLimitedToSelectedFields()
        {
            JObject person = JObject.Parse(Get("api/v1/persons/3?fields=name,addresses{city}", Token()).Content.ReadAsStringAsync().Result);

            Assert.Equal(new[] { "name", "addresses" }, person.Properties().Select(p => p.Name));
            Assert.Equal(new[] { "city" }, ((JObject)person["addresses"][0]).Properties().Select(p => p.Name));
        }
    }
}
