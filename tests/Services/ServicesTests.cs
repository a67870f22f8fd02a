/*
 * Drives the backup, streaming, one-way, SQL management, maintenance and parameters services end
 * to end through their client proxies, against the host shared by the ServicesHost collection and
 * the SQL server of the ShippedSqlServer fixture. The constructor switches to the client
 * configuration before any proxy is used. Backup tests build packages in a fresh temporary folder
 * with NewPackage and FolderLocation, and delete that folder in finally. One-way calls return
 * before their work ends, so those tests poll a process status or the host's error log before
 * asserting. Log text is searched only past the length recorded before a call, so entries from
 * earlier calls do not match.
 */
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
using Lanlavik.Data.Maintenance;
using Lanlavik.Data.Package;
using Lanlavik.Data.Process;
using Lanlavik.Progiciel;
using Lanlavik.Progiciel.Data.DatabaseUtils;
using Lanlavik.Progiciel.ParameterStorage;
using Xunit;

namespace Backend.Tests.Services
{
    /// <summary>
    /// Each proxy of 006 calls its service hosted by ServicesHost, started by the ServicesHost fixture.
    /// </summary>
    [Collection("ServicesHost")]
    public class ServicesTests
    {
        /// <summary>
        /// Used as the key of the provider map in NewPackage and, parsed to a Guid, as IdProvider
        /// of the root descriptions, so both name the same provider.
        /// </summary>
        private const string RootProviderId = "E423AF7C-FC2D-11d2-B126-00805FC73204";

        /// <summary>
        /// The shared host, read here for its error log.
        /// </summary>
        private readonly ServicesHostFixture _host;
        /// <summary>
        /// The SQL server process of the ShippedSqlServer fixture, used for its data folder, its
        /// data source and the log of what it received.
        /// </summary>
        private readonly SqlServerStandIn _server;

        public ServicesTests(ServicesHostFixture host, ShippedSqlServer server)
        {
            _host = host;
            _server = server.StandIn;
            // Runs before any proxy call in the tests below.
            ServicesHostFixture.UseClientConfiguration();
        }

