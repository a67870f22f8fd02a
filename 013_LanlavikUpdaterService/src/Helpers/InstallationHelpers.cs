using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Lanlavik.Data.Deployment;
using Lanlavik.UpdaterService.UpdateManager.Data;

namespace Lanlavik.UpdaterService.Helpers
{
    /// <summary>
    /// Finds what a setup launch needs: the application's update folder (Deployment\UpdateDatas\
    /// &lt;application&gt;, where the client-side updater leaves the extracted setup under
    /// LastSetup\Temp), the AutoInst.ini answers, the setup executable and its options.
    /// </summary>
    internal static class InstallationHelpers
    {
        internal static string LocalizeParamFolder(UpdaterParametersItem settings)
        {
            return Path.GetFullPath(Path.Combine(DeploymentService.ParamsFolder, settings.ApplicationName));
        }

        /// <summary>
        /// The application's own AutoInst.ini, else the one of the services' parameters folder, else
        /// an empty string.
        /// </summary>
        internal static string LocalizeAutoInst(UpdaterParametersItem settings, string paramFolder)
        {
            string autoInst = Path.Combine(paramFolder, DeploymentConst.AutoInst);
            if (File.Exists(autoInst))
            {
                return autoInst;
            }
            autoInst = Path.Combine(DeploymentService.DeploymentRootFolder, DeploymentConst.AutoInst);
            return File.Exists(autoInst) ? Path.GetFullPath(autoInst) : string.Empty;
        }

        /// <summary>
        /// The AutoInst.ini of the first linked application that has one, else an empty string.
        /// </summary>
        internal static string LocalizeLinkedAutoInst(UpdaterParametersItem settings)
        {
            foreach (KeyValuePair<string, string> linkedApplication in settings.LinkedApplications ?? new Dictionary<string, string>())
            {
                string autoInst = Path.Combine(DeploymentService.ParamsFolder, linkedApplication.Value, DeploymentConst.AutoInst);
                if (File.Exists(autoInst))
                {
                    return Path.GetFullPath(autoInst);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The dual-setup launcher when the setup ships one, else Setup.exe.
        /// </summary>
        internal static string GetCorrectSetupExecutable(string setupFolder)
        {
            foreach (string executable in new[] { DeploymentConst.DualSetupLauncher, DeploymentConst.SetupName })
            {
                string path = Path.Combine(setupFolder, executable);
                if (File.Exists(path))
                {
                    return Path.GetFullPath(path);
                }
            }
            throw new InstallationException("Aucun exécutable de setup dans " + setupFolder);
        }

        /// <summary>
        /// Silent install, with the AutoInst answers, the application's model, the client to restart
        /// afterwards, and waiting for the application to close.
        /// </summary>
        internal static string GetSetupOptions(string setupFolder, string autoInstPath, UpdaterParametersItem settings)
        {
            var options = new List<string> { DeploymentConst.SetupOptionsQuitWithoutConfirm };
            if (!string.IsNullOrEmpty(autoInstPath))
            {
                options.Add(string.Format(CultureInfo.InvariantCulture, DeploymentConst.SetupOptionsAutoInst, autoInstPath));
            }
            string modelId = settings.ModelIds.LastOrDefault();
            if (!string.IsNullOrEmpty(modelId))
            {
                options.Add(string.Format(CultureInfo.InvariantCulture, DeploymentConst.SetupOptionsWithModel, modelId));
            }
            if (!string.IsNullOrEmpty(settings.BinaryName))
            {
                options.Add(string.Format(CultureInfo.InvariantCulture, DeploymentConst.SetupOptionsWithRestart, Path.Combine(settings.ApplicationPath, "Client", settings.BinaryName + ".exe")));
            }
            options.Add(DeploymentConst.SetupOptionsWithWaiting);
            return string.Join(" ", options);
        }
    }
}
