using System;
using System.Data.SqlClient;
using System.ServiceModel;
using Backend.Tests.ServiceModel;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.DatabaseUtils;
using Lanlavik.Progiciel.Data.Domain;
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
                // shipped configuration (its default connection string: the stand-in at port 1433), prepared as J27 says,
                // where the application's domain 7 of data set Main is created with the application's base version: its
                // context passes, an unknown domain's does not.
                Assert.True(proxy.GetExternalEndPointList(null).IsSuccess);
                using (var server = new SqlServerStandIn(1433))
                {
                    CreateDomain7(server, infos.Value.ApplicationName, infos.Value.VersionBaseMax);
                    var endPoints = proxy.GetExternalEndPointList(new ExternalContextV1 { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" });
                    Assert.True(endPoints.IsSuccess, endPoints.ErrorMessage);
                    Assert.NotEmpty(endPoints.Value);
                    Assert.Equal(10004, proxy.GetExternalEndPointList(new ExternalContextV1 { ClientId = "C42", DomainId = 8, DataSetLabel = "Main" }).ErrorId);
                }

                // Where no SQL Server answers (the stand-in stopped), the service's fault comes back (under Mono as an error
                // of the reading of its detail).
                int logged = _host.ReadErrorLog().Length;
                Exception error = Record.Exception(() => proxy.GetExternalEndPointList(new ExternalContextV1 { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" }));
                Assert.True(error is FaultException || error.Message.Contains("ApplicationFault"), error?.ToString());
                string log = _host.ReadErrorLog().Substring(logged);
                Assert.Contains("SqlException", log);
                Assert.Contains("DomainSqlHelper.GetApplicationDomain", log);

                applicationHost.CloseService(ServicesHostFixture.ExternalServiceManagerAddress);
            }
        }

        /// <summary>J27's steps on the SQL Server stand-in: the key and login, the common database, then the domain 7 of data
        /// set Main of the application, created with its base version.</summary>
        internal static void CreateDomain7(SqlServerStandIn server, string application, string versionBase)
        {
            // Connections pooled with an earlier stand-in are dead.
            SqlConnection.ClearAllPools();
            Data.SqlClientTests.OnFreshThread(() =>
            {
                using (var connection = new SqlConnection($"Data Source={server.DataSource};Initial Catalog=master;User ID=sa"))
                {
                    connection.Open();
                    foreach (string sql in new[] { "CREATE ASYMMETRIC KEY [IWCLRKey] WITH ALGORITHM = RSA_2048", "CREATE LOGIN [IWCLR] FROM ASYMMETRIC KEY [IWCLRKey]" })
                        using (var command = new SqlCommand(sql, connection)) command.ExecuteNonQuery();
                }
                DataBaseManager.UpdateCommonBase(server.DataSource);
                new SqlHelper(server.DataSource).CreateBase(application + "_Domain7");
                DomainSqlHelper.CreateDomainInDataBase(server.DataSource, application + "_Domain7", new ApplicationDescription { ApplicationName = application, VersionBaseMax = versionBase },
                    new DomainDescription { Id = 7, Name = "Cabinet" }, "Main", new ServiceApplication(), new DataBaseCreationContext(null, default(DomainCreationResponse), false), true, false, out BusinessResult br);
                Assert.True(br.IsSuccess, br.GetAllViolationMessages());
            });
        }
    }
}
