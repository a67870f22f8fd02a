/*
 * Two tests, each of which replaces SetupParameters.Default with a setup file of its own and
 * restores it afterwards. The first points ApplicationParamsDirectoryPath at a new temporary
 * folder and switches the task launcher off and on; taskLauncherDynamicConfig.xml must appear in
 * that folder. The second points the default connection string at a SqlServerStandIn and checks
 * that SqlNotificationManager's backup-task lookup reaches that server.
 */
using System;
using System.IO;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.DatabaseUtils;
using Lanlavik.Progiciel.Data.Task;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>The task launcher's switch, kept in the application's parameter folder (the Windows Task
    /// Scheduler and services themselves are not here).</summary>
    [Collection("Progiciel shared settings")]
    public class TaskLauncherTests
    {
        [Fact]
        public void TaskLauncherIsSwitchedOffAndOnThroughItsParameterFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ip-task-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string setup = Path.Combine(folder, "setup.xml");
            File.WriteAllText(setup, "<Setup><Client><add key=\"ApplicationParamsDirectoryPath\" value=\"" + folder + "\" /></Client></Setup>");
            SetupParameters previous = SetupParameters.Default;
            SetupParameters.Default = SetupParameters.Load(setup);
            try
            {
                // The new folder has no parameter file yet, and in that state the launcher counts
                // as activated.
                Assert.True(TaskLauncherDynamicParameterHelper.IsTaskLauncherActivated());
                TaskLauncherDynamicParameterHelper.DeactivateTaskLauncher();
                // Deactivating writes the file, and the next IsTaskLauncherActivated call reports
                // false.
                Assert.True(File.Exists(Path.Combine(folder, "taskLauncherDynamicConfig.xml")));
                Assert.False(TaskLauncherDynamicParameterHelper.IsTaskLauncherActivated());
                TaskLauncherDynamicParameterHelper.ActivateTaskLauncher();
                Assert.True(TaskLauncherDynamicParameterHelper.IsTaskLauncherActivated());
            }
            finally
            {
                SetupParameters.Default = previous;
            }
        }

        [Fact]
        public void SqlAgentJobIsLookedForOnTheServerAndInstanceGiven()
        {
            using (var server = new SqlServerStandIn())
            {
                string setup = Path.Combine(server.DataFolder, "setup.xml");
                File.WriteAllText(setup, "<Setup><Service><add key=\"DBConnectionWorkLoadMode\" value=\"Single\" /><add key=\"AdminIP_DBConnectionString\" value=\"User ID=AdminIP\" />"
                    + $"<add key=\"Default_DBConnectionString\" value=\"Data Source={server.DataSource};Initial Catalog=master;User ID=app\" /></Service></Setup>");
                SetupParameters previous = SetupParameters.Default;
                SetupParameters.Default = SetupParameters.Load(setup);
                try
                {
                    // The instance's port follows its name (server\instance,port): the stand-in answers for any instance.
                    string[] hostAndPort = server.DataSource.Split(',');
                    // DataSource has the form host,port: the host is passed as the server, and the
                    // port follows the instance name IW.
                    Data.SqlClientTests.OnFreshThread(() => new SqlNotificationManager(hostAndPort[0], "IW," + hostAndPort[1]).ExistBackupTaskToSql(new BusinessResult()));
                    // The server's log must contain sp_help_job, which shows the query went to
                    // this server; the BusinessResult is not checked.
                    Assert.Contains("sp_help_job", server.Log);
                }
                finally
                {
                    SetupParameters.Default = previous;
                }
            }
        }
    }
}
