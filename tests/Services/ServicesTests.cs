using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Backend.Tests.ServiceModel;
using Lanlavik;
using Lanlavik.Backup;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using Lanlavik.Progiciel;
using Lanlavik.Progiciel.ParameterStorage;
using Xunit;

namespace Backend.Tests.Services
{
    /// <summary>
    /// J34: each proxy of 006 calls its service hosted by ServicesHost, started by the ServicesHost fixture.
    /// </summary>
    [Collection("ServicesHost")]
    public class ServicesTests
    {
        private const string RootProviderId = "E423AF7C-FC2D-11d2-B126-00805FC73204";

        private readonly ServicesHostFixture _host;

        public ServicesTests(ServicesHostFixture host)
        {
            _host = host;
            ServicesHostFixture.UseClientConfiguration();
        }

        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "svc11-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        private static BackupLocation FolderLocation(string folder)
        {
            return new BackupLocation(Guid.NewGuid(), BackupLocationKind.Local, new BackupLocationDescriptionPath("folder", BackupLocationDescriptionPath.CurrentComputer, folder));
        }

        /// <summary>A package of the root provider alone, generated in the folder.</summary>
        private static string NewPackage(string folder)
        {
            var providers = new Dictionary<string, string> { { RootProviderId, typeof(ContainerRootProvider).AssemblyQualifiedName } };
            var description = new ContainerRootDescription { IdProvider = new Guid(RootProviderId) };
            string package = new ContainerProviderManager(providers) { ProviderContext = new object() }.GenerateContainer(description, folder);
            string named = Path.Combine(folder, "Package_test.svgx");
            File.Move(package, named);
            return named;
        }

        [Fact]
        public void Backup_service_lists_the_locations_the_packages_of_a_folder_and_its_free_space()
        {
            string folder = NewFolder();
            try
            {
                string package = NewPackage(folder);
                IBackupBaseService service = BackupBaseServiceProxy.Instance;

                BackupLocation server = service.GetLocations().Value.Single();
                Assert.Equal(BackupLocationKind.Server, server.LocationKind);

                BusinessResult<PackageFileInfoCollection> packages = service.ResearchPackagesFromServer(FolderLocation(folder), null);
                Assert.True(packages.IsSuccess);
                Assert.Equal(package, packages.Value.Single().FileName);

                BusinessResult<long> space = service.GetAvailableSpaceFromServer(FolderLocation(folder));
                Assert.True(space.IsSuccess);
                Assert.True(space.Value > 0);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Streaming_service_uploads_a_package_to_a_server_location_and_downloads_it_back()
        {
            string folder = NewFolder();
            try
            {
                byte[] content = File.ReadAllBytes(NewPackage(folder));
                Guid idProcess = Guid.NewGuid();
                IBackupBaseStreamingService service = BackupBaseStreamingServiceProxy.Instance;

                ResponseTransfertFromLocalParameters upload;
                using (var stream = new MemoryStream(content))
                {
                    upload = service.TransfertBackupFromLocal(new RequestTransfertFromLocalParameters { IdProcess = idProcess, FileName = "Package_up.svgx", CompleteLength = content.Length, InStream = stream });
                }
                Assert.True(upload.Br.IsSuccess);
                Assert.Equal(BackupLocationKind.Server, upload.StoredBackupLocation.LocationKind);

                ResponseTransfertToLocalParameters download = service.TransfertBackupToLocal(new RequestTransfertToLocalParameters { IdProcess = idProcess });
                using (var received = new MemoryStream())
                {
                    download.Stream.CopyTo(received);
                    Assert.Equal(content, received.ToArray());
                }
                Assert.Equal(content.Length, download.CompleteLength);
                download.Dispose();
                Directory.Delete(((BackupLocationDescriptionPath)upload.StoredBackupLocation.LocationDescription).Path, true);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void One_way_service_generates_a_package_and_stores_it_in_the_requested_folder()
        {
            string folder = NewFolder();
            try
            {
                var args = new GenerateArgs
                {
                    ContainerRootDescription = new ContainerRootDescription { IdProvider = new Guid(RootProviderId) },
                    LocationToStoreBackup = FolderLocation(folder),
                };
                BackupOneWayServiceBaseProxy.Instance.Generate(args);

                for (int wait = 0; wait < 100 && Directory.GetFiles(folder, "*.svgx").Length == 0; wait++)
                {
                    Thread.Sleep(200);
                }
                Assert.NotNull(ContainerRootHelper.LoadDescriptionFromPackage(Directory.GetFiles(folder, "*.svgx").Single()));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The call went through to the hosted service, which failed: its fault comes back, and under Mono (see README)
        /// as an error of the reading of the fault reply.
        /// </summary>
        private static void AssertFaultOfTheHostedService(Action call)
        {
            Exception error = Record.Exception(call);
            Assert.NotNull(error);
            Assert.True(error is FaultException || error.StackTrace.Contains("DeserializeReply"), error.ToString());
        }

        private string ReadHostErrorLog()
        {
            using (var log = new FileStream(Path.Combine(_host.HostDirectory, "Params", "ErrLogService.isa"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(log))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void Sql_management_service_creates_a_database_reads_a_setting_and_logs_the_server_it_is_configured_with()
        {
            // The stand-in listens where the host's shipped connection string (Parameter.Setup.Config) points.
            string dataSource = new SqlConnectionStringBuilder(SetupParameters.Default.Service.Default_DBConnectionString).DataSource;
            using (var server = new SqlServerStandIn(dataSource.Contains(",") ? int.Parse(dataSource.Split(',')[1]) : 1433))
            {
                ISqlManagementService service = SqlManagementServiceProxy.Instance;
                BusinessResult br;
                service.CreateDatabase("Shop", Path.Combine(server.DataFolder, "Shop.mdf"), 20, "FR", out br);
                Assert.True(br.IsSuccess);
                Assert.True(File.Exists(Path.Combine(server.DataFolder, "Shop.db")));

                // The database exists: SQL Server's error 1801, which SqlExceptionHandler analyses, traces and
                // raises as critical.
                int logged = ReadHostErrorLog().Length;
                AssertFaultOfTheHostedService(() => service.CreateDatabase("Shop", Path.Combine(server.DataFolder, "Shop.mdf"), 20, "FR", out br));
                Assert.Contains("SqlError Detail :  [Number = 1801]", ReadHostErrorLog().Substring(logged));

                Assert.Equal(Path.Combine(server.DataFolder, "Backup"), service.GetParameter("BackupDirectory", out br));
                Assert.True(br.IsSuccess);

                // The server's informations (its xp_msver rows) are traced by the service.
                logged = ReadHostErrorLog().Length;
                service.LogSqlServerInformations();
                for (int wait = 0; wait < 100 && !ReadHostErrorLog().Substring(logged).Contains("ProductName: Microsoft SQL Server"); wait++)
                {
                    Thread.Sleep(100);
                }
                Assert.Contains("ProductName: Microsoft SQL Server", ReadHostErrorLog().Substring(logged));
            }
        }

        [Fact]
        public void Maintenance_service_is_hosted_and_has_no_planning_storage()
        {
            AssertFaultOfTheHostedService(() => MaintenanceServiceProxy.Instance.GetActiveMaintenance());
        }

        [Fact]
        public void Parameters_service_is_hosted_and_has_no_parameter_storage()
        {
            AssertFaultOfTheHostedService(() => ParametersServiceProxy.Instance.GetParametersId("concept"));
        }
    }
}
