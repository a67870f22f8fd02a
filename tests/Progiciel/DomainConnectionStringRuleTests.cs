using System;
using System.Data.SqlClient;
using System.IO;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.ServiceModel;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>J27: domains are looked up and created on the configured SQL Server (the stand-in), and the domain
    /// connection-string rule sends each service context to its domain's database.</summary>
    [Collection("Progiciel shared settings")]
    public class DomainConnectionStringRuleTests
    {
        [Fact]
        public void DomainLookupAndCreationReachTheServerAndStopAtTheCommonDatabaseThatItLacks()
        {
            using (var server = new SqlServerStandIn())
            {
                string setup = Path.Combine(server.DataFolder, "Parameter.Setup.Config");
                File.WriteAllText(setup, "<SetupParameters><Service><add key=\"DBConnectionWorkLoadMode\" value=\"Single\" /><add key=\"ForceDefaultDBConnectionStrings\" value=\"true\" /><add key=\"UseDomainCache\" value=\"false\" />"
                    + $"<add key=\"Default_DBConnectionString\" value=\"Data Source={server.DataSource};Initial Catalog=master;User ID=app;Password=secret\" /></Service></SetupParameters>");
                // On a thread of its own: the connections read the ambient transaction of their thread, which
                // another test may have left behind.
                Data.SqlClientTests.OnFreshThread(() =>
                {
                    SetupParameters previous = SetupParameters.Default;
                    SetupParameters.Default = SetupParameters.Load(setup);
                    ServiceContext.TestContext = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" };
                    try
                    {
                        // A domain is looked up on the configured servers (IW.GetApplicationDomains in IW-Master, as the
                        // rule does for a context without a location); creating one first checks its database there
                        // (SqlHelper.ExistBase). IW-Master and its procedures come from the SQL CLR deploy script, which
                        // is not in the tree: the server answers that the database cannot be opened (4060).
                        var lookup = Assert.ThrowsAny<SqlException>(() => DomainSqlHelper.GetApplicationDomain(SqlHelper.GetDataSources(), "IW", "Main", 7));
                        Assert.Equal(4060, lookup.Number);
                        BusinessResult br;
                        var creation = Assert.ThrowsAny<SqlHelperException>(() => DomainSqlHelper.CreateDomainInDataBase(server.DataSource, "IW_Domain7", new ApplicationDescription { ApplicationName = "IW" },
                            new DomainDescription { Id = 7, Name = "Cabinet" }, "Main", null, new DataBaseCreationContext(null, default(DomainCreationResponse), false), true, false, out br));
                        Assert.Equal(4060, ((SqlException)creation.InnerException).Number);
                        Assert.Contains("LOGIN IW-Master", server.Log);
                    }
                    finally
                    {
                        ServiceContext.TestContext = null;
                        SetupParameters.Default = previous;
                    }
                });
            }
        }

        [Fact]
        public void RuleTargetsTheDomainDatabaseOrTheDatabaseBeingCreated()
        {
            string setup = Path.Combine(Path.GetTempPath(), "ip-rule-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(setup, "<SetupParameters><Service><add key=\"DBConnectionWorkLoadMode\" value=\"Single\" /><add key=\"ClearDataSourceInDefaultConnectionString\" value=\"false\" />"
                + "<add key=\"Default_DBConnectionString\" value=\"Data Source=.;Initial Catalog=master;Integrated Security=True\" /></Service></SetupParameters>");
            SetupParameters previous = SetupParameters.Default;
            SetupParameters.Default = SetupParameters.Load(setup);
            ServiceContext.TestContext = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" };
            try
            {
                ServiceContext.Current.DomainLocation = new DomainLocation { DataSource = @"sql7\IW", DataBaseName = "IW_Domain7" };
                var rule = DomainConnectionStringRule.Instance;
                var domain = new SqlConnectionStringBuilder(rule.GetConnectionString(ConnectionType.Default, true));
                Assert.Equal(@"sql7\IW", domain.DataSource);
                Assert.Equal("IW_Domain7", domain.InitialCatalog);

                DomainConnectionStringRule.SetCurrentIsDomainIdUnspecified(true);
                DomainConnectionStringRule.SetCurrentConnectDataSource("sqlnew");
                DomainConnectionStringRule.SetCurrentConnectDataBase("IW_Domain8");
                var creation = new SqlConnectionStringBuilder(rule.GetConnectionString(ConnectionType.Default, true));
                Assert.Equal("sqlnew", creation.DataSource);
                Assert.Equal("IW_Domain8", creation.InitialCatalog);
            }
            finally
            {
                ServiceContext.TestContext = null;
                SetupParameters.Default = previous;
            }
        }
    }
}