        private static string NewFolder()
        {
            // The Guid in the name keeps separate runs and tests in distinct folders; each test
            // deletes its folder in finally.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "svc11-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        private static BackupLocation FolderLocation(string folder)
        {
            // A Local location for the folder path on the current computer, with a new Guid on
            // each call.
            return new BackupLocation(Guid.NewGuid(), BackupLocationKind.Local, new BackupLocationDescriptionPath("folder", BackupLocationDescriptionPath.CurrentComputer, folder));
        }

        /// <summary>A package of the root provider alone, generated in the folder.</summary>
        private static string NewPackage(string folder)
        {
            var providers = new Dictionary<string, string> { { RootProviderId, typeof(ContainerRootProvider).AssemblyQualifiedName } };
            var description = new ContainerRootDescription { IdProvider = new Guid(RootProviderId) };
            // GenerateContainer returns the path of the file it wrote in the folder.
            string package = new ContainerProviderManager(providers) { ProviderContext = new object() }.GenerateContainer(description, folder);
            string named = Path.Combine(folder, "Package_test.svgx");
            // File.Move throws if the target name exists, so NewPackage can run only once per
            // folder.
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

                // Single fails unless exactly one location is configured, and that one must be of
                // kind Server.
                BackupLocation server = service.GetLocations().Value.Single();
                Assert.Equal(BackupLocationKind.Server, server.LocationKind);

                BusinessResult<PackageFileInfoCollection> packages = service.ResearchPackagesFromServer(FolderLocation(folder), null);
                Assert.True(packages.IsSuccess);
                // FileName carries the full path, and Single proves that nothing else in the
                // folder was listed.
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
                    // The upload is registered under idProcess, and the download below passes only
                    // that id; CompleteLength gives the full length of the stream.
                    upload = service.TransfertBackupFromLocal(new RequestTransfertFromLocalParameters { IdProcess = idProcess, FileName = "Package_up.svgx", CompleteLength = content.Length, InStream = stream });
                }
                Assert.True(upload.Br.IsSuccess);
                Assert.Equal(BackupLocationKind.Server, upload.StoredBackupLocation.LocationKind);

                ResponseTransfertToLocalParameters download = service.TransfertBackupToLocal(new RequestTransfertToLocalParameters { IdProcess = idProcess });
                using (var received = new MemoryStream())
                {
                    download.Stream.CopyTo(received);
                    // Byte-for-byte equality shows that the file stored by the upload is the one
                    // returned for the same process id.
                    Assert.Equal(content, received.ToArray());
                }
                Assert.Equal(content.Length, download.CompleteLength);
                // The response is disposed, releasing its stream, before the stored folder is
                // deleted.
                download.Dispose();
                // The upload went to a folder chosen by the server and reported in
                // StoredBackupLocation; it is removed so the run leaves no file behind.
                Directory.Delete(((BackupLocationDescriptionPath)upload.StoredBackupLocation.LocationDescription).Path, true);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void One_way_service_generates_the_package_of_a_created_process_and_stores_it_in_the_requested_folder()
        {
            string folder = NewFolder();
            try
            {
                Guid idProcess = Guid.NewGuid();
                var args = new GenerateArgs
                {
                    ContainerRootDescription = new ContainerRootDescription { IdProvider = new Guid(RootProviderId), Id = idProcess },
                    LocationToStoreBackup = FolderLocation(folder),
                };
                IBackupBaseService service = BackupBaseServiceProxy.Instance;
                // The process is created before Generate so that its status can be read; it starts
                // Pending.
                Assert.True(service.CreateGenerateProcess(idProcess).IsSuccess);
                Assert.Equal(WorkStateProcessus.Pending, service.GetGenerateProcessStatus(idProcess).Value.State);
                BackupOneWayServiceBaseProxy.Instance.Generate(args);

                // Generate returns at once, so the status is polled every 200 ms, up to 100 times
                // (about 20 seconds), until it reaches InSuccess.
                for (int wait = 0; wait < 100 && service.GetGenerateProcessStatus(idProcess).Value.State != WorkStateProcessus.InSuccess; wait++)
                {
                    Thread.Sleep(200);
                }
                Assert.Equal(WorkStateProcessus.InSuccess, service.GetGenerateProcessStatus(idProcess).Value.State);
                // The generated package is the only .svgx file in the folder, and it loads back as
                // a description.
                Assert.NotNull(ContainerRootHelper.LoadDescriptionFromPackage(Directory.GetFiles(folder, "*.svgx").Single()));
                // An unknown process id gives a failed result rather than a status.
                Assert.False(service.GetGenerateProcessStatus(Guid.NewGuid()).IsSuccess);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void One_way_service_restores_a_package_its_process_if_any_running_then_in_success_or_in_error()
        {
            string folder = NewFolder();
            try
            {
                // The package is listed back through ResearchPackagesFromServer rather than built
                // from its path, so the restore receives the PackageFileInfo that the service
                // produces.
                NewPackage(folder);
                IBackupBaseService service = BackupBaseServiceProxy.Instance;
                // A path with no file behind it, used for a restore that fails.
                var missing = new PackageFileInfo(null, null, Path.Combine(folder, "Package_missing.svgx"));
                // Each pair holds a package and the state its restore is awaited in: the listed
                // package ends InSuccess and the missing one ends InError.
                foreach (var restore in new[] { Tuple.Create(service.ResearchPackagesFromServer(FolderLocation(folder), null).Value.Single(), WorkStateProcessus.InSuccess), Tuple.Create(missing, WorkStateProcessus.InError) })
                {
                    Guid idProcess = Guid.NewGuid();
                    // A fresh id for each restore keeps the states of the two processes apart.
                    Assert.True(service.CreateRestoreProcess(idProcess, new ContextConnection()).IsSuccess);
                    BackupOneWayServiceBaseProxy.Instance.Restore(new RestoreArgs { BackupFileInfo = restore.Item1, IdProcess = idProcess });
                    // The loop polls up to 100 times at 200 ms until the expected state appears,
                    // whether success or error.
                    for (int wait = 0; wait < 100 && service.GetRestoreProcessStatus(idProcess, null).Value.State != restore.Item2; wait++)
                    {
                        Thread.Sleep(200);
                    }
                    Assert.Equal(restore.Item2, service.GetRestoreProcessStatus(idProcess, null).Value.State);
                }

                // Without a process the restore runs to its result, here the error of its missing package in the host's log.
                int logged = _host.ReadErrorLog().Length;
                BackupOneWayServiceBaseProxy.Instance.Restore(new RestoreArgs { BackupFileInfo = missing });
                // Only text written after the recorded length is searched, so an earlier identical
                // entry does not count.
                for (int wait = 0; wait < 100 && !_host.ReadErrorLog().Substring(logged).Contains("The package file does not exist."); wait++)
                {
                    Thread.Sleep(200);
                }
                Assert.Contains("The package file does not exist.", _host.ReadErrorLog().Substring(logged));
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
            // Record.Exception returns null when the call succeeds, which fails the NotNull check.
            Exception error = Record.Exception(call);
            Assert.NotNull(error);
            // The exception's text becomes the failure message, showing what came back instead.
            Assert.True(error is FaultException || error.StackTrace.Contains("DeserializeReply"), error.ToString());
        }

        [Fact]
        public void Sql_management_service_creates_a_database_reads_a_setting_checkpoints_and_logs_the_server_it_is_configured_with()
        {
            SqlServerStandIn server = _server;
            ISqlManagementService service = SqlManagementServiceProxy.Instance;
            BusinessResult br;
            // The file name passed ends in .mdf, while the next assertion expects Shop.db in the
            // data folder.
            service.CreateDatabase("Shop", Path.Combine(server.DataFolder, "Shop.mdf"), 20, "FR", out br);
            Assert.True(br.IsSuccess);
            Assert.True(File.Exists(Path.Combine(server.DataFolder, "Shop.db")));

            // The database exists: SQL Server's error 1801, which SqlExceptionHandler analyses, traces and
            // raises as critical.
            int logged = _host.ReadErrorLog().Length;
            AssertFaultOfTheHostedService(() => service.CreateDatabase("Shop", Path.Combine(server.DataFolder, "Shop.mdf"), 20, "FR", out br));
            // The search starts past the earlier log length, which ties the 1801 entry to the
            // second call.
            Assert.Contains("SqlError Detail :  [Number = 1801]", _host.ReadErrorLog().Substring(logged));

            // BackupDirectory reads back as the Backup subfolder of the server's data folder.
            Assert.Equal(Path.Combine(server.DataFolder, "Backup"), service.GetParameter("BackupDirectory", out br));
            Assert.True(br.IsSuccess);

            // The checkpoint runs ZALNETRO.DatabaseCheckpoint in the common database IW-Master, deployed by ShippedSqlServer.
            service.CreateCheckpoint(out br);
            // On failure, the result's violation messages become the assertion's message.
            Assert.True(br.IsSuccess, br.GetAllViolationMessages());
            // server.Log holds what the server received, so the checkpoint is checked as a remote
            // procedure call in IW-Master.
            Assert.Contains("RPC [IW-Master] ZALNETRO.DatabaseCheckpoint", server.Log);

            // The server's informations (its xp_msver rows) are traced by the service.
            logged = _host.ReadErrorLog().Length;
            service.LogSqlServerInformations();
            // The trace may be written after the call returns, so the log is polled every 100 ms,
            // up to 100 times (about 10 seconds).
            for (int wait = 0; wait < 100 && !_host.ReadErrorLog().Substring(logged).Contains("ProductName: Microsoft SQL Server"); wait++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains("ProductName: Microsoft SQL Server", _host.ReadErrorLog().Substring(logged));
        }

        [Fact]
        public void Maintenance_service_shows_the_planning_not_ended_and_updates_its_state()
        {
            SqlServerStandIn server = _server;
            IMaintenanceService service = MaintenanceServiceProxy.Instance;
            // The first call creates the Maintenance table in the database of the shipped connection: no planning.
            BusinessResult<MaintenancePlanning> none = service.GetActiveMaintenance();
            Assert.True(none.IsSuccess);
            Assert.Null(none.Value);

            // Plannings are written by the application's tools: here into the table.
            Guid ended = Guid.NewGuid(), planned = Guid.NewGuid();
            var begin = new DateTime(2027, 1, 10, 22, 0, 0);
            // Connects straight to master, bypassing the service; Enlist=false keeps the
            // connection out of any ambient transaction.
            using (var connection = new SqlConnection($"Data Source={server.DataSource};Initial Catalog=master;User ID=test;Password=test;Enlist=false"))
            {
                connection.Open();
                // One planning already Finished and beginning a week earlier, and one in Default
                // at begin; only the second should come back as active.
                foreach (var planning in new[] { Tuple.Create(ended, MaintenanceState.Finished, begin.AddDays(-7)), Tuple.Create(planned, MaintenanceState.Default, begin) })
                {
                    // Both rows end two hours after their begin and store duration 120 and type 1,
                    // which reads back as MaintenanceType.Deployment.
                    using (var insert = new SqlCommand("INSERT INTO [dbo].[Maintenance] ([Id], [State], [PlannedBegin], [PlannedEnd], [PlannedDuration], [Type]) VALUES (@id, @state, @begin, @end, 120, 1)", connection))
                    {
                        insert.Parameters.AddWithValue("@id", planning.Item1);
                        insert.Parameters.AddWithValue("@state", (int)planning.Item2);
                        insert.Parameters.AddWithValue("@begin", planning.Item3);
                        insert.Parameters.AddWithValue("@end", planning.Item3.AddHours(2));
                        insert.ExecuteNonQuery();
                    }
                }
            }

            MaintenancePlanning active = service.GetActiveMaintenance().Value;
            Assert.Equal(planned, active.Id);
            // The fields are compared as one array, so a mismatch shows them all at once.
            Assert.Equal(new object[] { MaintenanceState.Default, begin, begin.AddHours(2), 120, MaintenanceType.Deployment },
                new object[] { active.State, active.PlannedBegin, active.PlannedEnd, active.PlannedDuration, active.Type });

            // Idle still counts as active; once the planning is Finished, GetActiveMaintenance
            // returns no planning.
            Assert.True(service.UpdateMaintenanceState(planned, MaintenanceState.Idle).IsSuccess);
            Assert.Equal(MaintenanceState.Idle, service.GetActiveMaintenance().Value.State);
            Assert.True(service.UpdateMaintenanceState(planned, MaintenanceState.Finished).IsSuccess);
            Assert.Null(service.GetActiveMaintenance().Value);
        }

        [Fact]
        public void Parameters_service_stores_sets_under_an_id_by_concept_replaces_and_deletes_them()
        {
            IParametersService service = ParametersServiceProxy.Instance;
            var printer = new ApplicationParameters { ConceptProperty = "Printer", ConceptValue = "Office" };
            printer.Properties.Add("Code", "P1");
            printer.Properties.Add("Name", "Laser");
            var tray = new ApplicationParameters { ConceptProperty = "Tray", ConceptValue = "A4" };
            tray.Properties.Add("Sheets", "250");

            // Create stores the first set and returns the id under which further concepts are
            // inserted.
            Guid id = service.Create(printer).Value;
            Assert.True(service.Insert(id, tray).IsSuccess);
            // A property already stored under the id and concept: its violation comes back and nothing is stored.
            var more = new ApplicationParameters { ConceptProperty = "Tray", ConceptValue = "A4" };
            more.Properties.Add("Color", "White");
            more.Properties.Add("Sheets", "500");
            // The new property Color is refused along with the duplicate Sheets.
            Assert.False(service.Insert(id, more).IsSuccess);
            // The id is the only one under Printer that the service knows of.
            Assert.Equal(new[] { id }, service.GetParametersId("Printer").Value);
            ApplicationParameters read = service.GetAllParameters(id, "Printer").Value;
            Assert.Equal("Office", read.ConceptValue);
            // Dictionaries compare by content: Code P1 and Name Laser.
            Assert.Equal(printer.Properties, read.Properties);

            // Update replaces the set of its concept; the other concept's set stays.
            printer.Properties.Remove("Name");
            printer.Properties["Code"] = "P2";
            Assert.True(service.Update(id, printer).IsSuccess);
            // The stored Printer set is now only Code P2; Name is not kept from before.
            Assert.Equal(printer.Properties, service.GetAllParameters(id, "Printer").Value.Properties);
            Assert.Equal(tray.Properties, service.GetAllParameters(id, "Tray").Value.Properties);

            // Delete by id removes every concept under it: Printer no longer lists the id, and
            // Tray reads back as null.
            Assert.True(service.Delete(id).IsSuccess);
            Assert.Empty(service.GetParametersId("Printer").Value);
            Assert.Null(service.GetAllParameters(id, "Tray").Value);
        }
    }
}
