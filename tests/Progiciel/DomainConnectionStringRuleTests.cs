/*
 * Two xUnit tests run against process-wide setup parameters and the current ServiceContext: one on
 * domain lookup and creation, one on DomainConnectionStringRule. The first loads a setup file
 * written into the SqlServerStandIn's data folder and deploys the common database. It then creates
 * domains 7 and 8 and finds them again through DomainSqlHelper and the cached provider. The second
 * loads a temporary setup file and checks which data source and catalog the rule builds: first
 * from the current DomainLocation, then from the values set for a database being created. Both
 * tests replace SetupParameters.Default and ServiceContext.TestContext and put them back in
 * finally blocks, which is why the collection runs its tests one at a time.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.DatabaseUtils;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.ServiceModel;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>Domains are looked up and created on the configured SQL Server (the stand-in), and the domain
    /// connection-string rule sends each service context to its domain's database.</summary>
    [Collection("Progiciel shared settings")]
    public class DomainConnectionStringRuleTests
    {
        /// <summary>An application whose new databases are created by script.</summary>
        private sealed class ScriptedApplication : ServiceApplication
        {
            /// <summary>
            /// Reports FromScript as its creation mode; it is used for domain 8 below, whose
            /// database IW_Domain8 does not exist before the call.
            /// </summary>
            public override DataBaseCreationMode ApplicationDataBaseCreationMode => DataBaseCreationMode.FromScript;
        }

        [Fact]
        public void DomainIsCreatedInItsDatabaseAndFoundOnceTheCommonDatabaseIsDeployed()
        {
            using (var server = new SqlServerStandIn())
            {
                // The setup keys give Single workload mode, one default connection string to this
                // server's master database, domain caching switched off and a diagnostic
                // notification level of 0.
                string setup = Path.Combine(server.DataFolder, "Parameter.Setup.Config");
                File.WriteAllText(setup, "<SetupParameters><Service><add key=\"DBConnectionWorkLoadMode\" value=\"Single\" /><add key=\"ForceDefaultDBConnectionStrings\" value=\"true\" /><add key=\"UseDomainCache\" value=\"false\" />"
                    + $"<add key=\"Default_DBConnectionString\" value=\"Data Source={server.DataSource};Initial Catalog=master;User ID=app;Password=secret\" /></Service><Diagnostic><add key=\"AppInsightsNotificationLevel\" value=\"0\" /></Diagnostic></SetupParameters>");
                // On a thread of its own: the connections read the ambient transaction of their thread, which
                // another test may have left behind.
                Data.SqlClientTests.OnFreshThread(() =>
                {
                    // Kept so the finally block can put back whatever setup was loaded before,
                    // since the load below replaces it for the whole process.
                    SetupParameters previous = SetupParameters.Default;
                    SetupParameters.Default = SetupParameters.Load(setup);
                    // Client C42, domain 7 and data set Main: the same ids that the lookups below
                    // ask for.
                    ServiceContext.TestContext = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" };
                    try
                    {
                        // The common database IW-Master, where the lookup runs (IW.GetApplicationDomains), is deployed
                        // only once the key and login of its assembly exist on the server.
                        string[] servers = SqlHelper.GetDataSources();
                        // Errors is cleared before each UpdateCommonBase, so each assertion sees
                        // only that call's errors; the first call must fail because the key and
                        // login do not exist yet.
                        DataBaseManager.Errors.Clear();
                        DataBaseManager.UpdateCommonBase(server.DataSource);
                        Assert.NotEmpty(DataBaseManager.Errors);
                        server.CreateCommonDatabaseKeyAndLogin();
                        DataBaseManager.Errors.Clear();
                        DataBaseManager.UpdateCommonBase(server.DataSource);
                        Assert.Empty(DataBaseManager.Errors);
                        // The common database is deployed but no domain has been created, so the
                        // lookup of domain 7 returns null.
                        Assert.Null(DomainSqlHelper.GetApplicationDomain(servers, "IW", "Main", 7));
                        // The lookup of UseDomainCache (IW.PSGetApplicationDomains) keeps the list until its checksum changes.
                        var cached = new DomainLocationSearchWithProcStoAndCacheProvider();
                        // Queried while no domain exists; the same instance later returns Cabinet,
                        // which shows that the list it keeps is refreshed once domain 7 is added.
                        Assert.Null(cached.GetApplicationDomain(servers, "IW", "Main", 7));

                        // The application (ServiceApplication) creates its domain in an existing database: the framework
                        // schema (IP.Res.Unlocalized.Service), the database's metadata, the domain's row.
                        new SqlHelper(server.DataSource).CreateBase("IW_Domain7");
                        BusinessResult br;
                        DomainSqlHelper.CreateDomainInDataBase(server.DataSource, "IW_Domain7", new ApplicationDescription { ApplicationName = "IW", VersionBaseMax = "7.41.0.0" },
                            new DomainDescription { Id = 7, Name = "Cabinet" }, "Main", new ServiceApplication(), new DataBaseCreationContext(null, default(DomainCreationResponse), false), true, false, out br);
                        // GetAllViolationMessages becomes the assertion message, so a failure
                        // shows why the creation was refused.
                        Assert.True(br.IsSuccess, br.GetAllViolationMessages());
                        DomainLocation domain = DomainSqlHelper.GetApplicationDomain(servers, "IW", "Main", 7);
                        Assert.Equal("IW_Domain7", domain.BaseExtendedProperties.DataBaseName);
                        Assert.Equal("Cabinet", domain.Name);
                        Assert.Equal("Cabinet", cached.GetApplicationDomain(servers, "IW", "Main", 7).Name);
                        // Only one domain database exists at this point, so GetDatabases lists
                        // exactly IW_Domain7.
                        Assert.Equal(new[] { "IW_Domain7" }, DomainSqlHelper.GetDatabases(servers).Select(d => d.BaseExtendedProperties.DataBaseName));
                        // Same application and domain id, but data set Other: the lookup also
                        // matches on data set and returns null.
                        Assert.Null(DomainSqlHelper.GetApplicationDomain(servers, "IW", "Other", 7));

                        // Where writing into an existing database is not allowed, a domain whose database is not there yet
                        // is created with its database.
                        DomainSqlHelper.CreateDomainInDataBase(server.DataSource, "IW_Domain8", new ApplicationDescription { ApplicationName = "IW", VersionBaseMax = "7.41.0.0" },
                            new DomainDescription { Id = 8, Name = "Annexe" }, "Main", new ScriptedApplication(), new DataBaseCreationContext(null, default(DomainCreationResponse), false), false, false, out br);
                        Assert.True(br.IsSuccess, br.GetAllViolationMessages());
                        DomainLocation annexe = DomainSqlHelper.GetApplicationDomain(servers, "IW", "Main", 8);
                        Assert.NotNull(annexe);
                        Assert.Equal("IW_Domain8", annexe.BaseExtendedProperties.DataBaseName);
                    }
                    finally
                    {
                        // Both values are process-wide; leaving them set would carry this test's
                        // context and setup into the next test of the collection.
                        ServiceContext.TestContext = null;
                        SetupParameters.Default = previous;
                    }
                });
            }
        }

        [Fact]
        public void RuleTargetsTheDomainDatabaseOrTheDatabaseBeingCreated()
        {
            // A GUID in the file name keeps each run's setup file apart from any other.
            string setup = Path.Combine(Path.GetTempPath(), "ip-rule-" + Guid.NewGuid().ToString("N") + ".xml");
            // The default connection string names the local server and master; the assertions
            // below expect the rule to replace both the data source and the catalog.
            File.WriteAllText(setup, "<SetupParameters><Service><add key=\"DBConnectionWorkLoadMode\" value=\"Single\" /><add key=\"ClearDataSourceInDefaultConnectionString\" value=\"false\" />"
                + "<add key=\"Default_DBConnectionString\" value=\"Data Source=.;Initial Catalog=master;Integrated Security=True\" /></Service></SetupParameters>");
            SetupParameters previous = SetupParameters.Default;
            SetupParameters.Default = SetupParameters.Load(setup);
            ServiceContext.TestContext = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main" };
            try
            {
                // Gives the current context a domain at sql7\IW with database IW_Domain7; these
                // are the values the first two assertions expect from the rule.
                ServiceContext.Current.DomainLocation = new DomainLocation { DataSource = @"sql7\IW", DataBaseName = "IW_Domain7" };
                var rule = DomainConnectionStringRule.Instance;
                // Parsing the result with SqlConnectionStringBuilder checks the two keys without
                // depending on how the rest of the string is laid out.
                var domain = new SqlConnectionStringBuilder(rule.GetConnectionString(ConnectionType.Default, true));
                Assert.Equal(@"sql7\IW", domain.DataSource);
                Assert.Equal("IW_Domain7", domain.InitialCatalog);

                // Marks the domain id as unspecified, as for a domain being created; the data
                // source and database set next then take the place of the DomainLocation, giving
                // sqlnew and IW_Domain8.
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
