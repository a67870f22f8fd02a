using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Deployment;
using Lanlavik.IO;
using Lanlavik.ServiceModel;
using Lanlavik.UpdaterService;
using Lanlavik.UpdaterService.UpdateManager;
using Xunit;

namespace Backend.Tests.Updater
{
    /// <summary>
    /// Every class tagged "Updater" shares one UpdaterEnvironment instance. DisableParallelization
    /// keeps this collection from running while other collections run, because TestServiceProvider
    /// is a global setting.
    /// </summary>
    [CollectionDefinition("Updater", DisableParallelization = true)]
    public class UpdaterCollection : ICollectionFixture<UpdaterEnvironment>
    {
    }

    /// <summary>
    /// The service's client channels go through the service model's test provider, a process-wide
    /// setting: these tests run apart from the others.
    /// </summary>
    [Collection("Updater")]
    public class DeploymentServiceTests
    {
        /// <summary>
        /// This fixture is shared, so it keeps whatever earlier tests left in the repository folder
        /// and in the service's settings.
        /// </summary>
        private readonly UpdaterEnvironment _environment;

        public DeploymentServiceTests(UpdaterEnvironment environment)
        {
            _environment = environment;
        }

        // Fallback: with the update server out of reach, the local repository's setup is
        // offered, from the service's disk that the application sees.
        [Fact]
        public void UnreachableServerLeavesTheLocalSetup()
        {
            ServiceProviderHelperBase.TestServiceProvider = new UpdaterEnvironment.UpdateServerProvider(new Uri("http://127.0.0.1:9/UpdateServer/"));
            try
            {
                // The infos describe the application at version 1.0 with the fixture's model, and
                // the filter asks for setups only.
                SimpleBusinessResult<SetupDescriptionV1> result = _environment.Service.GetMostRelevantUpdateDescription(UpdaterEnvironment.CreateInfos(_environment.ApplicationPath, _environment.ModelId), UpdateKindFiltersV1.Setup);

                // The repository's 1.5 setup is offered instead of the server's 2.0. Its location
                // is a "File:" path ending in the id and the package extension.
                Assert.Equal(_environment.LocalSetupId, result.Value.Id);
                Assert.StartsWith("File:", result.Value.FileLocationServiceDeployment);
                Assert.EndsWith(_environment.LocalSetupId + DeploymentConst.SetupPackageExtention, result.Value.FileLocationServiceDeployment);
            }
            finally
            {
                // This runs even when an assert fails, because later tests reach the server
                // through this provider.
                ServiceProviderHelperBase.TestServiceProvider = new UpdaterEnvironment.UpdateServerProvider(_environment.ServerAddress);
            }
        }

        // The finished download is imported (Index.xml, {Id}.dplx, {Id}.dplx.sha1) and
        // streamed back with its checksum.
        [Fact]
        public void ImportedPackageIsStreamedWithItsChecksum()
        {
            // This call imports the finished download local.dplx into the repository; only that
            // side effect is used. Calling it here keeps the test from depending on another test
            // having run first.
            _environment.Service.GetRegisteredUpdates(UpdaterEnvironment.Application, _environment.ApplicationPath);
            string repository = Path.Combine(_environment.ParamsFolder, DeploymentConst.RepositoryFolder);
            string package = Path.Combine(repository, _environment.LocalSetupId + ".dplx");
            Assert.Contains(_environment.LocalSetupId.ToString(), File.ReadAllText(Path.Combine(repository, "Index.xml")));

            // Only the description's Id is filled in, and the service finds the package by that
            // Id.
            SetupStreamResponseV1 response = _environment.Service.GetUpdatePackageByStream(new GetSetupParametersV1 { Infos = new SetupDescriptionV1 { Id = _environment.LocalSetupId } });
            using (var copy = new MemoryStream())
            {
                // The caller owns the response stream, so it is copied and then disposed.
                response.Stream.CopyTo(copy);
                response.Stream.Dispose();
                // The streamed bytes must equal the package as it was built, so importing did not
                // change its content.
                Assert.Equal(File.ReadAllBytes(_environment.LocalSetupPackage), copy.ToArray());
            }
            // The checksum sent back is the one written to the .sha1 file beside the repository
            // copy.
            Assert.Equal(File.ReadAllText(package + ".sha1"), response.Checksum);
        }

