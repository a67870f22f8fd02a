using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Backend.Tests.ServiceModel;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Deployment;
using Lanlavik.ServiceModel;
using Xunit;

namespace Backend.Tests.Updater
{
    [Collection("ServicesHost")]
    public class UpdaterHostTests
    {
        /// <summary>
        /// The central update server's address in ServicesHost's shipped configuration (deployment
        /// group ToolsIsaUpdate).
        /// </summary>
        private static readonly Uri UpdateServerAddress = new Uri("http://127.0.0.1:8735/UpdateServer/");

        private readonly ServicesHostFixture _host;

        public UpdaterHostTests(ServicesHostFixture host)
        {
            _host = host;
            ServicesHostFixture.UseClientConfiguration();
        }

        // A client of the DeploymentService that ServicesHost hosts gets the server's 2.0 setup
        // rather than the 1.5 one of the local repository, fetched by stream from the server's
        // download service.
        [Fact]
        public void HostedServiceOffersTheServersNewerSetup()
        {
            Guid modelId = Guid.NewGuid();
            Guid serverSetupId = Guid.NewGuid();
            string applicationPath = UpdaterEnvironment.NewFolder("app");
            File.WriteAllText(Path.Combine(applicationPath, "LocalConnectionTest.txt"), string.Empty);
            string serverFolder = UpdaterEnvironment.NewFolder("server");
            UpdaterEnvironment.CreatePackage(serverSetupId, SetupPackageType.Setup, "2.0.0.0", "setup 2.0", serverFolder);
            UpdaterEnvironment.WriteServerDescription(serverFolder, serverSetupId, SetupPackageType.Setup, "2.0.0.0");
            string downloaded = Directory.CreateDirectory(Path.Combine(_host.HostDirectory, "Params", DeploymentConst.UpdaterFolder)).FullName;
            UpdaterEnvironment.CreatePackage(Guid.NewGuid(), SetupPackageType.Setup, "1.5.0.0", "setup 1.5", downloaded);

            using (StartUpdateServer(serverFolder))
            {
                IDeploymentServiceV2 service = ServiceProviderHelper<IDeploymentServiceV2>.Instance;
                Assert.True(service.SetUpdaterSettings(UpdaterEnvironment.CreateSettings(applicationPath, modelId)).IsSuccess);
                SimpleBusinessResult<SetupDescriptionV1> result = service.GetMostRelevantUpdateDescription(UpdaterEnvironment.CreateInfos(applicationPath, modelId), UpdateKindFiltersV1.Setup);

                Assert.True(result.IsSuccess, result.ErrorMessage);
                Assert.Equal(serverSetupId, result.Value.Id);
                Assert.Equal("2.0.0.0", result.Value.Version);
                Assert.Equal("Stream:" + UpdateServerAddress.AbsoluteUri, result.Value.FileLocationServiceDeployment);
            }
        }

        // The update manager that ServicesHost starts with the updater service downloads by
        // itself the setup that the update server publishes for an application registered with its
        // downloads enabled every 0 minutes, and a next pass imports it into the repository.
        [Fact]
        public void HostedUpdateManagerDownloadsThePublishedSetup()
        {
            Guid modelId = Guid.NewGuid();
            Guid setupId = Guid.NewGuid();
            string serverFolder = UpdaterEnvironment.NewFolder("server");
            UpdaterEnvironment.CreatePackage(setupId, SetupPackageType.Setup, "2.0.0.0", "setup 2.0", serverFolder, "App.modele", "Value={" + modelId + "}");
            UpdaterEnvironment.WriteServerDescription(serverFolder, setupId, SetupPackageType.Setup, "2.0.0.0");
            ApplicationUpdaterSettingsV1 settings = UpdaterEnvironment.CreateSettings(UpdaterEnvironment.NewFolder("app"), modelId);
            settings.ModelIds = new Collection<string> { "{" + modelId + "}" };
            settings.DownloadEnabled = true;
            settings.PlanningSettings.UpdatePeriodicity = 0;
            string package = Path.Combine(_host.HostDirectory, "Params", DeploymentConst.RepositoryFolder, setupId + ".dplx");
            string state = Path.Combine(_host.HostDirectory, "Params", "Deployment", "Updater", "State", "state.xml");

            using (StartUpdateServer(serverFolder))
            {
                IDeploymentServiceV2 service = ServiceProviderHelper<IDeploymentServiceV2>.Instance;
                Assert.True(service.SetUpdaterSettings(settings).IsSuccess);
                DateTime deadline = DateTime.UtcNow.AddMinutes(3);
                while (!(File.Exists(state) && File.ReadAllText(state).Contains(setupId + ".dplx")) && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(1000);
                }
                // Downloads are disabled once this one is kept, so that no later pass downloads what
                // another test publishes on the same server address.
                settings.DownloadEnabled = false;
                service.SetUpdaterSettings(settings);
                while (!File.Exists(package) && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(1000);
                }
            }

            Assert.True(File.Exists(package), _host.Output);
            Assert.Contains(setupId + ".dplx", File.ReadAllText(state));
        }

