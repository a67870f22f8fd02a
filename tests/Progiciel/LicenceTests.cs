/*
 * Two tests: one on licence files, packs of licences and validity rules, one on the licence row in
 * SQL Server. The first builds a licence file by nesting BinaryBlock writers on a LicenceWriter
 * and checks that reading it with the shipped keys throws. It then round-trips the file through a
 * LicencesFilerBase pack and passes variants of one baseline ICheckLicenceValidityData to
 * CheckLicenceValidity through Refusal. The second runs the installer's InstallLicence script
 * twice on a plain connection, then uses DBLicenceProvider to store used volumes and read the row
 * back. For the duration of that work, the default connection string is pointed at the server.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Backend.Tests.Data;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Progiciel.Data;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.Data.Licence;
using Lanlavik.Progiciel.Data.Licence.CheckValidity;
using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>Licences are refused with the shipped keys, and the validity rules refuse bad licence data.</summary>
    public class LicenceTests
    {
        /// <summary>
        /// Fixed answers for the validity check: the client has paid, the user is not an employee,
        /// nothing is connected, and the minimum version is 1.0. Only the installed licence, the
        /// dates, the machine id and Canceled are left for a test to change.
        /// </summary>
        private sealed class Data : ICheckLicenceValidityData
        {
            public InstalledLicence InstalledLicence { get; set; }
            public DateTime? LastUseDate { get; set; }
            /// <summary>
            /// The reference day from which every other date in these tests is an offset.
            /// </summary>
            public DateTime SystemDate { get; set; } = new DateTime(2026, 6, 1);
            /// <summary>
            /// A field that IsLicenceCanceled returns, so a test cancels the licence by setting it.
            /// </summary>
            public bool Canceled;
            public Guid MachineId { get; set; } = Guid.NewGuid();
            public bool IsFah => false;
            public ProtectionStep CurrentStep { get; set; }
            public bool IsEmployee => false;
            public Version MinAuthorizedVersion => new Version(1, 0);
            public bool IsConnected => false;
            public bool ClientHasPaid() => true;
            public bool IsLicenceCanceled() => Canceled;
            /// <summary>
            /// A no-op, so whatever the check saves stays only in the InstalledLicence object that
            /// the test still holds.
            /// </summary>
            public void SaveLicence(InstalledLicence installedLicence) { }
            public DateTime ApplicationExpirationDate => new DateTime(2030, 1, 1);
            public int WarningDelayBeforeLicenceExpiration => 60;
            public int WarningDelayBeforeSecondaryLicenceExpiration => 30;
            public int WarningDelayBeforeDemoExpiration => 30;
            public int WarningDelayBeforeVolumesExhausted => 60;
            public int WarningDelayBeforePeriodicVolumesReportingExhausted => 15;
            public bool UserCanHandleLicenceWarnings => true;
        }

        /// <summary>
        /// Baseline data that each refusal case changes in one value: last use one day before the
        /// system date, activation required, and an activation deadline 10 days after the system
        /// date.
        /// </summary>
        private static Data LicenceData()
        {
            var data = new Data { LastUseDate = new DateTime(2026, 5, 31) };
            var licence = new InstalledLicence { Domain = new DomainDescription() };
            licence.ActivationRequired = true;
            licence.ActivationExpirationDate = data.SystemDate.AddDays(10);
            data.InstalledLicence = licence;
            return data;
        }

        /// <summary>Checks the licence data, which must be refused, and gives the kind of the refusal.</summary>
        private static int Refusal(Data data)
        {
            BusinessResult br;
            // The check must return LicenceValidity.None. Only the first violation's ErrorKind is
            // returned, so when several rules would refuse, the order in which they run decides
            // the answer.
            Assert.Equal(LicenceValidity.None, CheckLicenceValidity.CheckValidity(data, out br));
            return br.Violations[0].ErrorKind;
        }

        [Fact]
        public void LicenceFileIsRefusedWithShippedKeysAndRulesRefuseBadLicences()
        {
            // Registers the shipped keys before any licence is read.
            DefaultLicenceKeys.SetDefaultLicenceKeys();
            // A licence file laid out as the format says, whose encrypted part no shipped key opens.
            var file = new MemoryStream();
            var writer = new LicenceWriter(file);
            // Seeded with 1, the 256 bytes are the same on every run.
            var cipher = new byte[256];
            new Random(1).NextBytes(cipher);
            // The header block holds three ints: 1, then int.MaxValue twice.
            using (var header = new BinaryBlock(writer, BinaryBlockKind.Header))
            {
                header.Write(1);
                header.Write(int.MaxValue);
                header.Write(int.MaxValue);
            }
            // The CryptedData block is opened on the ImmutableData block rather than on the
            // writer, so it ends up nested inside it.
            using (var immutable = new BinaryBlock(writer, BinaryBlockKind.ImmutableData))
            using (var crypted = new BinaryBlock(immutable, BinaryBlockKind.CryptedData))
                crypted.Write(cipher);
            // Rewound so that the reader starts at the header.
            file.Position = 0;
            // The layout follows the format, but no shipped key opens the encrypted part, so the
            // read throws LicenceFormatException.
            Assert.Throws<LicenceFormatException>(() => LicenceDataContainer.GetInstalledLicenceFromStream(file));

            // A pack of licence files gives them back one by one, each with its id.
            var pack = new LicencesFilerBase();
            // Rewound again because the failed read left the position moved.
            file.Position = 0;
            pack.WriteLicence(1, file);
            // The second entry is the bare cipher bytes: the pack stores any stream's content, not
            // only a licence file.
            pack.WriteLicence(2, new MemoryStream(cipher));
            // A new filer over the pack's stream gives the entries back in the order they were
            // written, each with its id.
            var packRead = new LicencesFilerBase(pack.GetStream());
            int id;
            Assert.Equal(file.ToArray(), ((MemoryStream)packRead.GetNextLicence(out id)).ToArray());
            Assert.Equal(1, id);
            Assert.Equal(cipher, ((MemoryStream)packRead.GetNextLicence(out id)).ToArray());
            Assert.Equal(2, id);
            // After the last entry, GetNextLicence returns null.
            Assert.Null(packRead.GetNextLicence(out id));

            var rolledBack = LicenceData();
            // The system date is one day before the last use date, as when the clock has been
            // turned back.
            rolledBack.SystemDate = rolledBack.LastUseDate.Value.AddDays(-1);
            Assert.Equal(FrameworkBusinessErrorKinds.ProtectionRef.InvalidSystemDate, Refusal(rolledBack));

            var canceled = LicenceData();
            canceled.Canceled = true;
            Assert.Equal(FrameworkBusinessErrorKinds.ProtectionRef.CanceledLicence, Refusal(canceled));

            var missedActivation = LicenceData();
            // The activation deadline moves from 10 days ahead to one day past while activation is
            // still required.
            missedActivation.InstalledLicence.ActivationExpirationDate = missedActivation.SystemDate.AddDays(-1);
            Assert.Equal(FrameworkBusinessErrorKinds.ProtectionRef.ActivationDeadlineExceeded, Refusal(missedActivation));

            var demo = LicenceData();
            demo.InstalledLicence.IsDemo = true;
            // A demo locked 40 days before the system date is refused as
            // LockingDateExceededAndBadMachine.
            demo.InstalledLicence.LockingDate = demo.SystemDate.AddDays(-40);
            demo.InstalledLicence.LockingReason = LockingReason.ExpiredDemo;
            Assert.Equal(FrameworkBusinessErrorKinds.ProtectionRef.LockingDateExceededAndBadMachine, Refusal(demo));

            var expired = LicenceData();
            // Expired 90 days ago and locked 30 days ago; the last assertion shows that the check
            // leaves LockingReason at ExpiredLicence.
            expired.InstalledLicence.ExpirationDate = expired.SystemDate.AddDays(-90);
            expired.InstalledLicence.LockingDate = expired.SystemDate.AddDays(-30);
            expired.InstalledLicence.LockingReason = LockingReason.ExpiredLicence;
            Assert.Equal(FrameworkBusinessErrorKinds.ProtectionRef.LockingDateExceededAndBadMachine, Refusal(expired));
            Assert.Equal(LockingReason.ExpiredLicence, expired.InstalledLicence.LockingReason);
        }

        /// <summary>A licence row stored by the installer's script (twice: inserted, then replaced) gets its used
        /// volumes from SetUsedVolumes, in SQL Server (the stand-in), and GetLicence reads the licence and its volumes back.</summary>
        [Fact]
        public void UsedVolumesAreStoredOnTheInstalledLicenceRow()
        {
            using (var server = new SqlServerStandIn())
            {
                SqlClientTests.OnFreshThread(() =>
                {
                    // The same string feeds the plain SqlConnection below and, through
                    // Default_DBConnectionString, DBLicenceProvider.
                    string connectionString = $"Data Source={server.DataSource};Initial Catalog=master;User ID=app;Password=secret";
                    // Kept so that the finally block can put the shipped value back.
                    string shipped = SetupParameters.Default.Service.Default_DBConnectionString;
                    SetupParameters.Default.Service["DBConnectionWorkLoadMode"] = "Single";
                    SetupParameters.Default.Service["Default_DBConnectionString"] = connectionString;
                    // A plain ConnectionStringRuleBase for this thread, reset to null in the
                    // finally block.
                    ConnectBase.ThreadConnectionStringRule = new ConnectionStringRuleBase();
                    try
                    {
                        // InstallLicence stores only a licence that a shipped key opens: its script stores the row here.
                        using (var connection = new SqlConnection(connectionString))
                        {
                            connection.Open();
                            // L1 is stored first with one byte, then L2 with three bytes for the
                            // same client, domain and application. GetLicence returning 1, 2, 3
                            // shows that the second run replaced the row.
                            foreach (string licenceId in new[] { "L1", "L2" })
                            {
                                using (var install = new SqlCommand(DBLicenceProvider.LoadSqlFromResource("Lanlavik.Progiciel.Data.Licence.Ressources.InstallLicence.sql"), connection))
                                {
                                    install.Parameters.AddWithValue("@ApplicationName", "Compta");
                                    install.Parameters.AddWithValue("@DomainId", 3);
                                    install.Parameters.AddWithValue("@ClientId", "C1");
                                    install.Parameters.AddWithValue("@ProviderClientId", DBNull.Value);
                                    install.Parameters.AddWithValue("@StreamLicence", licenceId == "L1" ? new byte[] { 0 } : new byte[] { 1, 2, 3 });
                                    install.Parameters.AddWithValue("@CLSID", Guid.NewGuid().ToString("B"));
                                    install.Parameters.AddWithValue("@DomainName", "Domain");
                                    install.Parameters.AddWithValue("@LicenceId", licenceId);
                                    install.ExecuteNonQuery();
                                }
                            }
                        }

                        BusinessResult br;
                        // Stores the bytes 9, 8, 7 as used volumes on the row that InstallLicence
                        // left for client C1, domain 3 and application Compta.
                        DBLicenceProvider.SetUsedVolumes("C1", 3, "Compta", new MemoryStream(new byte[] { 9, 8, 7 }), out br);
                        Assert.True(br.IsSuccess);

                        string dateOfLastUse;
                        DateTime systemDate;
                        bool updated;
                        byte[] usedVolumes;
                        // Reads the row back: the licence stream is L2's bytes and usedVolumes
                        // holds the bytes set above; the other out values are not checked.
                        var licence = (MemoryStream)DBLicenceProvider.GetLicence("C1", 3, "Compta", out dateOfLastUse, out systemDate, out updated, out usedVolumes, out br);
                        Assert.True(br.IsSuccess);
                        Assert.Equal(new byte[] { 1, 2, 3 }, licence.ToArray());
                        Assert.Equal(new byte[] { 9, 8, 7 }, usedVolumes);
                    }
                    finally
                    {
                        SetupParameters.Default.Service["Default_DBConnectionString"] = shipped;
                        ConnectBase.ThreadConnectionStringRule = null;
                    }
                });
            }
        }
    }
}