        // Settings read back, a parameters install logged and listed as installed, and not
        // replaced by the download job of another application (the logged one has no hash).
        [Fact]
        public void SettingsAndLoggedParametersUpdateAreReadBack()
        {
            // These values come from CreateSettings, which the fixture registered: one client id
            // and a periodicity of 60.
            ApplicationUpdaterSettingsV1 settings = _environment.Service.GetUpdaterSettings(UpdaterEnvironment.Application, _environment.ApplicationPath).Value;
            Assert.Equal(new[] { "CLIENT1" }, settings.ClientIds);
            Assert.Equal(60, settings.PlanningSettings.UpdatePeriodicity);

            // This records the server's params package as installed for this application.
            Assert.True(_environment.Service.LogParameterUpdateState(UpdaterEnvironment.Application, _environment.ApplicationPath, _environment.ServerParamsId, true, null).IsSuccess);
            // Adds a download job for the server's setup with a hash, registered for another
            // application in a fresh folder. Per the test's comment, this job must not replace the
            // logged entry.
            new UpdaterRepositoryFolder(_environment.ParamsFolder).AddJob(Guid.NewGuid(), new UpdateDescription
            {
                FileName = _environment.ServerSetupId + ".dplx", FileId = _environment.ServerSetupId.ToString(), Hash = "0A1B2C",
                ApplicationPaths = new Dictionary<string, string> { { UpdaterEnvironment.NewFolder("other"), "OTHER" } }
            });
            var updates = _environment.Service.GetRegisteredUpdates(UpdaterEnvironment.Application, _environment.ApplicationPath);

            Assert.True(updates.IsSuccess, updates.ErrorMessage);
            // Exactly one update is listed, the logged params package, and its state is Installed.
            ControllableUpdateDescriptionV1 update = Assert.Single(updates.Value);
            Assert.Equal(_environment.ServerParamsId, update.PackageDescription.PackageDescription.Id);
            Assert.Equal((int)ControllableUpdateState.Installed, update.UpdateState);
        }

        // An import that failed (a patch whose layers can't be read) leaves a checksum beside
        // its temporary copy; the next download of the same name is imported with its own checksum.
        [Fact]
        public void NextImportOfTheSameNameHasItsOwnChecksum()
        {
            // A unique name under the download folder. The two copies below write over each other
            // without touching other tests' files.
            string downloaded = Path.Combine(_environment.ParamsFolder, DeploymentConst.UpdaterFolder, "same-" + Guid.NewGuid().ToString("N") + ".dplx");
            Guid setupId = Guid.NewGuid();
            // This patch carries a Client.zip holding plain text, so its layers can't be read and
            // its import fails.
            File.Copy(UpdaterEnvironment.CreatePackage(Guid.NewGuid(), SetupPackageType.Patch, "1.2.0.0", "patch", UpdaterEnvironment.NewFolder("failed"), "Client.zip", "not a zip"), downloaded);
            _environment.Service.GetRegisteredUpdates(UpdaterEnvironment.Application, _environment.ApplicationPath);
            // The same file name is overwritten with a valid setup under a new id, and the second
            // call imports it.
            File.Copy(UpdaterEnvironment.CreatePackage(setupId, SetupPackageType.Setup, "1.2.0.0", "setup 1.2", UpdaterEnvironment.NewFolder("good")), downloaded);
            _environment.Service.GetRegisteredUpdates(UpdaterEnvironment.Application, _environment.ApplicationPath);

            string package = Path.Combine(_environment.ParamsFolder, DeploymentConst.RepositoryFolder, setupId + ".dplx");
            // The .sha1 must equal the hash computed from the imported package itself, not the
            // checksum the failed import left behind.
            Assert.Equal(FilesCompare.GenerateHashKey(package), File.ReadAllText(package + ".sha1"));
        }

