using Backend.Tests.ServiceModel;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.ServiceModel;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>ServicesHost starts the Progiciel service application, which checks the contexts of its clients.</summary>
    [Collection("ServicesHost")]
    public class ServiceApplicationTests
    {
        private readonly SqlServerStandIn _server;

        public ServiceApplicationTests(ShippedSqlServer server)
        {
            _server = server.StandIn;
            ServicesHostFixture.UseClientConfiguration();
        }

        [Fact]
        public void ServicesHost_starts_the_service_application_whose_context_check_finds_the_domain_in_SQL_Server()
        {
            using (ApplicationHost applicationHost = ServicesHostFixture.CreateApplicationHost())
            {
                applicationHost.OpenService(ServicesHostFixture.ExternalServiceManagerAddress);
                IExternalServiceManagerV1 proxy = ServiceProviderHelper<IExternalServiceManagerV1>.Instance;
                var infos = proxy.GetApplicationHostInfos();
                Assert.True(infos.IsSuccess);
                Assert.Equal("ServicesHost", infos.Value.ApplicationName);

                // A call without a context is not checked; a domain's context is looked up on the SQL Server of the
                // shipped configuration (its default connection string: the stand-in at port 1433), prepared by ShippedSqlServer,
                // where the application's domain 7 of data set Main is created with the application's base version: its
                // context passes, an unknown domain's does not.
                Assert.True(proxy.GetExternalEndPointList(null).IsSuccess);
                CreateDomain7(_server, infos.Value.ApplicationName, infos.Value.VersionBaseMax);
                var endPoints = proxy.GetExternalEndPointList(new ExternalContextV1 { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" });
                Assert.True(endPoints.IsSuccess, endPoints.ErrorMessage);
                Assert.NotEmpty(endPoints.Value);
                Assert.Equal(10004, proxy.GetExternalEndPointList(new ExternalContextV1 { ClientId = "C42", DomainId = 8, DataSetLabel = "Main" }).ErrorId);

                applicationHost.CloseService(ServicesHostFixture.ExternalServiceManagerAddress);
            }
        }

        /// <summary>The creation, on the SQL Server stand-in whose common database is deployed, of the domain 7 of data
        /// set Main of the application, with its base version.</summary>
        internal static void CreateDomain7(SqlServerStandIn server, string application, string versionBase)
        {
            Data.SqlClientTests.OnFreshThread(() =>
            {
                new SqlHelper(server.DataSource).CreateBase(application + "_Domain7");
                DomainSqlHelper.CreateDomainInDataBase(server.DataSource, application + "_Domain7", new ApplicationDescription { ApplicationName = application, VersionBaseMax = versionBase },
                    new DomainDescription { Id = 7, Name = "Cabinet" }, "Main", new ServiceApplication(), new DataBaseCreationContext(null, default(DomainCreationResponse), false), true, false, out BusinessResult br);
                Assert.True(br.IsSuccess, br.GetAllViolationMessages());
            });
        }
    }
}
