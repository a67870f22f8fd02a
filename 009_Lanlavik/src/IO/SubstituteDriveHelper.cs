using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32;

namespace Lanlavik.IO {

    /// <summary>
    /// A value under the DOS Devices registry key makes a mapping survive restarts. subst.exe maps
    /// it for the running session.
    /// </summary>
    public static class SubstituteDriveHelper {
        private const string _pSubstExeFilePath = "IW.PSubst.Application.exe";

        /// <summary>
        /// Map un repertoire sur un lecteur substitué permanent, à partir d'un process en privilège administrateur.
        /// Si le process courrant tourne avec les privilèges administrateur, on note sur disque le mapping du 
        /// lecteur (dans ce cas, le lecteur ne persiste pas) et on map le lecteur.
        /// Si le process courrant ne tourne pas avec les privilèges administrateur, on lance un petit utilitaire 
        /// optionnellement installé avec IW pour marquer le mapping de lecteur en persistant et on le map.
        /// Si le process est en mode utilisateur et que l'utilitaire n'est pas installé, on ne fait que mapper le
        /// lecteur (qui ne persistera pas).
        /// </summary>
        /// <param name="drive">lettre de lecteur sur lequel on réalise le substitute : X ou X: sont autorisés</param>
        /// <param name="folder">repertoire qui sera substitué au lecteur</param>
        /// <returns>DriveMappingResult : code nok,ok, drive existant, ou erreurs en privilèges inssufisants</returns>
        public static DriveMappingResult MapFolderToDriveFromApplication(string drive, string folder) {
            DriveMappingResult result = DriveMappingResult.ErrorUnknown;
            Requires.NotNullOrEmpty(drive, "drive");
            Requires.NotNullOrEmpty(folder, "folder");
            // Only the first character is kept, so "X", "X:" and "X:\" all become "X:".
            if (drive.Count() > 1) {
                drive = drive[0].ToString();
            }
            drive += ":";

            // Persistance du mapping, avec le process IW en admin. Avec le temps, deviendra la methode normale de persistance
            if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator)) {
                return MapFolderToDrive(drive, folder, true);
            }
            else {
                Subst(drive, folder);
                // Sinon : appel de l'utilitaire avec le substute à faire. la clé de registre est persistée, le mapping de lecteur est mis immediatement
                if (!File.Exists(_pSubstExeFilePath)) {
                    Lanlavik.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "SubstituteDriveHelper: Impossible de lancer l'utilitaire d'ajout de lecteur substitué permanent : le fichier est inexistant ('{0}')", _pSubstExeFilePath), Lanlavik.Diagnostics.TraceLevel.Warning);
                    return result;
                }
                try {
                    Process p = new Process();
                    p.StartInfo.FileName = _pSubstExeFilePath;
                    p.StartInfo.Arguments = drive + " \"" + folder.Replace("\"", string.Empty) + "\"";
                    p.StartInfo.UseShellExecute = true;
                    p.Start();
                    // Success below means only that the helper started. Its exit code is not read,
                    // and the wait is capped at ten seconds.
                    p.WaitForExit(10000);
                }
                catch (Exception ex) {
                    Lanlavik.Diagnostics.Trace.Write(ex, string.Format(CultureInfo.InvariantCulture, "SubstituteDriveHelper : Exception on starting '{0}'.", _pSubstExeFilePath), Lanlavik.Diagnostics.TraceLevel.Warning, Lanlavik.Diagnostics.ExceptionUserImpact.None);
                    return result;
                }
                return DriveMappingResult.Success;
            }
        }

        /// <summary>
        /// Map un repertoire sur un lecteur substitué permanent.
        /// Si isPersistent est à true, on note sur disque le mapping du lecteur (dans ce cas, le process courant doit être en mode adnministrateur)
        /// </summary>
        /// <param name="drive">lettre de lecteur sur lequel on réalise le substitute : X ou X: sont autorisés</param>
        /// <param name="folder">repertoire qui sera substitué au lecteur</param>
        /// <param name="isPersistent">true/false : true par défaut</param>
        /// <returns>DriveMappingResult : code nok,ok, drive existant, ou erreurs en privilèges inssufisants</returns>
        public static DriveMappingResult MapFolderToDrive(string drive, string folder, bool isPersistent = true) {
            DriveMappingResult result = DriveMappingResult.ErrorUnknown;
            Requires.NotNullOrEmpty(drive, "drive");
            Requires.NotNullOrEmpty(folder, "folder");
            if (drive.Count() > 1) {
                drive = drive[0].ToString();
            }
            drive += ":";

            // A letter already used by a drive, or already listed in the registry, is refused.
            // IsMappedTo throws when the key is absent, and this check is outside the try.
            if (DriveInfo.GetDrives().Any(D => D.Name[0] == drive[0]) || !string.IsNullOrEmpty(IsMappedTo(drive))) {
                return DriveMappingResult.DriveAlreadyUsed;
            }
            try {
                if (isPersistent) {
                    // Opening HKLM for writing needs administrator rights. Without them this
                    // throws, and the result is ErrorUnknown.
                    RegistryKey pDosDevicesRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\DOS Devices", true);
                    if (pDosDevicesRegKey != null) {
                        // The value name is "X:" and the data is the folder with a four-character
                        // NT prefix. For example, C:\Data is stored as \??\C:\Data, which
                        // IsMappedTo strips again.
                        pDosDevicesRegKey.SetValue(drive, @"\??\" + folder, RegistryValueKind.String);
                        result = DriveMappingResult.Success;
                    }
                }
                Subst(drive, folder);
            }
            catch {
                result = DriveMappingResult.ErrorUnknown;
            }
            return result;
        }

        /// <summary>
        /// Substitue permanent via Subst
        /// </summary>
        private static void Subst(string drive, string folder) {
            ProcessStartInfo pi = new ProcessStartInfo("subst.exe");
            // Quotes are removed from folder so that it can be wrapped in a single pair. For
            // example, C:\My Data becomes X: "C:\My Data".
            pi.Arguments = drive + " \"" + folder.Replace("\"", string.Empty) + "\"";
            pi.CreateNoWindow = true;
            pi.UseShellExecute = false;
            pi.WindowStyle = ProcessWindowStyle.Hidden;

            // Waits at most ten seconds, and subst's exit code is not checked. A failed start
            // propagates to the caller.
            Process p = Process.Start(pi);
            p.WaitForExit(10000);
        }

        /// <summary>
        /// Demappe un lecteur mappé, renvoi DriveMappingResult en fonction de la réussite de la commande
        /// Memes privilèges admin que MapFolderToDrive
        /// </summary>
        public static DriveMappingResult UnMapDrive(string drive) {
            DriveMappingResult result = DriveMappingResult.ErrorUnknown;
            Requires.NotNullOrEmpty(drive, "drive");
            if (drive.Count() > 1) {
                drive = drive[0].ToString();
            }
            drive += ":";
            try {
                // Only a drive listed in the registry can be unmapped here. A session-only mapping
                // gives DriveNotExistant.
                if (String.IsNullOrEmpty(IsMappedTo(drive))) {
                    return DriveMappingResult.DriveNotExistant;
                }
                RegistryKey pDosDevicesRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\DOS Devices", true);
                if (pDosDevicesRegKey != null) {
                    // The registry value is removed first, then subst /D drops the live mapping.
                    // The wait below has no timeout.
                    pDosDevicesRegKey.DeleteValue(drive);
                    result = DriveMappingResult.Success;

                    ProcessStartInfo pi = new ProcessStartInfo("subst.exe");
                    pi.Arguments = drive + " /D";
                    pi.CreateNoWindow = true;
                    pi.UseShellExecute = false;
                    pi.WindowStyle = ProcessWindowStyle.Hidden;

                    Process p = Process.Start(pi);
                    p.WaitForExit();
                }
            }
            catch {
                result = DriveMappingResult.ErrorUnknown;
            }
            return result;
        }

        /// <summary>
        /// Indique si le lecteur est mappé dans la base de registre.
        /// </summary>
        public static bool IsPermanentlyMapped(string drive) {
            Requires.NotNullOrEmpty(drive, "drive");
            if (drive.Count() > 1) {
                drive = drive[0].ToString();
            }
            drive += ":";
            // A missing key or a failed read leaves this true, so the answer then rests on
            // DriveHelper.IsMapDrive alone.
            bool result = true;
            try {
                RegistryKey pDosDevicesRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\DOS Devices", false);
                if (pDosDevicesRegKey != null) {
                    if (pDosDevicesRegKey.GetValue(drive) == null) {
                        result = false;
                    }
                }
            }
            catch {
            }
            finally {
                // Verification du mapping
                if (result) {
                    // When the registry lists the drive, the result becomes whatever
                    // DriveHelper.IsMapDrive returns for it.
                    result = DriveHelper.IsMapDrive(drive);
                }
            }
            return result;
        }

        /// <summary>
        /// Renvoi le lecteur auquel est substitué le dossier si il existe, sinon vide
        /// </summary>
        public static string IsMappedTo(string drive) {
            Requires.NotNullOrEmpty(drive, "drive");
            if (drive.Count() > 1) {
                drive = drive[0].ToString();
            }
            drive += ":";
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\DOS Devices", false);
            if (key != null) {
                // Returns the mapped folder, with the four-character prefix removed. For example,
                // \??\C:\Data gives C:\Data.
                return key.GetValueNames().Contains(drive) ? ((string)key.GetValue(drive)).Remove(0, 4) : string.Empty;
            }
            // A missing DOS Devices key throws instead of returning an empty string.
            throw new NotSupportedException("DosDevice registry Key not found.");
        }
    }
}
