using System;
using System.ServiceModel;
using Backend.Tests.ServiceModel;
using Lanlavik.Progiciel.ServiceModel;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>J31: ServicesHost starts the Progiciel service application, which checks the contexts of its clients.</summary>
    [Collection("ServicesHost")]
    public class ServiceApplicationTests
    {
        private readonly ServicesHostFixture _host;

        public ServiceApplicationTests(ServicesHostFixture host)
        {
            _host = host;
            ServicesHostFixture.UseClientConfiguration();
        }

        [Fact]
        public void ServicesHost_starts_the_service_application_whose_context_check_looks_the_domain_up_in_SQL_Server()
        {
            using (ApplicationHost applicationHost = ServicesHostFixture.CreateApplicationHost())
            {
                applicationHost.OpenService(ServicesHostFixture.ExternalServiceManagerAddress);
                IExternalServiceManagerV1 proxy = ServiceProviderHelper<IExternalServiceManagerV1>.Instance;
                var infos = proxy.GetApplicationHostInfos();
                Assert.True(infos.IsSuccess);
                Assert.Equal("ServicesHost", infos.Value.ApplicationName);

                // A call without a context is not checked; a domain's context is looked up on the SQL Server of the
                // shipped configuration (its default connection string), where no SQL Server answers here: the service's
                // fault comes back (under Mono as an error of the reading of its detail).
                Assert.True(proxy.GetExternalEndPointList(null).IsSuccess);
                int logged = _host.ReadErrorLog().Length;
                Exception error = Record.Exception(() => proxy.GetExternalEndPointList(new ExternalContextV1 { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" }));
                Assert.True(error is FaultException || error.Message.Contains("ApplicationFault"), error?.ToString());
                string log = _host.ReadErrorLog().Substring(logged);
                Assert.Contains("SqlException", log);
                Assert.Contains("DomainSqlHelper.GetApplicationDomain", log);

                applicationHost.CloseService(ServicesHostFixture.ExternalServiceManagerAddress);
            }
        }
    }
}
