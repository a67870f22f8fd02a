using System;
using System.Data.SqlClient;
using System.IO;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.ServiceModel;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>J27: the domain connection-string rule sends each service context to its domain's database
    /// (finding the domain itself needs SQL Server, which is not here).</summary>
    [Collection("Progiciel shared settings")]
    public class DomainConnectionStringRuleTests
    {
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