        // A stop during a download ends it and the host exits; its next start downloads the
        // package again from the update server, which the download cut at the stop did not end.
        [Fact]
        public void StopDuringADownloadExitsAndTheNextStartDownloadsAgain()
        {
            Guid setupId = Guid.NewGuid();
            string serverFolder = UpdaterEnvironment.NewFolder("server");
            UpdaterEnvironment.WriteServerDescription(serverFolder, setupId, SetupPackageType.Setup, "2.0.0.0");
            using (FileStream file = File.Create(Path.Combine(serverFolder, setupId + ".dplx")))
            {
                file.SetLength(16 << 20);
            }
            ApplicationUpdaterSettingsV1 settings = UpdaterEnvironment.CreateSettings(UpdaterEnvironment.NewFolder("app"), Guid.NewGuid());
            settings.DownloadEnabled = true;
            settings.PlanningSettings.UpdatePeriodicity = 0;
            string state = Path.Combine(_host.HostDirectory, "Params", "Deployment", "Updater", "State", "state.xml");
            string downloaded = Path.Combine(_host.HostDirectory, "Params", "Deployment", "Downloaded", setupId + ".dplx");

            using (StartUpdateServer(serverFolder))
            {
                // The stand-in serves one package at a time: while this download is not read, the host's waits.
                WebRequest blocking = WebRequest.Create("http://127.0.0.1:8736/packages/" + setupId + ".dplx");
                blocking.GetResponse();
                Assert.True(ServiceProviderHelper<IDeploymentServiceV2>.Instance.SetUpdaterSettings(settings).IsSuccess);
                for (DateTime deadline = DateTime.UtcNow.AddMinutes(2); !(File.Exists(state) && File.ReadAllText(state).Contains(setupId + ".dplx")) && DateTime.UtcNow < deadline; )
                {
                    Thread.Sleep(500);
                }
                _host.Stop();
                string stopping = _host.Output;
                blocking.Abort();
                _host.Start();
                Assert.True(_host.ExitCode == 0, stopping);
                for (DateTime deadline = DateTime.UtcNow.AddMinutes(2); !File.Exists(downloaded) && DateTime.UtcNow < deadline; )
                {
                    Thread.Sleep(1000);
                }
                settings.DownloadEnabled = false;
                ServiceProviderHelper<IDeploymentServiceV2>.Instance.SetUpdaterSettings(settings);
            }
            Assert.True(File.Exists(downloaded), _host.Output);
            // Zeros, no package: not left in the host's folder.
            File.Delete(downloaded);
        }

        // The service's faults reach its client as the service model's ApplicationFault.
        [Fact]
        public void HostedServiceFaultsReachTheClient()
        {
            IDeploymentServiceV2 service = ServiceProviderHelper<IDeploymentServiceV2>.Instance;
            Assert.IsType<FaultException<ApplicationFault>>(Record.Exception(() => service.LogParameterUpdateState(string.Empty, "app", Guid.NewGuid(), true, null)));
            Assert.IsType<FaultException<ApplicationFault>>(Record.Exception(() => service.GetUpdatePackageByStream(new GetSetupParametersV1 { Infos = new SetupDescriptionV1 { Id = Guid.NewGuid() } })));
        }

        /// <summary>
        /// Another test run on this machine may hold the stand-in's port for a while: wait for it.
        /// </summary>
        private static IDisposable StartUpdateServer(string folder)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return Stubs.UpdateServer.UpdateServer.Start(folder, UpdateServerAddress);
                }
                catch (Exception exception) when (attempt < 30 && (exception is SocketException || exception.InnerException is SocketException || exception is AddressAlreadyInUseException))
                {
                    Thread.Sleep(10000);
                }
            }
        }
    }
}
