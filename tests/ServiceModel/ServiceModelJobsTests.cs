using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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
using Newtonsoft.Json;
using Xunit;

namespace Backend.Tests.ServiceModel
{
    [Collection("ServicesHost")]
    public class ServiceModelJobsTests
    {
        private readonly ServicesHostFixture _host;

        public ServiceModelJobsTests(ServicesHostFixture host)
        {
            _host = host;
            ServicesHostFixture.UseClientConfiguration();
        }

        [Fact]
        public void J1_ServicesHost_deploys_its_configuration_opens_the_service_manager_and_the_persistent_services_and_stops_cleanly()
        {
            Assert.Contains("Les services sont ouverts.", _host.Output);
            Assert.Contains("Opened service Lanlavik.UpdaterService.DeploymentService", _host.Output);
            Assert.True(File.Exists(Path.Combine(_host.HostDirectory, "Params", "Wcf", "ServicesHost", Environment.UserName, "Wcf.Services.Config"))
                || Directory.GetFiles(Path.Combine(_host.HostDirectory, "Params"), "Wcf.Services.Config", SearchOption.AllDirectories).Any());

            _host.Stop();
            Assert.Contains("ServicesHost stopped.", _host.Output);
            Assert.Equal(0, _host.ExitCode);
            _host.Start();
        }

        [Fact]
        public void J2_A_client_opens_tests_and_closes_a_service_through_the_service_manager()
        {
            string address = ServicesHostFixture.ExternalServiceManagerAddress;
            using (ApplicationHost applicationHost = ServicesHostFixture.CreateApplicationHost())
            using (var factory = new CustomChannelFactory<IServiceManager>(ServicesHostFixture.HostManagerName, ServicesHostFixture.WcfClientConfigurationFile, ServiceProvider.Instance))
            {
                IServiceManager serviceManager = factory.CreateChannel();
                applicationHost.OpenService(address);
                Assert.True(serviceManager.IsOpenService(address));

                applicationHost.CheckService(address);
                applicationHost.CloseService(address);
                applicationHost.CloseService(address);
                _host.WaitFor("Closed service Lanlavik.ServiceModel.ExternalServiceManagerV1", TimeSpan.FromSeconds(30));
                Assert.False(serviceManager.IsOpenService(address));
            }
        }

        [Fact]
        public void J3_J4_A_generated_proxy_calls_the_hosted_service_through_the_gzip_encoder()
        {
            using (ApplicationHost applicationHost = ServicesHostFixture.CreateApplicationHost())
            {
                applicationHost.OpenService(ServicesHostFixture.ExternalServiceManagerAddress);
                IExternalServiceManagerV1 proxy = ServiceProviderHelper<IExternalServiceManagerV1>.Instance;
                Assert.IsAssignableFrom<IServiceProxyBase>(proxy);

                var infos = proxy.GetApplicationHostInfos();
                Assert.True(infos.IsSuccess);
                Assert.Equal("ServicesHost", infos.Value.ApplicationName);

                // J4: the client endpoint's encoder is the GZip one of the binding configuration.
                string endpointName = ServicesHostFixture.ClientConfiguration.EndPointCollection.Values
                    .Single(endPoint => endPoint.EndpointElement.Contract == typeof(IExternalServiceManagerV1).FullName).EndpointElement.Name;
                using (var factory = new CustomChannelFactory<IExternalServiceManagerV1>(endpointName, ServicesHostFixture.WcfClientConfigurationFile, ServiceProvider.Instance))
                {
                    var encoder = ((CustomBinding)factory.Endpoint.Binding).Elements.Find<MessageEncodingBindingElement>();
                    Assert.IsType<CompressMessageEncodingBindingElement>(encoder);
                    Assert.Equal("application/x-gzip", encoder.CreateMessageEncoderFactory().Encoder.ContentType);
                }

                applicationHost.CloseService(ServicesHostFixture.ExternalServiceManagerAddress);
            }
        }

        [Fact]
        public void J3_J7_ServicesHost_registers_with_the_application_directory_where_it_finds_another_application_for_its_clients()
        {
            // A second ServicesHost, of another application: the same program with that application's configuration.
            string otherDirectory = Path.Combine(Path.GetTempPath(), "other-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(otherDirectory);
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

                using (var other = new ServicesHostFixture(otherDirectory))
                {
                    var addresses = proxy.GetAddressesOfTheThirdPartyApplication("OtherApplication", ConfigurationType.FAH);
                    for (int wait = 0; addresses.Value.Count == 0 && wait < 100; wait++)
                    {
                        Thread.Sleep(300);
                        addresses = proxy.GetAddressesOfTheThirdPartyApplication("OtherApplication", ConfigurationType.FAH);
                    }
                    string otherManager = Assert.Single(addresses.Value);
                    Assert.StartsWith("http://127.0.0.1:8741/OtherApplication_1.0/", otherManager);

                    // The client configuration's group for the other application (requestAppDirectory) takes its address from there.
                    using (var client = new ServiceProvider("OtherApplication", ConfigurationType.FAH, new ClientContextBase()))
                    {
                        var settings = client.GetService<IDeploymentServiceV2>().GetUpdaterSettings("OtherApplication", otherDirectory);
                        Assert.True(settings.IsSuccess, settings.ErrorMessage);
                        Uri address = ((WcfClientConfiguration)client.ClientConfiguration[ProtocolType.WCF]).EndPointCollection.Values
                            .Single(endPoint => endPoint.EndpointElement.Contract == typeof(IDeploymentServiceV2).FullName).EndpointElement.Address;
                        Assert.Equal(8741, address.Port);
                    }
                }

                // Stopped, the other host has unregistered itself.
                Assert.Empty(proxy.GetAddressesOfTheThirdPartyApplication("OtherApplication", ConfigurationType.FAH).Value);
                applicationHost.CloseService(ServicesHostFixture.ExternalServiceManagerAddress);
            }
            Directory.Delete(otherDirectory, true);
        }

