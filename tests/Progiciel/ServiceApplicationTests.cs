using System;
using System.IO;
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
            // A host process has one service application and one service provider: the application is started
            // in an application domain of its own, as a host would start it.
            AppDomain host = AppDomain.CreateDomain("ServiceApplicationHost", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                host.DoCallBack(StartServiceApplication);
                Assert.Equal("IW|7|IP|Other|C43|bob", (string)host.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(host);
            }
        }

        private static void StartServiceApplication()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ip-app-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string setup = Path.Combine(folder, "setup.xml");
            File.WriteAllText(setup, "<SetupParameters><Service><add key=\"ForceDefaultDBConnectionStrings\" value=\"true\" /><add key=\"ConfigFilePrefix\" value=\"ServicesHost\" />"
                + "<add key=\"ServicesParamsDirectoryPath\" value=\"" + folder + "\" /></Service>"
                + "<Diagnostic><add key=\"AppInsightsNotificationLevel\" value=\"0\" /></Diagnostic></SetupParameters>");
            SetupParameters.Default = SetupParameters.Load(setup);
            // The service model files that ServicesHost ships, deployed as the host deploys them before it starts the application.
            var testBin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string hostBin = Path.GetFullPath(Path.Combine(testBin.FullName, "..", "..", "..", "..", "ServicesHost", "bin", testBin.Parent.Name, testBin.Name));
            ConfigDeployment.DeployServeurConfiguration("ServicesHost", hostBin, TypeHost.ServicesHostTools);

            ServiceContext.TestContext = new ClientContext { ClientId = "C42", DomainId = 7, DataSetLabel = "Main", RadicalApplication = "IW" };
            ServiceApplicationBase.StartingType = typeof(ServiceApplication);
            ServiceApplicationBase.Instance.Start(TypeHost.ServicesHostTools);

            ServiceContext context = ServiceContext.Current;
            string before = context.RadicalApplication + "|" + context.DomainId;
            context.CopyFromExternalContext(new ExternalContextV1 { ClientId = "C43", DomainId = 8, DataSetLabel = "Other", Language = "fr-FR", RadicalApplication = "IP", UserId = "bob" });
            IIdentity identity = IdentityFactory.Instance.CreateInstance();
            AppDomain.CurrentDomain.SetData("result", string.Join("|", before, context.RadicalApplication, context.DataSetLabel, identity.ClientId, identity.UserLogin));
        }
    }
}