        // A setup that differs from the package's is refused; the matching one reaches the
        // launch in the user's session, which needs Windows.
        [Fact]
        public void StartUpdateChecksTheSetupAgainstThePackage()
        {
            // Makes sure the local 1.5 setup is in the repository.
            _environment.Service.GetRegisteredUpdates(UpdaterEnvironment.Application, _environment.ApplicationPath);
            // StartUpdate reads Setup.exe from this LastSetup/Temp folder under the application's
            // params folder.
            string setupFolder = Directory.CreateDirectory(Path.Combine(_environment.ParamsFolder, DeploymentConst.ParamsFolder, UpdaterEnvironment.Application, "LastSetup", "Temp")).FullName;
            // This text differs from the "setup 1.5" packed into the local setup, so the
            // comparison fails.
            File.WriteAllText(Path.Combine(setupFolder, "Setup.exe"), "tampered");

            SimpleBusinessResult refused = _environment.Service.StartUpdate(UpdaterEnvironment.Application, _environment.ApplicationPath, _environment.LocalSetupId, 1);
            // Now the text matches the packed Setup.exe.
            File.WriteAllText(Path.Combine(setupFolder, "Setup.exe"), "setup 1.5");
            SimpleBusinessResult launched = _environment.Service.StartUpdate(UpdaterEnvironment.Application, _environment.ApplicationPath, _environment.LocalSetupId, 1);

            // The first call is refused with the invalid-update message. The second passes the
            // check and fails later, at the launch step, whose error names wtsapi32.
            Assert.Contains("ne semble pas contenir de mise à jour valide", refused.ErrorMessage);
            Assert.DoesNotContain("ne semble pas contenir de mise à jour valide", launched.ErrorMessage);
            Assert.Contains("wtsapi32", launched.ErrorMessage);
        }

        // The repository's cleaning keeps a CO bundle that a CO application still needs, though
        // no CP application needs it.
        [Fact]
        public void CleaningKeepsACoBundleNeededByCo()
        {
            // Registers a second application, "CO", with its own folder.
            _environment.Service.SetUpdaterSettings(new ApplicationUpdaterSettingsV1("CO", UpdaterEnvironment.NewFolder("co")) { CurrentVersion = new Version(1, 0, 0, 0), PlanningSettings = new ApplicationUpdaterPlanningSettingsV1() });
            // A first cleaning removes the setups (they have no model): the second removes no other.
            DeploymentService.CleanRepository();
            Guid bundleId = Guid.NewGuid();
            string bundle = Path.Combine(_environment.ParamsFolder, DeploymentConst.RepositoryFolder, bundleId + ".dplx");
            // The CO bundle, version 2.0, is written straight into the repository folder instead
            // of going through the download import.
            SetupPackageHelper.CreatePackage(new SetupDescription { Id = bundleId, ApplicationName = "CO", Version = "2.0.0.0", PackageDataType = SetupPackageType.Bundle, FullSetup = false }, UpdaterEnvironment.NewFolder("bundle"), bundle);
            DeploymentService.CleanRepository();
            // Puts local.dplx back into the download folder, because the first cleaning removed
            // the setups and later tests import the local setup again.
            File.Copy(_environment.LocalSetupPackage, Path.Combine(_environment.ParamsFolder, DeploymentConst.UpdaterFolder, "local.dplx"), true);

            Assert.True(File.Exists(bundle));
        }

        // Disconnected updates, server out of reach: a params package of the index whose file is
        // gone is passed over, and the other one is still offered.
        [Fact]
        public void DisconnectedParamsOfferedDespiteAMissingOne()
        {
            // Both params packages go into the download folder, so the next GetRegisteredUpdates
            // imports both.
            string downloaded = Path.Combine(_environment.ParamsFolder, DeploymentConst.UpdaterFolder);
            Guid missingId = Guid.NewGuid(), paramsId = Guid.NewGuid();
            UpdaterEnvironment.CreatePackage(missingId, SetupPackageType.Params, "1.0.0.0", "params", downloaded);
            UpdaterEnvironment.CreatePackage(paramsId, SetupPackageType.Params, "1.0.0.0", "params", downloaded);
            _environment.Service.GetRegisteredUpdates(UpdaterEnvironment.Application, _environment.ApplicationPath);
            // After the import, one package file is deleted from the repository while its index
            // entry stays.
            File.Delete(Path.Combine(_environment.ParamsFolder, DeploymentConst.RepositoryFolder, missingId + ".dplx"));
            // Sets the service's CheckSetupStillValid setting to false; the finally block resets
            // it to null.
            SetupParameters.Default.Service["CheckSetupStillValid"] = false;
            ServiceProviderHelperBase.TestServiceProvider = new UpdaterEnvironment.UpdateServerProvider(new Uri("http://127.0.0.1:9/UpdateServer/"));
            try
            {
                SimpleBusinessResult<SetupDescriptionV1> result = _environment.Service.GetMostRelevantUpdateDescription(UpdaterEnvironment.CreateInfos(_environment.ApplicationPath, _environment.ModelId), UpdateKindFiltersV1.Parameters);

                // Using Value?.Id makes a null Value fail the equality check instead of throwing.
                Assert.Equal(paramsId, result.Value?.Id);
            }
            finally
            {
                SetupParameters.Default.Service["CheckSetupStillValid"] = null;
                ServiceProviderHelperBase.TestServiceProvider = new UpdaterEnvironment.UpdateServerProvider(_environment.ServerAddress);
            }
        }
    }