        [Fact]
        public void J5_A_single_channel_call_goes_over_http_and_is_resolved_by_the_server_side()
        {
            // The single-channel controller of the server (an ASP.NET Core controller) is not in the
            // tree: this listener stands for it and hands each request to SingleChannelCallResolver.
            const string address = "http://127.0.0.1:8736/ServicesHost_1.0_WebCore/api/singleChannel";
            var serializer = new SingleChannelSerializerWithDataContractsSerializer();
            EventHandler<ServiceProxyBaseInnerResolutionEventArgs> resolve = (sender, e) => e.InnerInstance = new ExternalServiceManagerV1();
            var overload = new SingleChannelOverloadContractAddress(typeof(IExternalServiceManagerV1).FullName, address);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:8736/ServicesHost_1.0_WebCore/");
                listener.Start();
                var server = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string request = (string)JsonConvert.DeserializeObject(new StreamReader(context.Request.InputStream).ReadToEnd());
                    string response = Lanlavik.ServiceModel.SingleChannel.SingleChannelCallResolver.Resolve(
                        request, serializer, new ServiceResolverByEvent(), null, null, context.Request.Headers["Authorization"]);
                    byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                ServiceResolverByEvent.NeedResolveInterface += resolve;
                ServiceProvider.Instance.RegisterManagementEvents(overload);
                try
                {
                    var caller = new SingleChannelCaller(new HttpSingleChannelCaller(), serializer, TokensContextAccessor.Instance);
                    SingleChannelCallResponse response = caller.Call(ServiceProvider.Instance, typeof(IExternalServiceManagerV1),
                        nameof(IExternalServiceManagerV1.GetApplicationHostInfos), new SingleChannelCallParameter[0], new ClientContextBase()).Result;
                    server.Wait();

                    Assert.Null(response.Error);
                    Assert.Equal("ServicesHost", ((Lanlavik.Data.SimpleBusinessResult<ServiceApplicationDescriptionV1>)response.Response).Value.ApplicationName);
                }
                finally
                {
                    ServiceProvider.Instance.UnRegisterManagementEvents(overload);
                    ServiceResolverByEvent.NeedResolveInterface -= resolve;
                }
            }
        }

        [Fact]
        public void J6_Client_configuration_is_generated_from_the_application_files()
        {
            string destination = Path.Combine(Path.GetTempPath(), "svc-j6-" + Guid.NewGuid().ToString("N"));
            ConfigDeployment.DeployClientConfiguration("ServicesHost", _host.HostDirectory, destination);

            string client = File.ReadAllText(Path.Combine(destination, "Wcf.Client.Config"));
            Assert.Contains("address=\"http://127.0.0.1:8731/ServicesHost_1.0/Tools/Lanlavik.ServiceModel.IExternalServiceManagerV1.svc\"", client);
            Assert.True(File.Exists(Path.Combine(destination, "Wcf.Client.Keys.Config")));
        }

        [Fact]
        public void J7_Under_IIS_the_service_manager_host_serves_the_IIS_service_manager()
        {
            // An IIS application has a services folder of its own: so has the test, and the host configuration
            // that other tests have deployed for ServicesHost stays out of its way.
            string folder = Path.Combine(Path.GetTempPath(), "iis-app-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "setup.xml"), "<SetupParameters><Service><add key=\"ServicesParamsDirectoryPath\" value=\"" + folder + "\" /></Service></SetupParameters>");
            SetupParameters hostSetup = SetupParameters.Default;
            SetupParameters.Default = SetupParameters.Load(Path.Combine(folder, "setup.xml"));
            try
            {
                ConfigDeployment.DeployServeurConfiguration("ServicesHost", _host.HostDirectory, TypeHost.ServicesHostIIS);
                // IisServiceManagerHostFactory is a System.ServiceModel.Activation ServiceHostFactory; IIS calls it
                // through its base, ServiceHostFactoryBase.
                var factory = (System.ServiceModel.Activation.ServiceHostFactoryBase)Activator.CreateInstance(
                    typeof(ServiceManagerIIS).Assembly.GetType("Lanlavik.ServiceModel.Activation.IisServiceManagerHostFactory"));
                ServiceHostBase host = factory.CreateServiceHost(string.Empty, new Uri[0]);

                Assert.IsType<ServiceManagerIIS>(((ServiceHost)host).SingletonInstance);
                Assert.Contains(host.Description.Endpoints, endpoint => endpoint.Contract.ContractType == typeof(IServiceManager));
                Assert.True(((IServiceManager)((ServiceHost)host).SingletonInstance).IsOpenService("http://127.0.0.1/any.svc"));
            }
            finally
            {
                SetupParameters.Default = hostSetup;
            }
        }
    }
}
