/*
 * Tests backup descriptions against the running ServicesHost. Backups of domains 7 and 8 are
 * generated into a temporary folder, and the test polls the folder because Generate goes through a
 * one-way proxy. A search with a filter for domain 7 then returns both packages, and only domain
 * 8's carries a filter result. Two smaller tests check a bare description and a settings property.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Backend.Tests.ServiceModel;
using Lanlavik;
using Lanlavik.Backup;
using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using Lanlavik.Progiciel.Data.Backup;
using Lanlavik.Progiciel.Data.Domain;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>Backup descriptions and filters, as Data's backup finds them by type name, through ServicesHost.</summary>
    [Collection("ServicesHost")]
    public class BackupDescriptionTests
    {
        /// <summary>
        /// The fixture is taken only so the host exists. Every test switches the process to the
        /// client configuration.
        /// </summary>
        public BackupDescriptionTests(ServicesHostFixture host)
        {
            ServicesHostFixture.UseClientConfiguration();
        }

        [Fact]
        public void ServicesHost_stores_backups_of_domains_and_its_search_runs_the_backup_filter()
        {
            // A new GUID gives each run its own folder, and finally deletes it with its contents.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ip-backup-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var location = new BackupLocation(Guid.NewGuid(), BackupLocationKind.Local, new BackupLocationDescriptionPath("folder", BackupLocationDescriptionPath.CurrentComputer, folder));
                foreach (int domain in new[] { 7, 8 })
                {
                    // The two descriptions differ only in domain id.
                    var description = new BackupDescription(new DomainFilter(RadicalApplication.IW, new Version(5, 2), "C42", domain, "Main"), BackupTriggerType.User, BackupContentType.Domain)
                    {
                        IdProvider = new Guid("E423AF7C-FC2D-11d2-B126-00805FC73204"),
                        VersionSqlServer = new Version(12, 0),
                    };
                    // The file count is taken before Generate, which returns before the backup
                    // file is written.
                    int stored = Directory.GetFiles(folder, "*.svgx").Length;
                    BackupOneWayServiceBaseProxy.Instance.Generate(new GenerateArgs { ContainerRootDescription = description, LocationToStoreBackup = location });
                    // The folder is polled up to 100 times at 200 ms, about 20 seconds, until the
                    // count grows. If it never grows, the loop ends quietly and the assertions
                    // below fail.
                    for (int wait = 0; wait < 100 && Directory.GetFiles(folder, "*.svgx").Length == stored; wait++)
                    {
                        Thread.Sleep(200);
                    }
                }

                var filter = new BackupFilter { DomainFilter = new DomainFilter(RadicalApplication.IW, new Version(5, 2), "C42", 7, "Main", new Version(13, 0)) };
                // The search returns every package in the location, both domains, and marks each
                // with the result of the filter.
                BusinessResult<PackageFileInfoCollection> found = BackupBaseServiceProxy.Instance.ResearchPackagesFromServer(location, filter);
                Assert.True(found.IsSuccess);
                var byDomain = found.Value.ToDictionary(package => ((BackupDescription)package.ContainerRootDescription).IdDomain);
                Assert.Equal(new[] { 7, 8 }, byDomain.Keys.OrderBy(domain => domain));
                // An empty FilterResult means the package passes: domain 7 matches the filter, and
                // domain 8's FilterResult is filled in.
                Assert.True(string.IsNullOrEmpty(byDomain[7].FilterResult));
                Assert.Equal("C42", ((BackupDescription)byDomain[7].ContainerRootDescription).ClientIdentity);
                Assert.False(string.IsNullOrEmpty(byDomain[8].FilterResult));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void A_description_without_its_application_is_reported_by_both_checks()
        {
            // A default description has no application, and both checks must report it.
            var description = new BackupDescription();
            var toGenerate = new BusinessResult();
            description.ControlToGenerate(toGenerate);
            Assert.False(toGenerate.IsSuccess);
            var toRestore = new BusinessResult();
            description.ControlToRestore(toRestore);
            Assert.False(toRestore.IsSuccess);
        }

        [Fact]
        public void Backup_settings_keep_a_new_turnover_count()
        {
            // The settings are built with null and keep the turnover count that was set.
            var settings = new BackupSettings(null) { EndDomainTurnOver = 3 };
            Assert.Equal(3, settings.EndDomainTurnOver);
        }
    }
}
