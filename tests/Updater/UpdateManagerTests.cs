/*
 * Tests two pieces of the update manager in isolation, each test with its own temporary root and
 * no shared fixture. UpdaterRepositoryFolder keeps download jobs in state.xml, moves finished
 * downloads into the deployment folder with a .sha1 file, survives unreadable state files, and
 * shows the same state to a new instance on that root. PeriodicTask keeps running after a pass
 * throws and stops once its token is cancelled.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanlavik.Data.Deployment;
using Lanlavik.UpdaterService.UpdateManager;
using Lanlavik.UpdaterService.UpdateManager.Data;
using Xunit;

namespace Backend.Tests.Updater
{
    public class UpdateManagerTests
    {
        // A download job is stored in state.xml, completed into Deployment/Downloaded with its
        // .sha1, and found again by a new repository on the same folder.
        [Fact]
        public void RepositoryFolderKeepsDownloadStatesAndCompletesDownloads()
        {
            // A new root for each run, so no state from earlier runs is found.
            string root = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
            var repository = new UpdaterRepositoryFolder(root);
            var update = new UpdateDescription { FileName = "package.dplx", FileId = Guid.NewGuid().ToString(), Hash = "0A1B2C" };
            Guid jobId = Guid.NewGuid();
            // Once the job is added, the update counts as downloading.
            repository.AddJob(jobId, update);
            Assert.True(repository.IsDownloading(update));

            File.WriteAllText(repository.GetFullDownloadPath("package.dplx"), "package");
            repository.SetDownloadComplete(jobId);
            // Complete is called twice with different hashes. The asserts below show that the file
            // and the .sha1 hold the second hash.
            repository.Complete("package.dplx", "0A1B2C3D");
            repository.Complete("package.dplx", "0A1B2C");

            Assert.Equal("package", File.ReadAllText(Path.Combine(repository.DeploymentPath, "package.dplx")));
            Assert.Equal("0A1B2C", File.ReadAllText(Path.Combine(repository.DeploymentPath, "package.dplx.sha1")));
            // A new instance on the same root reads state.xml back: the update is downloaded,
            // nothing is running, and the single download keeps its job id.
            var reloaded = new UpdaterRepositoryFolder(root);
            Assert.True(reloaded.AlreadyDownloaded(update));
            Assert.Empty(reloaded.AllRunningDownloads);
            Assert.Equal(jobId, reloaded.AllDownloads.Single().JobId);

            // A package re-published under the same name replaces the one left in Downloaded.
            File.WriteAllText(repository.GetFullDownloadPath("package.dplx"), "mended");
            // Completing again after the download file is rewritten replaces the deployed content.
            repository.Complete("package.dplx", "3D4E5F");
            Assert.Equal("mended", File.ReadAllText(Path.Combine(repository.DeploymentPath, "package.dplx")));
        }

        // Unreadable state files are set aside (state.xml to .old, UpdaterParameters.xml
        // deleted) and the repository starts empty instead of failing.
        [Fact]
        public void CorruptStateFilesAreSetAside()
        {
            string root = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
            // These instances are used only to get the state file paths under the root.
            string stateFile = new UpdaterRepositoryFolder(root).DownloadStateFileName;
            string parametersFile = new UpdaterRepositoryFolder(root).UpdaterParametersFileName;
            // Both files are made unreadable XML before a new repository and new parameters load
            // them.
            File.WriteAllText(stateFile, "<not xml");
            File.WriteAllText(parametersFile, "<not xml");

            var repository = new UpdaterRepositoryFolder(root);
            var parameters = new UpdaterParameters(parametersFile);
            parameters.Load();

            Assert.Empty(repository.AllDownloads);
            Assert.True(File.Exists(stateFile + ".old"));
            Assert.Empty(parameters.RegisteredApplications);
            Assert.False(File.Exists(parametersFile));
        }

        // The periodic task runs again after a failing pass (the error goes to the callback)
        // and stops when cancelled.
        [Fact]
        public async Task PeriodicTaskRunsAgainAfterAnErrorUntilCancelled()
        {
            int runs = 0;
            Exception reported = null;
            using (var cancellation = new CancellationTokenSource())
            {
                // The first pass throws, and the second cancels the token. Passes are spaced 10
                // milliseconds apart.
                Task task = PeriodicTask.Run(() =>
                {
                    if (Interlocked.Increment(ref runs) == 1)
                    {
                        throw new InvalidOperationException("first pass");
                    }
                    cancellation.Cancel();
                }, TimeSpan.FromMilliseconds(10), (e, name) => reported = e, "UpdateManager", cancellation.Token);
                // WhenAny returns the task itself only if it ends within 10 seconds; otherwise it
                // returns the delay and Assert.Same fails.
                Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(10))));
            }
            // The cancellation in the second pass stops any further runs, so the count is exactly
            // 2 and the callback received the first pass's exception.
            Assert.Equal(2, runs);
            Assert.Equal("first pass", reported.Message);
        }
    }
}
