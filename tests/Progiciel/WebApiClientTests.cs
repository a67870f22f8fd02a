/*
 * Tests WebApiRequestHelper against ItemsApi, an HttpListener server on a free loopback port
 * served by a background thread. The helper first posts credentials to the token route, then sends
 * the token as a Bearer header on each call. Any request the server does not recognise gets a 401.
 * The tests set process-wide state (StandardParameters, ServiceContext.TestContext,
 * TestServiceProvider, TokensContext), so the class runs in the shared-settings collection and
 * restores most of that state in finally. The last test checks only how the authentication URL is
 * derived from a request URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Lanlavik.Data;
using Lanlavik.Progiciel.Security;
using Lanlavik.Progiciel.ServiceModel;
using Lanlavik.Progiciel.ServiceModel.Runtime;
using Lanlavik.Progiciel.ServiceModel.WebApiClient;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Security;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>The Web API client's get, post, put and delete, authenticated on a small Web API on loopback.</summary>
    [Collection("Progiciel shared settings")]
    public class WebApiClientTests
    {
        /// <summary>The application's Web API as the client sees it: a token route and an items route.</summary>
        private sealed class ItemsApi : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string BaseAddress;
            /// <summary>
            /// Written by the server thread and read by the test after the delete call has
            /// returned.
            /// </summary>
            public string LastDeleted;
            /// <summary>
            /// Counts down the uploads still to refuse. Each refused upload uses up one.
            /// </summary>
            public int RefusedUploads;

            public ItemsApi()
            {
                // The port is chosen free first and then bound.
                BaseAddress = "http://127.0.0.1:" + Loopback.FreePort() + "/";
                _listener.Prefixes.Add(BaseAddress);
                _listener.Start();
                // The thread is a background thread, so it never keeps the process alive. Dispose
                // closes the listener, GetContext then throws, and the loop returns.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); } catch (Exception) { return; }
                    // The body is read before routing because the token route parses it and POST
                    // uses it in its answer.
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string path = context.Request.Url.AbsolutePath;
                    // A request that matches no branch below answers 401: wrong credentials, a
                    // refused upload, or a missing or wrong token.
                    int status = 401;
                    string answer = "";
                    if (path == "/api/v1/access-tokens")
                    {
                        var credentials = JObject.Parse(body);
                        // The login, the password and the ClientId taken from the caller's context
                        // must all match before a token is issued.
                        if ((string)credentials["UserLogin"] == "alice" && (string)credentials["UserPassword"] == "Secret-42" && (string)credentials["ClientId"] == "C42")
                        {
                            status = 201;
                            // The token is sent back as a JSON string, quotes included.
                            answer = "\"token-of-alice\"";
                        }
                    }
                    else if (RefusedUploads > 0 && path.EndsWith("/files", StringComparison.Ordinal))
                    {
                        // The token expired on its way: the upload is refused once with 401.
                        RefusedUploads--;
                    }
                    else if (context.Request.Headers["Authorization"] == "Bearer token-of-alice")
                    {
                        switch (context.Request.HttpMethod)
                        {
                            case "GET": status = 200; answer = "{\"Id\":1,\"Name\":\"first\"}"; break;
                            // A POST to /files answers Id 3 with Name "upload" only if the body
                            // holds the file's content "minutes", otherwise "no file". Any other
                            // POST echoes Name with Id 2, so posting "second" gives
                            // {"Id":2,"Name":"second"}.
                            case "POST": status = 201; answer = path.EndsWith("/files", StringComparison.Ordinal) ? "{\"Id\":3,\"Name\":\"" + (body.Contains("minutes") ? "upload" : "no file") + "\"}" : "{\"Id\":2,\"Name\":" + JObject.Parse(body)["Name"].ToString(Newtonsoft.Json.Formatting.None) + "}"; break;
                            case "PUT": status = 200; break;
                            // The deleted path is recorded so the test can check which URL the
                            // helper built.
                            case "DELETE": status = 200; LastDeleted = path; break;
                        }
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    // The status and content type are set before the body is written, since
                    // HttpListener sends headers with the first write.
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose() { _listener.Close(); }
        }

        /// <summary>
        /// The item exchanged with the server. Its public properties match the JSON keys.
        /// </summary>
        public class Item
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void ClientAuthenticatesThenGetsPostsPutsAndDeletes()
        {
            StandardServiceParametersBase previous = StandardServiceParametersBase.StandardParameters;
            StandardServiceParametersBase.StandardParameters = new ServiceParameters(Side.Server);
            // The context supplies ClientId C42, which the token route checks.
            ServiceContext.TestContext = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" };
            // A new TokensContext holds no token, so the first call must authenticate.
            TokensContextAccessor.Instance.TokensContext = new TokensContext();
            try
            {
                using (var api = new ItemsApi())
                {
                    var helper = new WebApiRequestHelper(new WebApiRequestHelperParameter { UserLogon = "alice", UserPassword = "Secret-42" });
                    string items = api.BaseAddress + "api/v1/items";

                    // This GET first gets a token, then sends the request with it.
                    BusinessResult<Item> got = helper.LaunchGetRequest<Item>(items + "/1");
                    Assert.True(got.IsSuccess, got.GetAllViolationMessages());
                    Assert.Equal("first", got.Value.Name);
                    // Id 2 comes from the server's POST echo.
                    Assert.Equal(2, helper.LaunchPostRequest<Item, Item>(items, new Item { Name = "second" }).Value.Id);
                    Assert.True(helper.LaunchPutRequest(items + "/2", new Item { Id = 2, Name = "renamed" }).IsSuccess);
                    Assert.True(helper.LaunchDeleteRequest<Item>(items + "/2", null).IsSuccess);
                    Assert.Equal("/api/v1/items/2", api.LastDeleted);

                    var intruder = new WebApiRequestHelper(new WebApiRequestHelperParameter { UserLogon = "alice", UserPassword = "wrong" });
                    // The wrong password is refused at the token route, so the GET fails instead
                    // of being sent.
                    Assert.False(intruder.LaunchGetRequest<Item>(items + "/1").IsSuccess);
                }
            }
            finally
            {
                ServiceContext.TestContext = null;
                StandardServiceParametersBase.StandardParameters = previous;
            }
        }

        /// <summary>A UI thread's context while the thread waits on a call: what is posted to it never runs.</summary>
        private sealed class BlockedUiContext : SynchronizationContext
        {
            /// <summary>
            /// Dropping every post means any continuation the helper sends back to this context
            /// never runs, so the upload returns only if it does not depend on one.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { }
        }

        [Fact]
        public void MultipartUploadFromAWaitingUiThreadReturns()
        {
            StandardServiceParametersBase previous = StandardServiceParametersBase.StandardParameters;
            StandardServiceParametersBase.StandardParameters = new ServiceParameters(Side.Server);
            TokensContextAccessor.Instance.TokensContext = new TokensContext();
            try
            {
                using (var api = new ItemsApi())
                {
                    var helper = new WebApiRequestHelper(new WebApiRequestHelperParameter { UserLogon = "alice", UserPassword = "Secret-42" });
                    BusinessResult<Item> uploaded = null;
                    Exception failure = null;
                    // This thread plays the UI thread: the blocked context and the client context
                    // are set on it alone.
                    var ui = new Thread(() =>
                    {
                        SynchronizationContext.SetSynchronizationContext(new BlockedUiContext());
                        ServiceContext.TestContext = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" };
                        try
                        {
                            uploaded = helper.LaunchMultiPartRequest<Item>(api.BaseAddress + "api/v1/files",
                                new Dictionary<string, string> { { "Name", "upload" } },
                                new Dictionary<string, Stream> { { "file", new MemoryStream(Encoding.UTF8.GetBytes("minutes")) } });
                        }
                        catch (Exception e)
                        {
                            failure = e;
                        }
                        finally
                        {
                            ServiceContext.TestContext = null;
                        }
                    }) { IsBackground = true };
                    ui.Start();
                    // A 30-second Join turns a hang into a failure instead of a stuck test run.
                    Assert.True(ui.Join(TimeSpan.FromSeconds(30)), "The upload never returned to the UI thread.");
                    // The exception is checked first, so a throw is reported before uploaded is
                    // read.
                    Assert.Null(failure);
                    Assert.True(uploaded.IsSuccess, uploaded.GetAllViolationMessages());
                    // Id 3 is the /files answer.
                    Assert.Equal(3, uploaded.Value.Id);
                }
            }
            finally
            {
                StandardServiceParametersBase.StandardParameters = previous;
            }
        }

        /// <summary>A client application's provider: its client context is seen from every thread.</summary>
        private sealed class ClientProvider : Lanlavik.ServiceModel.IServiceProvider, IServiceProviderForMWC
        {
            public ClientContextBase ClientContext { get; set; }
            /// <summary>
            /// True on every thread, so the context is found whatever thread the helper runs on.
            /// </summary>
            public bool IsCurrentThreadOwner => true;
            /// <summary>
            /// Only the client context is used. Any other service request throws.
            /// </summary>
            public TService GetService<TService>() { throw new NotSupportedException(); }
        }

        [Fact]
        public void MultipartUploadRefusedOnceIsSentAgainWithItsFile()
        {
            StandardServiceParametersBase previous = StandardServiceParametersBase.StandardParameters;
            StandardServiceParametersBase.StandardParameters = new ServiceParameters(Side.ClientSide);
            var context = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" };
            ServiceProviderHelperBase.TestServiceProvider = new ClientProvider { ClientContext = context };
            TokensContextAccessor.Instance.TokensContext = new TokensContext();
            // A token saved beforehand under the tenant scheme of this context lets a helper with
            // no login send requests straight away.
            TokensContextAccessor.Instance.TokensContext.SaveTokens("token-of-alice", "", new AuthenticationInfoProvider().GetTenantScheme(string.Empty, context));
            try
            {
                // The first upload is refused with 401. Name "upload" comes back only if the
                // second send again carries the file's bytes, because a send without them is
                // answered "no file".
                using (var api = new ItemsApi { RefusedUploads = 1 })
                {
                    var helper = new WebApiRequestHelper(new WebApiRequestHelperParameter());
                    BusinessResult<Item> uploaded = helper.LaunchMultiPartRequest<Item>(api.BaseAddress + "api/v1/files",
                        new Dictionary<string, string> { { "Name", "upload" } },
                        new Dictionary<string, Stream> { { "file", new MemoryStream(Encoding.UTF8.GetBytes("minutes")) } });
                    Assert.True(uploaded.IsSuccess, uploaded.GetAllViolationMessages());
                    Assert.Equal("upload", uploaded.Value.Name);
                }
            }
            finally
            {
                ServiceProviderHelperBase.TestServiceProvider = null;
                StandardServiceParametersBase.StandardParameters = previous;
            }
        }

        /// <summary>
        /// A versioned API path with a query maps to its version's access-tokens route. A path
        /// without a version, or the application root, maps to api/authentication.
        /// </summary>
        [Theory]
        [InlineData("http://h/app/api/v2/items/1?x=1", "http://h/app/api/v2/access-tokens")]
        [InlineData("http://h/app/api/items/1", "http://h/app/api/authentication")]
        [InlineData("http://h/app/", "http://h/app/api/authentication")]
        public void TokenIsAskedAtTheAuthenticationRouteOfTheRequestedApi(string request, string authentication)
        {
            // The client is built from the request URL alone, and the check is whether
            // BuildAuthenticateWebApiUrl derives the expected route.
            var authenticationClient = new Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal.WebApiAuthentication(request, new WebApiRequestHelperParameter(), TokensContextAccessor.Instance);
            Assert.Equal(authentication, authenticationClient.BuildAuthenticateWebApiUrl());
        }
    }
}
