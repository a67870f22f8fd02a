using System;
using System.IO;
using Lanlavik.Configuration;
using Lanlavik.Progiciel.Data.Task;
using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>J32: the task launcher's switch, kept in the application's parameter folder (the Windows Task
    /// Scheduler and services themselves are not here).</summary>
    [Collection("SetupParameters")]
    public class TaskLauncherTests
    {
        [Fact]
        public void TaskLauncherIsSwitchedOffAndOnThroughItsParameterFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ip-task-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string setup = Path.Combine(folder, "setup.xml");
            File.WriteAllText(setup, "<Setup><Client><add key=\"ApplicationParamsDirectoryPath\" value=\"" + folder + "\" /></Client></Setup>");
            SetupParameters.Default = SetupParameters.Load(setup);
            try
            {
                Assert.True(TaskLauncherDynamicParameterHelper.IsTaskLauncherActivated());
                TaskLauncherDynamicParameterHelper.DeactivateTaskLauncher();
                Assert.True(File.Exists(Path.Combine(folder, "taskLauncherDynamicConfig.xml")));
                Assert.False(TaskLauncherDynamicParameterHelper.IsTaskLauncherActivated());
                TaskLauncherDynamicParameterHelper.ActivateTaskLauncher();
                Assert.True(TaskLauncherDynamicParameterHelper.IsTaskLauncherActivated());
            }
            finally
            {
                SetupParameters.Default = null;
            }
        }
    }
}
