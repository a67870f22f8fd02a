using System;
using System.IO;
using System.Reflection;
using Lanlavik;
using Lanlavik.Configuration;
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.Progiciel.ServiceModel;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>J31: the Progiciel service application starts and serves its contexts.</summary>
    [Collection("Progiciel shared settings")]
    public class ServiceApplicationTests
    {
        [Fact]
        public void ServiceApplicationStartsAndItsIdentityFollowsTheServiceContext()
        {
            string setup = Path.Combine(Path.GetTempPath(), "ip-app-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(setup, "<SetupParameters><Service><add key=\"ForceDefaultDBConnectionStrings\" value=\"true\" /></Service>"
                + "<Diagnostic><add key=\"AppInsightsNotificationLevel\" value=\"0\" /></Diagnostic></SetupParameters>");
            SetupParameters.Default = SetupParameters.Load(setup);
            var client = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main", RadicalApplication = "IW" };
            ServiceContext.TestContext = client;
            try
            {
                ServiceApplicationBase.StartingType = typeof(ServiceApplication);
                ServiceApplicationBase.Instance.Start(TypeHost.ServicesHostTools);

                ServiceContext context = ServiceContext.Current;
                Assert.Equal(RadicalApplication.IW, context.RadicalApplication);
                Assert.Equal(7, context.DomainId);

                context.CopyFromExternalContext(new ExternalContextV1 { ClientId = "C43", DomainId = 8, DataSetLabel = "Other", Language = "fr-FR", RadicalApplication = "IP", UserId = "bob" });
                Assert.Equal(RadicalApplication.IP, context.RadicalApplication);
                Assert.Equal("Other", context.DataSetLabel);

                IIdentity identity = IdentityFactory.Instance.CreateInstance();
                Assert.Equal("C43", identity.ClientId);
                Assert.Equal("bob", identity.UserLogin);
            }
            finally
            {
                ServiceContext.TestContext = null;
                SetupParameters.Default = null;
                ServiceApplicationBase.StartingType = null;
                typeof(ServiceApplicationBase).GetField("_instanceServiceApplicationBase", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
        }
    }
}
