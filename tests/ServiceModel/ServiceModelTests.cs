using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Backend.Tests.Core;
using Lanlavik.Configuration;
using Lanlavik.Deployment;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Activation;
using Lanlavik.ServiceModel.Compression;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Lanlavik.ServiceModel.Security;
using Lanlavik.ServiceModel.Serialization;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace Backend.Tests.ServiceModel
{
    /// <summary>
    /// Every test in this class gets the same ServicesHostFixture and ShippedSqlServer instances,
    /// and xUnit runs tests of one collection one after another, which the tests that stop and
    /// restart the shared host rely on.
    /// </summary>
    [Collection("ServicesHost")]
    public class ServiceModelTests
    {
        private readonly ServicesHostFixture _host;
        private readonly SqlServerStandIn _server;

        /// <summary>
        /// xUnit builds a new instance for each test, so the client configuration is loaded again
        /// on the calling thread's provider before every test, whatever an earlier test left there.
        /// </summary>
        public ServiceModelTests(ServicesHostFixture host, ShippedSqlServer server)
        {
            _host = host;
            _server = server.StandIn;
            ServicesHostFixture.UseClientConfiguration();
        }

        [Fact]
        public void ServicesHost_deploys_its_configuration_opens_the_service_manager_and_the_persistent_services_and_stops_cleanly_and_waits_for_a_busy_port()
        {
            Assert.Contains("Les services sont ouverts.", _host.Output);
            Assert.Contains("Opened service Lanlavik.UpdaterService.DeploymentService", _host.Output);
            // The services configuration is accepted either under the user-named folder or
            // anywhere below Params, because the second check searches every subfolder.
            Assert.True(File.Exists(Path.Combine(_host.HostDirectory, "Params", "Wcf", "ServicesHost", Environment.UserName, "Wcf.Services.Config"))
                || Directory.GetFiles(Path.Combine(_host.HostDirectory, "Params"), "Wcf.Services.Config", SearchOption.AllDirectories).Any());

            _host.Stop();
            // The whole output, should the host have ended otherwise.
            Assert.True(_host.Output.Contains("ServicesHost stopped."), _host.Output);
            Assert.Equal(0, _host.ExitCode);

            // Started while another program holds its port, it retries until the port is free.
            var busy = new System.Net.Sockets.TcpListener(IPAddress.Loopback, new Uri(ServicesHostFixture.ExternalServiceManagerAddress).Port);
            busy.Start();
            // The release waits at most 60 s for the host's retry message and stops the listener
            // either way, so a host that never retries still gets its port back and the assertions
            // below report the failure.
            var release = Task.Run(() =>
            {
                SpinWait.SpinUntil(() => _host.Output.Contains("Une nouvelle tentative va être effectuée"), TimeSpan.FromSeconds(60));
                busy.Stop();
            });
            // StartOnce clears the output, so the assertions below see only this run's text and
            // not the earlier stop.
            _host.Start();
            release.Wait();
            Assert.Contains("Address already in use", _host.Output);
            Assert.Contains("Les services sont ouvert après plusieurs tentatives.", _host.Output);
        }

        [Fact]
        public void A_call_to_a_closed_on_demand_service_opens_it_through_the_service_manager_which_closes_it_when_idle()
        {
            string address = ServicesHostFixture.ExternalServiceManagerAddress;
            using (var factory = new CustomChannelFactory<IServiceManager>(ServicesHostFixture.HostManagerName, ServicesHostFixture.WcfClientConfigurationFile, ServiceProvider.Instance))
            {
                IServiceManager serviceManager = factory.CreateChannel();
                // Another test's one-way close of the service may still be on its way.
                WaitWhileOpen(serviceManager, address, TimeSpan.FromSeconds(10));
                Assert.False(serviceManager.IsOpenService(address));

                // This first call goes through a generated proxy, and its success is what opens
                // the service on the host; the next assertion confirms that side effect.
                Assert.True(ServiceProviderHelper<IExternalServiceManagerV1>.Instance.GetApplicationHostInfos().IsSuccess);
                Assert.True(serviceManager.IsOpenService(address));

                // The host closes it once it has been open twice its binding's send timeout (1 min), at its next check (30 s).
                WaitWhileOpen(serviceManager, address, TimeSpan.FromSeconds(200));
                Assert.False(serviceManager.IsOpenService(address));
                Assert.Contains("CheckService : ExternalServiceManagerV1", _host.Output);
            }
        }

        /// <summary>
        /// Polls once a second and returns as soon as the service is closed or the deadline passes;
        /// it never fails by itself, so each caller asserts the state afterwards. With 10 s it
        /// makes at most about ten checks.
        /// </summary>
        private static void WaitWhileOpen(IServiceManager serviceManager, string address, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (serviceManager.IsOpenService(address) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(1000);
            }
        }

        [Fact]
        public void A_generated_proxy_calls_the_hosted_service_through_the_gzip_encoder_and_gets_the_databases_of_the_SQL_Server()
        {
            using (ApplicationHost applicationHost = ServicesHostFixture.CreateApplicationHost())
            {
                // The service is opened explicitly here instead of relying on a proxy call to open
                // it on demand, and it is closed again at the end so later tests find it closed.
                applicationHost.OpenService(ServicesHostFixture.ExternalServiceManagerAddress);
                IExternalServiceManagerV1 proxy = ServiceProviderHelper<IExternalServiceManagerV1>.Instance;
                // The instance from ServiceProviderHelper must be a generated proxy type, not a
                // bare WCF channel.
                Assert.IsAssignableFrom<IServiceProxyBase>(proxy);

                var infos = proxy.GetApplicationHostInfos();
                Assert.True(infos.IsSuccess);
                Assert.Equal("ServicesHost", infos.Value.ApplicationName);

                // The databases of the shipped SQL Server (the stand-in), with their files.
                var databases = proxy.GetDataBaseContextList();
                Assert.True(databases.IsSuccess, databases.ErrorMessage);
                // At least one database must be IW-Master with a file name ending in IW-Master.db;
                // ShippedSqlServer deploys that common database when the collection starts.
                Assert.Contains(databases.Value, database => database.DataBaseName == "IW-Master" && database.DataBaseFileName.EndsWith("IW-Master.db"));

                // The client endpoint's encoder is the GZip one of the binding configuration.
                string endpointName = ServicesHostFixture.ClientConfiguration.EndPointCollection.Values
                    .Single(endPoint => endPoint.EndpointElement.Contract == typeof(IExternalServiceManagerV1).FullName).EndpointElement.Name;
                using (var factory = new CustomChannelFactory<IExternalServiceManagerV1>(endpointName, ServicesHostFixture.WcfClientConfigurationFile, ServiceProvider.Instance))
                {
                    // Find returns the first encoding element in the binding, or null, and IsType
                    // then fails on null as well as on any other encoder type.
                    var encoder = ((CustomBinding)factory.Endpoint.Binding).Elements.Find<MessageEncodingBindingElement>();
                    Assert.IsType<CompressMessageEncodingBindingElement>(encoder);
                    Assert.Equal("application/x-gzip", encoder.CreateMessageEncoderFactory().Encoder.ContentType);
                }

                applicationHost.CloseService(ServicesHostFixture.ExternalServiceManagerAddress);
            }
        }

        [Fact]
        public void ServicesHost_registers_with_the_application_directory_where_it_finds_another_application_for_its_clients()
        {
            // A second ServicesHost, of another application: the same program with that application's configuration.
            string otherDirectory = Path.Combine(Path.GetTempPath(), "other-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(otherDirectory);
            // Only the top-level files are copied, since GetFiles does not recurse; the host's
            // files go first so that files of the same name from OtherApplication overwrite them
            // and its configuration wins.
            foreach (string file in Directory.GetFiles(_host.HostDirectory))
            {
                File.Copy(file, Path.Combine(otherDirectory, Path.GetFileName(file)), true);
            }
            foreach (string file in Directory.GetFiles(Path.Combine(_host.HostDirectory, "..", "..", "..", "OtherApplication")))
            {
                File.Copy(file, Path.Combine(otherDirectory, Path.GetFileName(file)), true);
            }

            using (ApplicationHost applicationHost = ServicesHostFixture.CreateApplicationHost())
            {
                applicationHost.OpenService(ServicesHostFixture.ExternalServiceManagerAddress);
                IExternalServiceManagerV1 proxy = ServiceProviderHelper<IExternalServiceManagerV1>.Instance;
                Assert.Contains(proxy.GetLocalCartography().Value.ServiceHostApplications,
                    host => host.ApplicationName == "ServicesHost" && host.PointsOfAccess.Single().Address == ServicesHostFixture.ExternalServiceManagerAddress);

                using (var other = new ServicesHostFixture(new DirectoryInfo(otherDirectory)))
                {
                    var addresses = proxy.GetAddressesOfTheThirdPartyApplication("OtherApplication", ConfigurationType.FAH);
                    // Registration of the second host is asynchronous, so this polls up to 100
                    // times every 300 ms, about 30 s, until the directory returns an address.
                    for (int wait = 0; addresses.Value.Count == 0 && wait < 100; wait++)
                    {
                        Thread.Sleep(300);
                        addresses = proxy.GetAddressesOfTheThirdPartyApplication("OtherApplication", ConfigurationType.FAH);
                    }
                    // Assert.Single both checks that exactly one address was registered and
                    // returns it.
                    string otherManager = Assert.Single(addresses.Value);
                    Assert.StartsWith("http://127.0.0.1:8741/OtherApplication_1.0/", otherManager);

                    // The client configuration's group for the other application (requestAppDirectory) takes its address from
                    // there: the client asks the other host for its endpoints in the client's context, which the Progiciel's
                    // service application checks against its domain in SQL Server (the stand-in at the shipped port, where
                    // OtherApplication's domain 7 of data set Main is created): a context without that domain is
                    // refused, the domain's call goes through.
                    Progiciel.ServiceApplicationTests.CreateDomain7(_server, "OtherApplication", "1.0.0.0");
                    using (var client = new ServiceProvider("OtherApplication", ConfigurationType.FAH, new ClientContextBase()))
                        Assert.Throws<NoExternalApplicationAcceptingCurrentContextException>(() => client.GetService<IDeploymentServiceV2>().GetUpdaterSettings("OtherApplication", otherDirectory));
                    using (var client = new ServiceProvider("OtherApplication", ConfigurationType.FAH, new Lanlavik.Progiciel.ServiceModel.ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" }))
                        Assert.Equal(0, client.GetService<IDeploymentServiceV2>().GetUpdaterSettings("OtherApplication", otherDirectory).ErrorId);
                }

                // Stopped, the other host has unregistered itself.
                Assert.Empty(proxy.GetAddressesOfTheThirdPartyApplication("OtherApplication", ConfigurationType.FAH).Value);
                applicationHost.CloseService(ServicesHostFixture.ExternalServiceManagerAddress);
            }
            // Only reached when every assertion passed; a failing run leaves the temporary folder
            // behind.
            Directory.Delete(otherDirectory, true);
        }

        [Fact]
        public void A_single_channel_call_goes_over_http_and_is_resolved_by_the_services_host()
        {
            // With the shipped configuration the caller posts to http://127.0.0.1:8731/ServicesHost_1.0_WebCore/api/singleChannel.
            var caller = new SingleChannelCaller(new HttpSingleChannelCaller(), new SingleChannelSerializerWithDataContractsSerializer(), TokensContextAccessor.Instance);
            // Result blocks until the HTTP call completes, and the empty parameter array matches
            // GetApplicationHostInfos, which takes no arguments.
            SingleChannelCallResponse response = caller.Call(ServiceProvider.Instance, typeof(IExternalServiceManagerV1),
                nameof(IExternalServiceManagerV1.GetApplicationHostInfos), new SingleChannelCallParameter[0], new ClientContextBase()).Result;

            Assert.Null(response.Error);
            // The response object is the operation's own return value, so it is cast back to the
            // result type to read the application name.
            Assert.Equal("ServicesHost", ((Lanlavik.Data.SimpleBusinessResult<ServiceApplicationDescriptionV1>)response.Response).Value.ApplicationName);
        }

        [Fact]
        public void Client_configuration_is_generated_from_the_application_files()
        {
            string destination = Path.Combine(Path.GetTempPath(), "svc-config-" + Guid.NewGuid().ToString("N"));
            // Deploying into a fresh folder means the assertions read only files written by this
            // call.
            ConfigDeployment.DeployClientConfiguration("ServicesHost", _host.HostDirectory, destination);

            string client = File.ReadAllText(Path.Combine(destination, "Wcf.Client.Config"));
            Assert.Contains("address=\"http://127.0.0.1:8731/ServicesHost_1.0/Tools/Lanlavik.ServiceModel.IExternalServiceManagerV1.svc\"", client);
            Assert.True(File.Exists(Path.Combine(destination, "Wcf.Client.Keys.Config")));
        }

        [Fact]
        public void Under_IIS_a_client_reaches_the_IIS_service_manager_and_the_services_it_activates()
        {
            // IIS is not here: the test plays its part, on the services host's addresses (the host stands down meanwhile).
            Uri managerAddress = ServicesHostFixture.ClientConfiguration.HostManagerByNameCollection[ServicesHostFixture.HostManagerName].Address;
            string address = ServicesHostFixture.ExternalServiceManagerAddress;
            // The shared host is stopped so the in-process hosts can take its ports; the finally
            // block starts it again for later tests.
            _host.Stop();
            ServiceHostBase managerHost = null, serviceHost = null;
            try
            {
                // An IIS application has a services folder of its own: so has the test, and the host configuration
                // that other tests have deployed for ServicesHost stays out of its way.
                string folder = Path.Combine(Path.GetTempPath(), "iis-app-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                // A setup file that sends the services parameters directory to the temporary
                // folder, so the IIS configuration deployed below is written there.
                File.WriteAllText(Path.Combine(folder, "setup.xml"), "<SetupParameters><Service><add key=\"ServicesParamsDirectoryPath\" value=\"" + folder + "\" /></Service></SetupParameters>");
                SetupParameters hostSetup = SetupParameters.Default;
                // SetupParameters.Default is static, so the swap affects the whole process until
                // the finally block restores it, even when deployment or host creation throws.
                SetupParameters.Default = SetupParameters.Load(Path.Combine(folder, "setup.xml"));
                try
                {
                    ConfigDeployment.DeployServeurConfiguration("ServicesHost", _host.HostDirectory, TypeHost.ServicesHostIIS);
                    // A request to a .svc address makes IIS call the factory that the .svc names with that address.
                    managerHost = new IisServiceManagerHostFactory().CreateServiceHost(ConstClass.ServiceManagerImplementationIIS, new[] { managerAddress });
                    serviceHost = new IisFactory().CreateServiceHost(typeof(ExternalServiceManagerV1), new Uri(address));
                }
                finally
                {
                    SetupParameters.Default = hostSetup;
                }

                // The hosts are opened after the original setup parameters are back, so only
                // deployment and host creation use the temporary folder.
                managerHost.Open();
                serviceHost.Open();
                using (var factory = new CustomChannelFactory<IServiceManager>(ServicesHostFixture.HostManagerName, ServicesHostFixture.WcfClientConfigurationFile, ServiceProvider.Instance))
                {
                    IServiceManager serviceManager = factory.CreateChannel();
                    Assert.True(serviceManager.IsOpenService(address));
                    Assert.Equal("ServicesHost", ServiceProviderHelper<IExternalServiceManagerV1>.Instance.GetApplicationHostInfos().Value.ApplicationName);

                    serviceManager.CloseService(address);
                    WaitWhileOpen(serviceManager, address, TimeSpan.FromSeconds(10));
                    // After the manager's close and the wait, the service host itself must report
                    // Closed, not just the manager's view of it.
                    Assert.Equal(CommunicationState.Closed, serviceHost.State);
                    Assert.False(serviceManager.IsOpenService(address));
                }
            }
            finally
            {
                // Either host may still be null if creation threw, hence the null-conditional
                // Abort before the shared host is restarted.
                managerHost?.Abort();
                serviceHost?.Abort();
                _host.Start();
            }
        }

        [Fact]
        public void The_client_configuration_reloads_on_the_same_instance_and_a_base_address_without_path_keeps_its_host_and_port()
        {
            WcfClientConfiguration configuration = ServicesHostFixture.ClientConfiguration;
            int endpoints = configuration.EndPointCollection.Count;
            // Loading again into the same instance must leave the endpoint count unchanged, so a
            // reload replaces entries rather than adding duplicates.
            configuration.LoadConfig(ServiceProvider.DefaultClientConfigurationName, ServiceProvider.DefaultClientConfigurationType);
            Assert.Equal(endpoints, configuration.EndPointCollection.Count);

            Assert.Equal("http://127.0.0.1:8731", ConfigHelper.ConvertAddressToBaseAddress("http://127.0.0.1:8731"));
            Assert.Equal("http://127.0.0.1:8731/ServicesHost_1.0", ConfigHelper.ConvertAddressToBaseAddress("http://127.0.0.1:8731/ServicesHost_1.0/Tools/Svc.svc"));
        }

        [Fact]
        public void Standard_faults_are_added_once_to_a_contract_validated_for_two_endpoints()
        {
            ContractDescription contract = ContractDescription.GetContract(typeof(ITwoEndpointsContract));
            var faults = new StandardFaultsAttribute();
            // Validating the same contract twice is what happens when it is exposed on two
            // endpoints; the single fault afterwards shows the second call added nothing.
            faults.Validate(contract, null);
            faults.Validate(contract, null);
            Assert.Single(contract.Operations[0].Faults);
        }

        [Fact]
        public void A_secondary_thread_gets_the_authentication_providers_registered_on_the_principal_service_provider()
        {
            // The principal provider is read through reflection from its private static field, not
            // through Instance.
            var principal = (ServiceProvider)typeof(ServiceProvider).GetField("_singletonServiceProviderPrincipal", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            object onThread = null;
            // Other test groups set ServiceProviderHelperBase.TestServiceProvider at times, which Instance would follow.
            var thread = new Thread(() =>
            {
                // A new thread starts with no provider of its own, so one is created here from the
                // principal provider.
                ServiceProvider.CreateServiceProviderForCurrentThread(new ClientContextBase());
                onThread = ServiceProvider.Instance.AuthenticationInfosProviders;
            });
            thread.Start();
            // Join comes before the assertion, so the value the thread wrote to onThread is
            // complete when it is compared.
            thread.Join();
            // Assert.Same compares references: the thread's provider must share the principal's
            // collection, not hold a copy.
            Assert.Same(principal.AuthenticationInfosProviders, onThread);
        }

        [Fact]
        public void A_service_implementation_caller_made_without_a_token_accessor_calls_the_operation()
        {
            // Both constructor arguments are null; the call must still reach Ping on the
            // implementation and return its "pong".
            var caller = new ServiceImplementationCaller(null, null);
            Assert.Equal("pong", caller.CallWithOperationContract(new PingService(), typeof(ITwoEndpointsContract), nameof(ITwoEndpointsContract.Ping), new object[0], null));
        }

        [Fact]
        public void In_warning_mode_a_call_without_a_token_passes_the_check_when_a_provider_gives_a_tenant()
        {
            GlobalAuthenticationInfoProvidersCollection.Instance.RegisterAuthenticationInfoProvider(new TenantProvider());
            SetupParameters hostSetup = SetupParameters.Default;
            // A fresh SetupParameters that carries only the Warning setting, so no other setting
            // from the host's setup takes part in the check.
            SetupParameters.Default = new SetupParameters();
            SetupParameters.Default.Service["ServiceEndpointsAuthentication"] = "Warning";
            try
            {
                // The test has no assertion: it passes as long as CheckAuthorization returns
                // without throwing for a call that has no token.
                new ServiceAuthenticationChecker(new TokensContext()).CheckAuthorization(typeof(ITwoEndpointsContract).GetMethod(nameof(ITwoEndpointsContract.Ping)), null);
            }
            finally
            {
                SetupParameters.Default = hostSetup;
            }
        }

        private sealed class TenantProvider : IAuthenticationInfoProvider
        {
            /// <summary>
            /// Only the service-context overload yields a tenant; the client-context overload gives
            /// the default TenantScheme.
            /// </summary>
            public TenantScheme GetTenantScheme(string applicationName, ClientContextBase clientContext) => default(TenantScheme);
            public TenantScheme GetTenantScheme(string applicationName, ServiceContextBase serviceContext) => (TenantScheme)("IP", "12", "Main", "bob");
            public CustomHeader GetAuthenticationHeader(string applicationName, string method, ClientContextBase clientContext) => null;
        }

        [Fact]
        public void Two_threads_writing_one_context_at_the_same_time_both_keep_their_update()
        {
            var context = new ClientContextBase();
            var firstEditing = new ManualResetEventSlim();
            var secondEditing = new ManualResetEventSlim();
            // The first writer signals that it is editing and then waits up to 1 s for the second
            // to start. If Write serialises writers, that wait times out and the first finishes
            // alone; if it does not, both edit clones at the same time.
            Task first = Task.Run(() => context.Write((ClientContextBase clone) =>
            {
                firstEditing.Set();
                secondEditing.Wait(TimeSpan.FromSeconds(1));
                clone.UserId = "bob";
            }));
            firstEditing.Wait();
            // The second writer starts only once the first is editing and sets Password only after
            // the first has finished, so a plain copy-and-replace of the context would lose "bob".
            Task second = Task.Run(() => context.Write((ClientContextBase clone) =>
            {
                secondEditing.Set();
                first.Wait();
                clone.Password = "secret";
            }));
            Task.WaitAll(first, second);

            Assert.Equal("bob", context.UserId);
            Assert.Equal("secret", context.Password);
        }

        [Fact]
        public void Threads_resolving_one_uncached_type_name_at_the_same_time_all_get_the_type()
        {
            // The barrier releases all eight tasks at the same moment so they resolve the type
            // name together.
            var barrier = new Barrier(8);
            Task<Type>[] resolutions = Enumerable.Range(0, 8).Select(i => Task.Factory.StartNew(() =>
            {
                barrier.SignalAndWait();
                return SingleChannelSerializerWithDataContractsSerializer.GetTypeFromAssemblyQualifiedName(typeof(PingService).AssemblyQualifiedName);
            }, TaskCreationOptions.LongRunning)).ToArray();
            Assert.All(resolutions, resolution => Assert.Same(typeof(PingService), resolution.Result));
        }

        [Fact]
        public void A_single_channel_proxy_passes_a_ref_parameter_with_its_type()
        {
            // NormalizeWhitespace fixes the spacing of the generated code, so the expected text
            // can be matched exactly. The parameter must be passed as System.Int32, not as the
            // by-reference type of the ref parameter.
            string code = SyntaxFactory.NamespaceDeclaration(SyntaxFactory.IdentifierName("Generated")).WithSingleChannelProxyClass(typeof(IRefContract)).NormalizeWhitespace().ToFullString();
            Assert.Contains("new Lanlavik.ServiceModel.SingleChannelCallParameter(count, typeof(System.Int32),", code);
        }

        [ServiceContract]
        public interface IRefContract
        {
            [OperationContract]
            void Count(ref int count);
        }

        [Fact]
        public void The_wcf_clone_of_a_contract_that_names_itself_keeps_that_name_once()
        {
            string code = SyntaxFactory.NamespaceDeclaration(SyntaxFactory.IdentifierName("Generated")).WithWcfStandardClonedInterface(typeof(INamedContract)).NormalizeWhitespace().ToFullString();
            // The generated clone's contract attribute must carry the name given on
            // INamedContract.
            Assert.Contains("ServiceContractAttribute(Name = \"Named\")]", code);
        }

        [ServiceContract(Name = "Named")]
        public interface INamedContract
        {
            [OperationContract]
            string Ping();
        }

        [ServiceContract]
        public interface ITwoEndpointsContract
        {
            [OperationContract]
            string Ping();
        }

        private sealed class PingService : ITwoEndpointsContract
        {
            public string Ping()
            {
                return "pong";
            }
        }

        [Fact]
        public void Two_errors_whose_faults_are_provided_before_they_are_handled_are_each_traced_under_their_own_fault_code()
        {
            System.ServiceModel.Dispatcher.IErrorHandler handler = new ServiceBaseErrorHandler();
            var first = new InvalidOperationException("first request failed");
            Message firstFault = null;
            Message secondFault = null;
            // Faults for two different errors are provided before either is handled, so the
            // handler holds both when HandleError runs.
            handler.ProvideFault(first, MessageVersion.Soap11, ref firstFault);
            handler.ProvideFault(new InvalidOperationException("second request failed"), MessageVersion.Soap11, ref secondFault);
            // The fault code's local name is XML-encoded, and DecodeName turns its escapes back
            // into the text the trace is expected to contain.
            string firstCode = XmlConvert.DecodeName(MessageFault.CreateFault(firstFault, int.MaxValue).Code.Name);

            using (var capture = new TraceCapture())
            {
                // The trace must pair the first error's message with its own fault code, not with
                // the second fault's code, which was provided last.
                Assert.True(handler.HandleError(first));

                Assert.Contains(capture.Lines, l => l.Value.Contains("first request failed") && l.Value.Contains(firstCode));
            }
        }

        /// <summary>IIS's call of the factory (Mono's ServiceHostFactory.CreateServiceHost(string, Uri[]) is not implemented).</summary>
        private sealed class IisFactory : IisHostFactory
        {
            /// <summary>
            /// Wraps the single base address in an array for the inherited multi-address overload,
            /// the form in which the test invokes the factory the way IIS would.
            /// </summary>
            public ServiceHost CreateServiceHost(Type serviceType, Uri baseAddress)
            {
                return CreateServiceHost(serviceType, new[] { baseAddress });
            }
        }
    }
}