    /// <summary>
    /// One repository folder and one central update server stand-in for the whole class: the
    /// service reads its folder once, at start.
    /// </summary>
    public sealed class UpdaterEnvironment : IDisposable
    {
        /// <summary>
        /// This is the application name on every package, server description, settings object and
        /// infos object.
        /// </summary>
        public const string Application = "APPTEST";
        /// <summary>
        /// Each NewFolder call creates a new, uniquely named temp folder, so every field gets its
        /// own folder.
        /// </summary>
        public readonly string ParamsFolder = NewFolder("params");
        public readonly string ApplicationPath = NewFolder("app");
        public readonly Guid ModelId = Guid.NewGuid();
        public readonly Guid LocalSetupId = Guid.NewGuid();
        public readonly Guid ServerSetupId = Guid.NewGuid();
        public readonly Guid ServerParamsId = Guid.NewGuid();
        public readonly Uri ServerAddress;
        public readonly string LocalSetupPackage;
        private readonly Stubs.UpdateServer.UpdateServer _server;

        public UpdaterEnvironment()
        {
            // A fresh SetupParameters replaces the default. The params folder is set on it before
            // the service is created, because the service reads that folder once, when it starts.
            SetupParameters.Default = new SetupParameters();
            SetupParameters.Default.Service["ServicesParamsDirectoryPath"] = ParamsFolder;

            // For each package, the server folder holds the .dplx and an {id}.xml description
            // written by WriteServerDescription.
            string serverFolder = NewFolder("server");
            CreatePackage(ServerSetupId, SetupPackageType.Setup, "2.0.0.0", "setup 2.0", serverFolder);
            CreatePackage(ServerParamsId, SetupPackageType.Params, "1.0.0.0", "params", serverFolder);
            WriteServerDescription(serverFolder, ServerSetupId, SetupPackageType.Setup, "2.0.0.0");
            WriteServerDescription(serverFolder, ServerParamsId, SetupPackageType.Params, "1.0.0.0");
            // The port is chosen so that the next port is free too.
            int port = FreePort();
            ServerAddress = new Uri("http://127.0.0.1:" + port + "/UpdateServer/");
            _server = Stubs.UpdateServer.UpdateServer.Start(serverFolder, ServerAddress);
            ServiceProviderHelperBase.TestServiceProvider = new UpdateServerProvider(ServerAddress);

            // The older setup is a finished download, waiting to be imported into the repository.
            string downloaded = Path.Combine(ParamsFolder, DeploymentConst.UpdaterFolder);
            Directory.CreateDirectory(downloaded);
            LocalSetupPackage = CreatePackage(LocalSetupId, SetupPackageType.Setup, "1.5.0.0", "setup 1.5", NewFolder("local"));
            // The 1.5 setup is built in a folder of its own. A copy named local.dplx is left in
            // the download folder as a finished download.
            File.Copy(LocalSetupPackage, Path.Combine(downloaded, "local.dplx"));
            // CreateInfos names this empty file in its SetupInfos.
            File.WriteAllText(Path.Combine(ApplicationPath, "LocalConnectionTest.txt"), string.Empty);
            // The service is created last, after the params folder and the provider are set. The
            // application is then registered with the settings from CreateSettings.
            Service = new DeploymentService();
            Service.SetUpdaterSettings(Settings);
        }

        public DeploymentService Service { get; }

        /// <summary>
        /// Each read builds a new settings object.
        /// </summary>
        public ApplicationUpdaterSettingsV1 Settings => CreateSettings(ApplicationPath, ModelId);

