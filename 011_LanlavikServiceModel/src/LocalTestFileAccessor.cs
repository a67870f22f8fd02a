namespace Lanlavik.ServiceModel
{
    using System;
    using System.Security.AccessControl;
    using System.IO;
    using System.Security.Principal;

    /// <summary>
    /// Gestion de la création du fichier de test de connexion
    /// </summary>
    internal class LocalTestFileAccessor
    {
        private LocalTestFileAccessor() { }

        /// <summary>
        /// Instance should be accessed through it
        /// Accès statique pour utiliser le LocalTestFileAccessor
        /// </summary>
        internal static LocalTestFileAccessor Instance
        {
            get
            {
                // Lazy creation without locking; concurrent first calls may create separate
                // instances.
                if (_instanceLocalTestFileAccessor == null)
                {
                    _instanceLocalTestFileAccessor = new LocalTestFileAccessor();
                }
                return _instanceLocalTestFileAccessor;
            }
        }

        private static LocalTestFileAccessor _instanceLocalTestFileAccessor;

        private string _localConnectionTestFile = String.Empty;

        /// <summary>
        /// Chemin du fichier de test de connexion
        /// </summary>
        internal string LocalTestFile
        {
            get
            {
                try
                {
                    // The file is recreated when it has been deleted since the last call, so the
                    // returned path can change.
                    if (string.IsNullOrEmpty(_localConnectionTestFile) || !File.Exists(_localConnectionTestFile))
                    {
                        //Création d'un fichier temporaire de test de connexion
                        FileInfo testFileInfo = new FileInfo(Path.Combine(Path.GetTempPath(), "IS-" + Guid.NewGuid().ToString()));

                        // Retries with a new GUID until the name is unused.
                        while (testFileInfo.Exists)
                        {
                            testFileInfo = new FileInfo(Path.Combine(Path.GetTempPath(), "IS-" + Guid.NewGuid().ToString()));
                        }

                        //On vérifie que le repertoire existe
                        if (!testFileInfo.Directory.Exists)
                        {
                            testFileInfo.Directory.Create();
                        }

                        //on crée le fichier
                        using (StreamWriter sw = testFileInfo.CreateText())
                        {
                            sw.Write(DateTime.Now);
                        }

                        //Creation du tuple accessControl (Droit en écriture)
                        FileSecurity fileSecurity = testFileInfo.GetAccessControl();
                        // Grants the world SID full control so other accounts can write the file.
                        FileSystemAccessRule fsrAll = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow);

                        fileSecurity.AddAccessRule(fsrAll);
                        testFileInfo.SetAccessControl(fileSecurity);

                        _localConnectionTestFile = testFileInfo.FullName;
                    }
                }
                catch (Exception ex)
                {
                    // On failure the previous path, or an empty string, is returned.
                    Diagnostics.Trace.WriteLine("Erreur lors de la création du fichier de test de connexion : " + ex.ToString() + "\n StackTrace : \n" + ex.StackTrace, Diagnostics.TraceLevel.Error);
                }
                return _localConnectionTestFile;
            }
        }
    }
}
