/*
 * Checks whether a path-based backup location can be used, measures its free space, and finds,
 * filters, deletes and relocates the .svgx backup packages stored there. Each static check takes
 * the BackupLocationDescriptionPath of a BackupLocation and sorts its path into one of four cases:
 * unparsable, UNC share, disc in a burner seen through BurningManager.Burning, or ordinary drive
 * read through DriveInfo. Problems become violations added to a BusinessResult; some methods throw
 * WorkSpaceException or WorkSpaceNoSupportException instead when no result object is given or when
 * a drive holds no medium. GetFreeSpace runs ControlState before measuring, and ControlState and
 * CheckAndAdjustLocalPath use CheckUNCPathExist for shares. The instance search overloads all end
 * in ResearchMatchBackupsFrom, which lists files with GetFiles and turns each one that passes a
 * PackageFilter into a PackageFileInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using Lanlavik.Data.Package;
using Lanlavik.Diagnostics;
using Lanlavik.Data.Internal;
using System.Linq;
using Lanlavik.IO;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Le WorkspaceMaanger est un Proxy qui répond en fonction du type de Location actif
    /// </summary>
    public class WorkSpaceManager
    {
        #region local helper pour les backups
        /// <summary>
        /// Retourne Le chemin ou stocker les backups temporaires
        /// Il s'agit d'un point d'extension du backup
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetBackupWorkPath(string id)
        {
            // Builds the working folder under the system temporary directory. A null or empty id
            // gives the temporary directory itself; any other id gives a subfolder of that name,
            // so id "job1" gives <temp>\job1.
            string fileNamePath = string.Empty;
            if (string.IsNullOrEmpty(id))
                fileNamePath = Path.GetTempPath();
            else
                fileNamePath = Path.Combine(Path.GetTempPath(), id);

            // The folder is created if it is missing, so callers get an existing directory; errors
            // from CreateDirectory are not caught and reach the caller.
            if (!Directory.Exists(fileNamePath))
                Directory.CreateDirectory(fileNamePath);
            return fileNamePath;
        }
        #endregion

        #region WorkSpace SMSI Operations
        /// <summary>
        /// Gets the UNC path from a specified path if network.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Uri, null if it is not UNC</returns>
        public static Uri GetUncDrive(string path)
        {
            // Any string that parses as an absolute URI is returned, local paths such as C:\data
            // included; those become file URIs with IsUnc false, so callers must test IsUnc
            // themselves. A relative path or null fails TryCreate and gives null, which every
            // caller here treats as a location that cannot be resolved.
            Uri uriPath = null;
            if (!Uri.TryCreate(path, UriKind.Absolute, out uriPath))
                return null;
            return uriPath;
        }

        /// <summary>
        /// Gets the free space.
        /// </summary>
        /// <param name="backupLocation">The backup location.</param>
        /// <param name="br">The br.</param>
        /// <returns></returns>
        public static long GetFreeSpace(BackupLocation backupLocation, BusinessResult br)
        {
            // The result stays 0 unless one of the measuring branches below assigns it, so every
            // reported or swallowed failure returns 0.
            long spaceLeft = 0L;
            // Only path-based descriptions can be measured; any other kind of description returns
            // 0 with no violation and no exception.
            BackupLocationDescriptionPath location = backupLocation.LocationDescription as BackupLocationDescriptionPath;
            if (location == null)
                return 0L;
            // The ReadWrite check runs first, so free space is only measured on a location that
            // can actually be written; any violation makes the result 0, or throws when no result
            // object is given.
            BusinessResult stateResult = br ?? new BusinessResult();
            ControlState(backupLocation, FileAccess.ReadWrite, stateResult);
            if (!stateResult.IsSuccess)
            {
                // When the caller supplied br, the violations from ControlState are already in it,
                // so only the zero result is left to return. When br is null they were gathered in
                // a private result, and their messages become the exception text.
                if (br == null)
                    throw new WorkSpaceException(stateResult.GetAllViolationMessages());
                return 0L;
            }

            Uri uriPath = GetUncDrive(location.Path);
            // A path that cannot be parsed is reported at Severe level, or thrown when br is null,
            // in the same way as in ControlState.
            if (uriPath == null)
            {
                if (br == null)
                    throw new WorkSpaceException(FrameworkResources.Instance.
                        GetString(Res.ID("Backup.ServerErrors.ResearchError_Location")));
                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                    BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.ServerErrors.ResearchError_Location"));
                return 0L;
            }
            // Shares are measured through DriveHelper, because DriveInfo accepts only drive roots.
            // Local and removable media take the root-based branch below.
            if (uriPath.IsUnc)
                spaceLeft = DriveHelper.GetFreeSpace(location.Path);
            else // normal case local and removable media
            {
                //Prise en compte des graveurs
                string pathRoot = Path.GetPathRoot(location.Path);
                // An empty root, as for a path with no drive letter, leaves the result at 0 and
                // adds no violation.
                if (!string.IsNullOrEmpty(pathRoot))
                {
                    // The root is upper-cased before it is passed to the burner check and to
                    // DriveInfo, so "d:\" becomes "D:\".
                    pathRoot = pathRoot.ToUpperInvariant();
                    // For a disc in a burner, the free space is the burner's CurrentTotalDiscSize
                    // and not a file-system figure.
                    if ((BurningManager.Burning != null) && (BurningManager.Burning.IsBurnableMedia(pathRoot)))
                        spaceLeft = BurningManager.Burning.CurrentTotalDiscSize;
                    else
                    {
                        DriveInfo di = null;
                        try
                        {
                            // DriveInfo rejects a root that is not a drive letter with
                            // ArgumentException. Each catch below either records an Information
                            // violation in br, or throws WorkSpaceException with the original
                            // exception as inner exception when br is null.
                            di = new DriveInfo(pathRoot);
                        }
                        catch (ArgumentNullException ane)
                        {
                            if (br != null)
                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                                BusinessViolationLevel.Information,
                                                ResourceTypes.Library, Res.ID("Backup.Common.DriveNameNotExist"));
                            else
                                throw new WorkSpaceException(FrameworkResources.Instance.
                                    GetString(Res.ID("Backup.Common.DriveNameNotExist")), ane);
                            spaceLeft = 0L;
                        }
                        catch (ArgumentException ae)
                        {
                            if (br != null)
                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                                BusinessViolationLevel.Information,
                                                ResourceTypes.Library, Res.ID("Backup.Common.DriveNameNotExist"));
                            else
                                throw new WorkSpaceException(FrameworkResources.Instance.
                                     GetString(Res.ID("Backup.Common.DriveNameNotExist")), ae);
                            spaceLeft = 0L;
                        }
                        // Si non le test drive exist
                        try
                        {
                            // Reading DriveFormat makes the system query the drive, so a missing
                            // drive shows up here as DriveNotFoundException; the format value
                            // itself is thrown away.
                            string driveFormat = di.DriveFormat;
                        }
                        catch (DriveNotFoundException dnfe)
                        {
                            if (br != null)
                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                                BusinessViolationLevel.Information,
                                                ResourceTypes.Library, Res.ID("Backup.Common.DriveNameNotExist"));
                            else
                                throw new WorkSpaceException(FrameworkResources.Instance.
                                     GetString(Res.ID("Backup.Common.DriveNameNotExist")), dnfe);
                            spaceLeft = 0L;
                        }
                        catch (ArgumentNullException ane)
                        {
                            // Unlike the DriveNotFoundException case, this catch and the two after
                            // it add no violation when br is given. They only throw when br is
                            // null, and otherwise execution goes on to the readiness test.
                            if (br == null)
                                throw new WorkSpaceException(FrameworkResources.Instance.
                                    GetString(Res.ID("Backup.Common.DriveNameNotExist")), ane);
                        }
                        catch (ArgumentException ae)
                        {
                            if (br == null)
                                throw new WorkSpaceException(FrameworkResources.Instance.
                                    GetString(Res.ID("Backup.Common.DriveNameNotExist")), ae);
                        }
                        catch (IOException ioe)
                        {
                            if (br == null)
                                throw new WorkSpaceException(FrameworkResources.Instance.
                                    GetString(Res.ID("Backup.Common.DriveNameNotExist")), ioe);
                        }
                        // A drive with no medium, such as an empty card reader or tray, is not
                        // ready and its space cannot be read. The caller is asked to insert a
                        // medium and 0 is returned, or the request is thrown when br is null.
                        if (!di.IsReady)
                        {
                            if (br != null)
                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                              BusinessViolationLevel.Information,
                                              ResourceTypes.Library, Res.ID("Backup.Common.InsertSupportInDrive"));
                            else
                                throw new WorkSpaceException(FrameworkResources.Instance.
                                    GetString(Res.ID("Backup.Common.InsertSupportInDrive")));
                            spaceLeft = 0L;
                        }
                        else
                            spaceLeft = di.AvailableFreeSpace;
                    }
                }
            }
            // For a ready fixed drive D: with 5 GB available to the current user, the result is 5
            // GB. AvailableFreeSpace takes per-user quotas into account, while ControlState tests
            // TotalFreeSpace.
            return spaceLeft;
        }

        /// <summary>
        /// Controls the state.
        /// If no exceptions are thrown, the state is ok
        /// </summary>
        /// <param name="backupLocation">The backup location.</param>
        /// <param name="accessNeeded">The access needed.</param>
        /// <param name="br">The br.</param>
        /// <exception cref="WorkSpaceException"></exception>
        /// <exception cref="WorkSpaceNoSupportException"></exception>
        /// <exception cref="WorkSpaceLimitReachException"></exception>
        /// <exception cref="WorkSpaceDirectoryAsExistingFilePathException"></exception>
        public static void ControlState(BackupLocation backupLocation, FileAccess accessNeeded, BusinessResult br)
        {
            // A null location is reported, not thrown. br itself must not be null, because every
            // branch writes its findings to it.
            if (backupLocation == null)
            {
                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                 BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.ServerErrors.ResearchError_Location"));
                return;
            }

            // Descriptions that are not path-based get no check and add no violation, so their
            // state counts as valid.
            BackupLocationDescriptionPath location = backupLocation.LocationDescription as BackupLocationDescriptionPath;

            if (location != null)
            {
                // The path is sorted in the same order as in GetFreeSpace: unparsable first, then
                // UNC share, then burner, then ordinary drive.
                Uri uriPath = GetUncDrive(location.Path);
                if (uriPath == null)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.ServerErrors.ResearchError_Location"));
                }
                else if (uriPath.IsUnc)
                    CheckUNCPathExist(uriPath, br);
                else // normal case local and removable media
                {
                    // Récupération de la racine du chemin
                    string pathRoot = Path.GetPathRoot(location.Path);
                    // Test du cas des médias Burnable (CDRom,DvdRom...) 
                    // S'il s'agit du cas d'un burner, on vérifie que le média est bien accepté
                    // Dans le cas d'une sauvegarde, il nous faut un media non reconnu ou, s'il est reconnu, 
                    // ré-inscriptible et vide.
                    // Dans le cas de l'utilisartion comme espace de travail, il faut que touts les cd-rom soient considérés
                    // comme valide (le fait que le média soit vide ou non n'a pas d'importance).
                    if ((BurningManager.Burning != null) && (BurningManager.Burning.IsBurnableMedia(pathRoot)))
                    {
                        // Détection du type de média, on force le rafraichissement
                        BurningManager.Burning.DetectMedia(pathRoot.ToUpperInvariant());
                        // Type de média connu.
                        if (BurningManager.Burning.CurrentMedia == IO.Imapi.IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN)
                            br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveNoSupportError,
                                    BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.MediaTypeUnknown"));
                        // For a disc in a burner, a read-only check ends after the media-type
                        // test. Write or read-write access also needs disc capacity above zero; a
                        // full disc is reported as rewritable but full, or as closed, depending on
                        // IsRewritable.
                        if ((accessNeeded != FileAccess.Read) && (BurningManager.Burning.CurrentTotalDiscSize <= 0))
                        {
                            if (BurningManager.Burning.IsRewritable)
                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveCompletRewritableSupportError,
                                                BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.MediaTypeFullButRW"));
                            else
                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError,
                                                BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.MediaTypeClosedOrFull"));
                        }
                    }
                    else
                    {
                        // A path with no drive root cannot be mapped to a DriveInfo. It gets a
                        // Severe unreadable violation, and di stays null, so the later checks are
                        // skipped.
                        DriveInfo di = null;
                        if (!string.IsNullOrEmpty(pathRoot))
                            di = new DriveInfo(pathRoot.ToUpperInvariant());
                        else
                            br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveUnreadableError,
                                BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.MediaTypeUnknown"));
                        if (di != null)
                        {
                            // 1) Drive can be read
                            if (!di.IsReady)
                            {
                                // A drive that exists but is not ready, such as an empty card
                                // reader, is reported as unreadable, and none of the later checks
                                // run.
                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveUnreadableError,
                                        BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.MediaTypeUnknown"));
                            }
                            else
                            {
                                // Write access needs some free space on the drive; read access
                                // does not. When space is present, an existing file at the
                                // workspace path is rejected because the workspace must be a
                                // directory, and the file name is passed as the message argument.
                                if ((accessNeeded != FileAccess.Read) && (di.TotalFreeSpace <= 0))
                                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError,
                                        BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.MediaTypeClosedOrFull"));
                                else if (File.Exists(location.Path))
                                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceDirectoryAsExistingFilePathError,
                                          BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.WorkSpaceAsExistFilePathError"), Path.GetFileName(location.Path));

                                // br.IsSuccess counts every violation in br, including any the
                                // caller added before this call, so an earlier failure also stops
                                // directory creation and the write probe.
                                if (br.IsSuccess)
                                {
                                    // 2) Drive allows writing
                                    if (!Directory.Exists(location.Path))
                                    {
                                        // Creating the missing folder also serves as a first write
                                        // test: an IO or permission failure is traced and reported
                                        // as an unwritable path.
                                        try
                                        {
                                            Directory.CreateDirectory(location.Path);
                                        }
                                        catch (IOException iex)
                                        {
                                            Trace.Write(iex, TraceLevel.Error, ExceptionUserImpact.Unknown);
                                            br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError,
                                                BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.PathUnWritable"));
                                        }
                                        catch (UnauthorizedAccessException aex)
                                        {
                                            Trace.Write(aex, TraceLevel.Error, ExceptionUserImpact.Unknown);
                                            br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError,
                                                BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.PathUnWritable"));
                                        }
                                    }
                                }
                                // We verify if the directory is on a Fixed drive, a Ram Virtual disk or a Removable drive
                                // We write a file and close it
                                if (br.IsSuccess && (di.DriveType == DriveType.Fixed || di.DriveType == DriveType.Ram || di.DriveType == DriveType.Removable))
                                {
                                    // The real write probe runs only on fixed, RAM and removable
                                    // drives, and only when Write or ReadWrite access is asked
                                    // for. Other drive types and Read requests stop after the
                                    // existence checks above.
                                    if (accessNeeded == FileAccess.ReadWrite || accessNeeded == FileAccess.Write)
                                    {
                                        // The probe file TestRW.txt is created in the workspace
                                        // folder. A file already there with that name is
                                        // overwritten and then deleted in the finally block.
                                        string testWriting = Path.Combine(location.Path, "TestRW.txt");
                                        try
                                        {
                                            // On écrit une fois le fichier
                                            try
                                            {
                                                // One byte is written and the stream is closed by
                                                // the using block, so the read step below can open
                                                // the file again.
                                                using (FileStream fs = File.Create(testWriting))
                                                {
                                                    fs.WriteByte((byte)' ');
                                                }
                                            }
                                            catch (IOException iex)
                                            {
                                                Trace.Write(iex, TraceLevel.Error, ExceptionUserImpact.Unknown);
                                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError,
                                                    BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.PathUnWritable"));
                                            }
                                            catch (UnauthorizedAccessException aex)
                                            {
                                                Trace.Write(aex, TraceLevel.Error, ExceptionUserImpact.Unknown);
                                                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError,
                                                    BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.PathUnWritable"));
                                            }
                                            // For ReadWrite the probe is opened again and one byte
                                            // read back, which shows the folder can also be read;
                                            // a failure is reported as an unreadable path.
                                            if (accessNeeded == FileAccess.ReadWrite)
                                            {
                                                try
                                                {
                                                    using (FileStream fsread = new FileStream(testWriting, FileMode.Open, FileAccess.Read))
                                                    {
                                                        fsread.ReadByte();
                                                    }
                                                }
                                                catch (IOException iex)
                                                {
                                                    Trace.Write(iex, TraceLevel.Error, ExceptionUserImpact.Unknown);
                                                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError,
                                                        BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.PathUnReadable"));
                                                }
                                                catch (UnauthorizedAccessException aex)
                                                {
                                                    Trace.Write(aex, TraceLevel.Error, ExceptionUserImpact.Unknown);
                                                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError,
                                                        BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.PathUnReadable"));
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // The finally block removes the probe even when the
                                            // write or read step failed, so no test file is left
                                            // behind. An error from Delete here is not caught and
                                            // leaves ControlState as an exception.
                                            if (File.Exists(testWriting))
                                                File.Delete(testWriting);
                                        }
                                    }
                                }
                            }
                        }
                        else
                            br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveUnreadableError,
                                BusinessViolationLevel.Severe, ResourceTypes.Library, Res.ID("Backup.Common.MediaTypeUnknown"));
                    }
                }
            }
        }

        /// <summary>
        /// Checks the UNC path exist.
        /// </summary>
        /// <param name="uriOfPath">The URI of path.</param>
        /// <param name="br">The br.</param>
        private static void CheckUNCPathExist(Uri uriOfPath, BusinessResult br)
        {
            // A null URI is ignored, so CheckAndAdjustLocalPath can pass the result of GetUncDrive
            // without testing it; URIs that are not UNC are ignored too.
            if (uriOfPath == null)
                return;
            if (uriOfPath.IsUnc)
            {
                // Method de vérification : if the path to a directory on a UNC path or on a drive doesn’t exist, SetCurrentDirectory() 
                // fails and GetLastError() returns ERROR_BAD_NETPATH (53).
                string currentDir = Directory.GetCurrentDirectory();
                // The current directory belongs to the whole process, so it is saved first and
                // restored in the finally block whatever the outcome of the probe.
                try
                {
                    // Each exception type selects a message: a missing directory or a malformed
                    // path gives the not-exist message, any other IO error the no-access message,
                    // and a security denial its own message. All are Severe.
                    Directory.SetCurrentDirectory(uriOfPath.OriginalString);
                }
                catch (DirectoryNotFoundException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                          BusinessViolationLevel.Severe,
                                          ResourceTypes.Library, Res.ID("Backup.Common.UNCPathNotExist"));
                }
                catch (IOException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                          BusinessViolationLevel.Severe,
                                          ResourceTypes.Library, Res.ID("Backup.Common.UNCPathNoAcces"));
                }
                catch (ArgumentException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                          BusinessViolationLevel.Severe,
                                          ResourceTypes.Library, Res.ID("Backup.Common.UNCPathNotExist"));
                }
                catch (SecurityException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                                          BusinessViolationLevel.Severe,
                                          ResourceTypes.Library, Res.ID("Backup.Common.UNCPathSecurityUnavailable"));
                }
                finally
                {
                    // This runs on success as well, so the probe never leaves the current
                    // directory pointing at the share.
                    Directory.SetCurrentDirectory(currentDir);
                }
            }
        }
        #endregion WorkSpace SMSI Operations

        #region SVGX Operations
        /// <summary>
        /// Returns the .svgx files of a folder, or of its whole subtree when recursive is set. It
        /// returns null when the path is empty, and also when listing fails with an error that is
        /// swallowed below.
        /// </summary>
        private IEnumerable<string> GetFiles(string path, string matchfileName, bool recursive)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            try
            {
                IEnumerable<string> files = null;

                    // With no match name every .svgx file is taken. Otherwise the extension is
                    // added when missing, so "daily" becomes the pattern "daily.svgx", while
                    // "Daily.SVGX" is kept as it is. Wildcards in the name are handled by
                    // Directory.GetFiles.
                    if (string.IsNullOrEmpty(matchfileName))
                        files = Directory.GetFiles(path, "*.svgx");
                   else
                    {
                        if (!matchfileName.EndsWith(".svgx", StringComparison.InvariantCultureIgnoreCase))
                            matchfileName += ".svgx";
                        files = Directory.GetFiles(path, matchfileName);
                    }

                    // Subfolder results are joined with Concat. A subfolder that returns null, for
                    // example because access was denied, is skipped, so one unreadable folder does
                    // not lose the files found elsewhere.
                    if (recursive)
                    {
                        string[] subDirs = Directory.GetDirectories(path);
                        foreach (string subDir in subDirs)
                        {
                            if (files == null)
                                files = GetFiles(subDir, matchfileName, recursive);
                            else
                            {
                                // The recursive call receives the name with the extension already
                                // added, so the check in that call leaves it as it is.
                                IEnumerable<string> descendantFiles = GetFiles(subDir, matchfileName, recursive);
                                if (descendantFiles != null)
                                    files = files.Concat(descendantFiles);
                            }
                        }
                    }
                return files;
            }
            // Cas de l'utilisation comme espace de travail pour les données
            // Pas de support ou support plein dans le graveur
            // Derrière une Exception IOException, le support n'est pas inscriptible
            catch (UnauthorizedAccessException)
            { // Si on n'a pas le droit d'accèder au répertoire
            }
            catch (PathTooLongException)
            { // Si le chemin est trop long
            }
            catch (IOException ioe)
            {
                //Cas de l'utilisation comme espace de travail pour les données
                //Supposition violée, le support n'est pas inscriptible
                //Il peut s'agir de burner non chargé
                // Prise en compte des graveurs
                if ((BurningManager.Burning != null) && (BurningManager.Burning.IsBurnableMedia(path)))
                {
                    // After an IOException on a burner drive, the medium is detected again. An
                    // unknown medium, such as an empty tray, throws WorkSpaceNoSupportException
                    // with the IO error as inner exception; a recognised disc just gives no files.
                    BurningManager.Burning.DetectMedia(path);
                    // Type de média inconnu
                    if (BurningManager.Burning.CurrentMedia == IO.Imapi.IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN)
                        throw new WorkSpaceNoSupportException(
                            Lanlavik.FrameworkResources.Instance.GetString("Errors.NoSupportInDriveErrorMessage"), ioe);
                    return null;
                }
                // An IO failure on a share is raised as a no-access error rather than treated as
                // an empty result.
                Uri uriPath = GetUncDrive(path);
                if ((uriPath != null) && uriPath.IsUnc)
                    throw new WorkSpaceNoSupportException(
                        Lanlavik.FrameworkResources.Instance.GetString("Backup.Common.UNCPathNoAcces"), ioe);
                string pathRoot = Path.GetPathRoot(path);
                // For local paths, only an empty removable or CD drive becomes an exception. Any
                // other IO failure gives null, which ResearchMatchBackupsFrom treats as no backups
                // found.
                DriveInfo di = new DriveInfo(pathRoot);
                if (((di.DriveType == DriveType.Removable) || (di.DriveType == DriveType.CDRom)) && (!di.IsReady))
                    throw new WorkSpaceNoSupportException(
                        Lanlavik.FrameworkResources.Instance.GetString("Errors.NoSupportInDriveErrorMessage"), ioe);
                else
                    return null;
            }
            // This is reached after an access-denied or path-too-long error, both treated as no
            // files found.
            return null;
        }


        /// <summary>
        /// Searches only the location's own folder, with no restriction on the file name.
        /// </summary>
        public PackageFileInfoCollection ResearchBackupsFrom(BackupLocation backupLocation,
            Data.Package.PackageFilter packageFilter)
        {
            return ResearchBackupsFrom(backupLocation, packageFilter, false);
        }


        /// <summary>
        /// Passes an empty match name, so every .svgx file is taken.
        /// </summary>
        public PackageFileInfoCollection ResearchBackupsFrom(BackupLocation backupLocation,
            Data.Package.PackageFilter packageFilter,
                  bool recursiveSearch)
        {
            return ResearchMatchBackupsFrom(backupLocation, packageFilter, string.Empty, recursiveSearch);
        }


        /// <summary>
        /// Searches only the location's own folder, restricted to matchfileName.
        /// </summary>
        public PackageFileInfoCollection ResearchMatchBackupsFrom(BackupLocation backupLocation,
                      Data.Package.PackageFilter packageFilter,
                      string matchfileName)
        {
            return ResearchMatchBackupsFrom(backupLocation, packageFilter, matchfileName, false);
        }


        public PackageFileInfoCollection ResearchMatchBackupsFrom(BackupLocation backupLocation,
                      Data.Package.PackageFilter packageFilter,
                      string matchfileName,
                      bool recursiveSearch)
        {
            // This collection is always returned: it stays empty when the location is not
            // path-based or when no files are found.
            PackageFileInfoCollection packageFiles = new PackageFileInfoCollection();
            BackupLocationDescriptionPath driveLocation = backupLocation.LocationDescription as BackupLocationDescriptionPath;

            if (driveLocation == null)
                return packageFiles;

            // On crée un filtre de paquetage par défaut
            if (packageFilter == null)
                packageFilter = new Lanlavik.Data.Package.PackageFilter();

            // A null result from GetFiles, caused by an empty path or a swallowed listing error,
            // leaves the collection empty.
            IEnumerable<string> files = GetFiles(driveLocation.Path, matchfileName, recursiveSearch);

            if (files != null)
            {
                foreach (string file in files)
                {
                    // Récupérations des informations provenant du Fichier
                    // Lecture a la volée
                    Lanlavik.Data.Package.ContainerRootDescription crd = null;
                    try
                    {
                        // A file that cannot be read as a package leaves crd null instead of
                        // stopping the scan. The filter is still asked about it, with a null
                        // description.
                        crd = Lanlavik.Data.Package.ContainerRootHelper.LoadDescriptionFromPackage(file);
                    }
                    catch (PackageException) { }
                    // A package is kept only when the filter result lists nothing under AllErrors.
                    // Warnings alone do not exclude it.
                    BusinessResult filterResult = packageFilter.PassFilter(crd);
                    // A null filter result counts as a pass with no messages.
                    if ((filterResult == null) || (filterResult.AllErrors().Count == 0))
                    {
                        // Récupération du répertoire d'origine
                        string filteredDirectoryPath = Path.GetDirectoryName(file);
                        // On teste le cas des objets trouvés dans le répertoire d'origine
                        if (filteredDirectoryPath.Equals(driveLocation.Path, StringComparison.InvariantCultureIgnoreCase))
                            packageFiles.Add(new PackageFileInfo(crd, backupLocation, file)
                            {
                                FilterResult = filterResult != null ? filterResult.GetAllViolationMessages(BusinessErrorKinds.BackupServices.BackupFilterWarning) : null,
                                NeedNewDataSetLabel = filterResult != null && filterResult.HasViolations(BusinessErrorKinds.BackupServices.BackupFilterExcludedDomainWarning)
                            });
                        // Récupération des objets d'une sous hiérarchie
                        else
                        {
                            // Construction temporaire dudit objet et ajout des informations concernant le paquetage
                            packageFiles.Add(new PackageFileInfo(crd,
                                new BackupLocation(Guid.NewGuid(), backupLocation.LocationKind,
                                    new BackupLocationDescriptionPath(driveLocation.Label,
                                                driveLocation.ComputerName, filteredDirectoryPath)), file)
                            {
                                // FilterResult keeps only the BackupFilterWarning messages, and
                                // NeedNewDataSetLabel is set when an excluded-domain warning was
                                // reported. A file whose folder differs from the location path,
                                // compared without regard to case, gets a new BackupLocation with
                                // a fresh Guid, the same kind, label and computer name, and its
                                // own folder as path. For location D:\Backups, the file
                                // D:\Backups\2\a.svgx is listed with location D:\Backups\2.
                                FilterResult = filterResult != null ? filterResult.GetAllViolationMessages(BusinessErrorKinds.BackupServices.BackupFilterWarning) : null,
                                NeedNewDataSetLabel = filterResult != null && filterResult.HasViolations(BusinessErrorKinds.BackupServices.BackupFilterExcludedDomainWarning)
                            });
                        }
                    }
                }
            }
            return packageFiles;
        }

        /// <summary>
        /// Deletes each listed package file that still exists. Entries whose location is not
        /// path-based are left in place and reported as Information violations, and br is used only
        /// for those. Errors from File.Delete are not caught and stop the loop.
        /// </summary>
        public void RemoveBackupsFrom(Collection<PackageFileInfo> backupFileInfos, BusinessResult br)
        {
            foreach (PackageFileInfo pfi in backupFileInfos)
            {
                BackupLocation location = pfi.Location;
                // Première possibilité Dossier / fichier
                BackupLocationDescriptionPath driveLocation = location.LocationDescription as BackupLocationDescriptionPath;
                if (driveLocation != null)
                {
                    // A file that is already gone is skipped without a report.
                    if (File.Exists(pfi.FileName))
                        File.Delete(pfi.FileName);
                }
                else
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError,
                        BusinessViolationLevel.Information,
                        ResourceTypes.Library, Res.ID("Backup.Common.BackupFileDescriptionError"));
                }
            }
        }


        #endregion SVGX Operations


        /// <summary>
        /// Methode de vérification et de correction du path en entrée.
        /// </summary>
        /// <param name="path">path en entrée, sera nettoyé si nécessaire.</param>
        /// <param name="br">En cas d'erreur un message est ajoué à la collection br.</param>
        /// <returns>le paht séléctionné ou null en cas d'erreur.</returns>
        public static string CheckAndAdjustLocalPath(string path, BusinessResult br)
        {
            //En sortie
            string finalPath = null;

            // Surrounding spaces are removed. Null stays null and leads to the no-path violation
            // at the end.
            if (path != null)
                finalPath = path.Trim();

            if (!string.IsNullOrEmpty(finalPath))
            {
                //Si de la forme C: ou C, On force C:\
                if (finalPath.Length <= 2)
                {
                    // A bare drive letter is completed to a root, so "c" becomes "C:\" and "d:"
                    // becomes "D:\". Other inputs of one or two characters are left as they are.
                    string temp = finalPath;
                    if ((temp.Length == 1) && (
                        ((temp[0] >= 'a') && (temp[0] <= 'z')) || ((temp[0] >= 'A') && (temp[0] <= 'Z'))))
                        finalPath = string.Format(CultureInfo.InvariantCulture, "{0}:\\", temp.ToUpperInvariant());
                    else if ((temp.Length == 2) && (temp[1] == ':'))
                        finalPath = string.Format(CultureInfo.InvariantCulture, "{0}\\", temp.ToUpperInvariant());
                }

                // Characters invalid in paths, and the wildcards * and ?, are rejected first. The
                // adjusted path is still returned with the violation, so the caller can show it.
                if (finalPath.ContainsOneAtLeast(Path.GetInvalidPathChars()) ||
                    finalPath.ContainsOneAtLeast(new[] { '*', '?' }))
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.AccessorLocationLoadError,
                                                  BusinessViolationLevel.Severe,
                                                  ResourceTypes.Library, Res.ID("Backup.GenerationForm.InvalidCharsInPathError"));
                    return (finalPath);
                }
                try
                {
                    // Building a FileInfo checks the path syntax without touching the disk. Every
                    // failure type ends in the same invalid-path violation and an early return.
                    FileInfo testFIRootPath = new FileInfo(path);
                }
                catch (ArgumentNullException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError,
                                        BusinessViolationLevel.Severe,
                                        ResourceTypes.Library, Res.ID("Backup.Common.InvalidPathErrorMessage"));
                    return (finalPath);
                }
                catch (ArgumentException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError,
                                        BusinessViolationLevel.Severe,
                                        ResourceTypes.Library, Res.ID("Backup.Common.InvalidPathErrorMessage"));
                    return (finalPath);
                }
                catch (SecurityException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError,
                                        BusinessViolationLevel.Severe,
                                        ResourceTypes.Library, Res.ID("Backup.Common.InvalidPathErrorMessage"));
                    return (finalPath);
                }
                catch (UnauthorizedAccessException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError,
                                        BusinessViolationLevel.Severe,
                                        ResourceTypes.Library, Res.ID("Backup.Common.InvalidPathErrorMessage"));
                    return (finalPath);
                }
                catch (PathTooLongException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError,
                                        BusinessViolationLevel.Severe,
                                        ResourceTypes.Library, Res.ID("Backup.Common.InvalidPathErrorMessage"));
                    return (finalPath);
                }
                catch (NotSupportedException)
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError,
                                        BusinessViolationLevel.Severe,
                                        ResourceTypes.Library, Res.ID("Backup.Common.InvalidPathErrorMessage"));
                    return (finalPath);
                }


                // A relative path is reported, but checking goes on, so later violations can be
                // added to the same result.
                if (!Path.IsPathRooted(finalPath))
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.AccessorLocationLoadError,
                              BusinessViolationLevel.Severe,
                              ResourceTypes.Library, Res.ID("Backup.GenerationForm.NonAbsoluteLocalPathError"));
                }

                // Prise en compte des graveurs
                if ((BurningManager.Burning != null) && (BurningManager.Burning.IsBurnableMedia(Path.GetPathRoot(finalPath))))
                    finalPath = Path.GetPathRoot(finalPath);

                // A path on a burner drive has just been cut down to its root, so "E:\Backups"
                // becomes "E:\". The resulting path is then classed as UNC or local.
                bool isUnc = false;
                Uri uriPath = GetUncDrive(finalPath);
                if ((uriPath != null) && uriPath.IsUnc)
                    isUnc = true;

                if (Path.IsPathRooted(finalPath))
                {
                    // A rooted local path must match the start of the name of a drive that is
                    // present, compared without regard to case, so root "C:\" matches drive "C:\".
                    // A share root such as \\server\share matches no drive, which is why UNC paths
                    // are exempt.
                    bool isFound = DriveInfo.GetDrives().Any(drive => drive.Name.StartsWith(Path.GetPathRoot(finalPath), StringComparison.OrdinalIgnoreCase));
                    if (!isFound && !isUnc)
                    {
                        br.Violations.Add(BusinessErrorKinds.FrameworkBase,
                                  BusinessViolationLevel.Severe,
                                  ResourceTypes.Library, Res.ID("Backup.Common.LocalDriveDoesNotExistsError"));
                    }
                    // CheckUNCPathExist returns at once for a null or local URI, so only shares
                    // are probed here.
                    CheckUNCPathExist(uriPath, br);
                }
            }
            else
                br.Violations.Add(BusinessErrorKinds.FrameworkBase,
                                      BusinessViolationLevel.Severe,
                                      ResourceTypes.Library, Res.ID("Backup.GenerationForm.NoLocalPathProvidedError"));

            // The adjusted path is returned even when violations were added; callers must inspect
            // br to know whether it can be used.
            return (finalPath);
        }

        public static string LocateRemovableMedia(BackupLocation packageLocation, string fileName)
        {
            // Drives are listed once up front, including drives that are not ready; File.Exists
            // returns false for paths on those.
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            string finalFileName = fileName;
            if (!string.IsNullOrEmpty(finalFileName))
            {
                string pathRoot = Path.GetPathRoot(finalFileName);
                // The search runs only when the file is missing and its path has a root; otherwise
                // the name comes back unchanged.
                if (!string.IsNullOrEmpty(pathRoot) && !(File.Exists(finalFileName)))
                {
                    string testFileName = null;
                    foreach (DriveInfo driveInfo in allDrives)
                    {
                        // Fixed, unknown and rootless drives are skipped, so only removable,
                        // network, CD and RAM drives are tried, in the order GetDrives returns
                        // them. The first match wins.
                        if (driveInfo.DriveType != DriveType.Fixed &&
                            driveInfo.DriveType != DriveType.NoRootDirectory &&
                            driveInfo.DriveType != DriveType.Unknown)
                        {
                            // The root text is removed and the rest is placed under each drive's
                            // root. If F:\Backups\a.svgx is missing and the medium is now on G:,
                            // the call returns G:\Backups\a.svgx.
                            testFileName = Path.Combine(driveInfo.RootDirectory.Name, finalFileName.Replace(pathRoot, ""));
                            if (File.Exists(testFileName))
                            {
                                finalFileName = testFileName;
                                break;
                            }
                        }
                    }
                }
            }
            // When no drive holds the file, the original name is returned, so callers must still
            // check that it exists.
            return (finalFileName);
        }
    }
}
