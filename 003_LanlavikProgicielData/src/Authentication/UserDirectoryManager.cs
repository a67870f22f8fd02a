using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.Domain;
using System;
using System.IO;
using System.Reflection;
using Lanlavik.Progiciel.Configuration;
using System.Text;

namespace Lanlavik.Progiciel.Data.Authentication
{
    /// <summary>
    /// Singleton class to handle User Directory Service
    /// </summary>
    public static class UserDirectoryManager
    {
        /// <summary>
        /// Login of the tools administrator account, used together with ToolRootPassword.
        /// </summary>
        internal const string ToolRootLogin = "tools_admin";
        private static UserDirectoryFront _directoryService = null;
        /// <summary>
        /// Computed once, when the class is first used. An exception from GetPassWordUD surfaces as
        /// a TypeInitializationException on any member of this class.
        /// </summary>
        internal static string ToolRootPassword = GetPassWordUD();

        /// <summary>
        /// User Directory Service access point
        /// </summary>
        public static UserDirectoryFront DirectoryService
        {
            get { return _directoryService; }
            internal set { _directoryService = value; }
        }

        #region LoadUserDirectoryService
        /// <summary>
        /// Search for the named UserDirectoryService in the given assembly
        /// The simple name of an assembly is the same as its file name without the extension.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="userDirectoryServiceImplementationName"></param>
        public static void LoadUserDirectoryService(string assemblyName, string userDirectoryServiceImplementationName)
        {
            // Only the first call loads an assembly. While a service is set, later calls are
            // ignored, even with a different name.
            if (DirectoryService == null)
            {
                // The path is the base directory plus "\" plus assemblyName, so the name must
                // include its extension, e.g. "Directory.dll".
                Assembly assembly = Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + "\\" + assemblyName);
                // The type name must be namespace-qualified. If GetType returns null,
                // CreateInstance throws. The type also needs a public parameterless constructor
                // and must derive from UserDirectoryBase.
                Type type = assembly.GetType(userDirectoryServiceImplementationName);
                UserDirectoryBase userDirectory = (UserDirectoryBase)Activator.CreateInstance(type);
                DirectoryService = new UserDirectoryFront(userDirectory);
            }
        }

        /// <summary>
        /// Uses the given UserDirectoryService
        /// </summary>
        public static void LoadUserDirectoryService(UserDirectoryBase userDirectory)
        {
            // Unlike the other overload, this one always replaces the current service.
            DirectoryService = new UserDirectoryFront(userDirectory);
        }
        #endregion

        /// <summary>
        /// Accédé uniquement par le serveur TE directement. pas par les conteneurs client
        /// </summary>
        private static string GetPassWordUD()
        {
            string idServer = "1829302";
            string idSoftware = "DEF";
            string clef = "PASSWORD_KEY_PLACEHOLDER";
            // The password is derived by SqlHelper.GetPassword from the fixed identifiers and key
            // above.
            StringBuilder passwordConnexionSqlServerTempExe = SqlHelper.GetPassword(idServer, idSoftware, clef);

            return passwordConnexionSqlServerTempExe.ToString();
        }
    }
}
