/*
 * Switches the TaskLauncher's CanProcessTasks flag on or off in an XML parameters file in the
 * application parameters directory, and reads it back. Each call loads the file through
 * TaskLauncherDynamicParameters, and the two setters save only when the stored value differs.
 */
using System;
using System.IO;

using Lanlavik.Configuration;

namespace Lanlavik.Progiciel.Data.Task
{
    /// <summary>
    /// Classe aidant à la manipulation des paramètres dynamiques du TaskLauncher.
    /// </summary>
    public static class TaskLauncherDynamicParameterHelper
    {
        #region Fields

        private const String _dynamicParameterName = "taskLauncherDynamicConfig.xml";
        /// <summary>
        /// Computed once, when the type is first used, so later changes to the parameters directory
        /// are not seen by the activate and deactivate methods.
        /// </summary>
        private static readonly string _fileName = Path.Combine(
                SetupParameters.Default.Client.ApplicationParamsDirectoryPath, _dynamicParameterName);

        #endregion

        #region Methods statiques

        /// <summary>
        /// Active le TaskLauncher.
        /// </summary>
        public static void ActivateTaskLauncher()
        {
            TaskLauncherDynamicParameters parameters = new TaskLauncherDynamicParameters(_fileName);
            parameters.Load();

            // Already on: returning here avoids rewriting the file.
            if (parameters.CanProcessTasks == true)
            {
                return;
            }

            // CanProcessTasks contient false
            parameters.CanProcessTasks = true;
            parameters.Save();
        }

        /// <summary>
        /// Désactive le TaskLauncher.
        /// </summary>
        public static void DeactivateTaskLauncher()
        {
            TaskLauncherDynamicParameters parameters = new TaskLauncherDynamicParameters(_fileName);
            parameters.Load();

            if (parameters.CanProcessTasks == false)
            {
                return;
            }

            // CanProcessTasks contient true
            parameters.CanProcessTasks = false;
            parameters.Save();
        }

        /// <summary>
        /// Retourne true si le TaskLauncher est actif.
        /// </summary>
        public static Boolean IsTaskLauncherActivated()
        {
            // Unlike the other methods, this one rebuilds the path on each call from the current
            // directory setting.
            String fileName = Path.Combine(
                SetupParameters.Default.Client.ApplicationParamsDirectoryPath, _dynamicParameterName);

            TaskLauncherDynamicParameters parameters = new TaskLauncherDynamicParameters(fileName);
            parameters.Load();
            return parameters.CanProcessTasks;
        }

        #endregion
    }
}
