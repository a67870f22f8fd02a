using System;
using System.IO;

namespace Lanlavik.Progiciel.Configuration
{
    /// <summary>
    /// Paths of the current user on this computer.
    /// </summary>
    public static class UserInformations
    {
        /// <summary>
        /// Folder of the Lanlavik applications' local files (logs kept on disk) in the user's local
        /// application data.
        /// </summary>
        public static string UserComputerApplicationDirectoryPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lanlavik"); }
        }
    }
}