        /// <summary>
        /// What the application says of itself when it asks for updates: version 1.0, client and
        /// services layers, a LocalConnectionTest file in its folder.
        /// </summary>
        internal static DeploymentProviderInfosV1 CreateInfos(string applicationPath, Guid modelId) => new DeploymentProviderInfosV1
        {
            ApplicationInfos = new ApplicationDescriptionV1(Application, applicationPath) { Version = "1.0.0.0" },
            SetupInfos = new SetupInfosV1(true, true, false, 1, 1, 0, 0, 1, 0, modelId,
                new OSInformationV1 { NumVersion = "10.0" }, Path.Combine(applicationPath, "LocalConnectionTest.txt"), false)
        };

        /// <summary>
        /// The application registered for centralized updates.
        /// </summary>
        internal static ApplicationUpdaterSettingsV1 CreateSettings(string applicationPath, Guid modelId) => new ApplicationUpdaterSettingsV1(Application, applicationPath)
        {
            ClientIds = new Collection<string> { "CLIENT1" },
            ModelIds = new Collection<string> { modelId.ToString() },
            IsUsingCentralizedServer = true,
            CurrentVersion = new Version(1, 0, 0, 0),
            BinaryName = "AppTest",
            PlanningSettings = new ApplicationUpdaterPlanningSettingsV1 { UpdatePeriodicity = 60 }
        };

        public void Dispose()
        {
            ServiceProviderHelperBase.TestServiceProvider = null;
            _server.Dispose();
        }

        public static string NewFolder(string name)
        {
            // For example, NewFolder("app") creates upd-app- followed by 32 hex digits, under the
            // temp path.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "upd-" + name + "-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// A package of one Setup.exe holding setupText, and of another file when one is named.
        /// </summary>
        internal static string CreatePackage(Guid id, SetupPackageType type, string version, string setupText, string folder, string otherFile = null, string otherText = null)
        {
            // Each package gets its own content folder, so extra files from one package never end
            // up in another.
            string content = NewFolder("content");
            File.WriteAllText(Path.Combine(content, "Setup.exe"), setupText);
            if (otherFile != null)
            {
                File.WriteAllText(Path.Combine(content, otherFile), otherText);
            }
            // The package is named {id}.dplx. Tests rely on this name to find it in the
            // repository.
            string package = Path.Combine(folder, id + ".dplx");
            SetupPackageHelper.CreatePackage(new SetupDescription
            {
                Id = id, ApplicationName = Application, Title = type + " " + version, Version = version,
                VersionMin = "1.0.0.0", VersionMax = "9.0.0.0", PackageDataType = type, FullSetup = false, Platform = default(Lanlavik.Platform.OSPlatformEnum)
            }, content, package);
            return package;
        }

        internal static void WriteServerDescription(string folder, Guid id, SetupPackageType type, string version)
        {
            // The server's description mirrors CreatePackage: same id, title and version range,
            // with the type stored as an int.
            var package = new PackageUpdateV1
            {
                IsValid = true,
                PackageDescription = new SetupDescriptionV1
                {
                    Id = id, ApplictionName = Application, Title = type + " " + version, Version = version,
                    VersionMin = "1.0.0.0", VersionMax = "9.0.0.0", PackageDataType = (int)type
                }
            };
            // The description goes to {id}.xml, next to the package of the same id.
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(folder, id + ".xml")))
            {
                new DataContractSerializer(typeof(PackageUpdateV1)).WriteObject(writer, package);
            }
        }

        /// <summary>
        /// The service model's test provider: the service's client channels go to the stand-in.
        /// </summary>
        internal sealed class UpdateServerProvider : Lanlavik.ServiceModel.IServiceProvider
        {
            private readonly Uri _address;

            public UpdateServerProvider(Uri address)
            {
                _address = address;
            }

            public TService GetService<TService>()
            {
                // Each request builds a new channel over a basic HTTP binding to the stored
                // address.
                return new ChannelFactory<TService>(new BasicHttpBinding(), new EndpointAddress(_address)).CreateChannel();
            }
        }

        /// <summary>
        /// A loopback port whose next port is free too (the stand-in serves its packages there).
        /// </summary>
        private static int FreePort()
        {
            // This loop keeps trying until it finds a port whose next port can be bound. For
            // example, if Loopback.FreePort gives 50000 and 50001 starts and stops cleanly, 50000
            // is returned; a SocketException means the next port is taken, so another port is
            // tried.
            while (true)
            {
                int port = Loopback.FreePort();
                try
                {
                    var next = new TcpListener(IPAddress.Loopback, port + 1);
                    next.Start();
                    next.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }
    }
}
