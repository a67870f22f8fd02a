using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security;
using Lanlavik.Data.Internal;
using Lanlavik.IO;

// ReSharper disable once CheckNamespace
namespace Lanlavik.Data.Backup
{
	/// <summary>
	/// Backup location checks and searches. Only locations whose description is a
	/// BackupLocationDescriptionPath are handled; any other description kind is skipped quietly or
	/// reported as a warning, depending on the method.
	/// </summary>
	public class WorkSpaceManager
	{
		#region TempPath Gestion

		/// <summary>
		/// Retourne le répertoire de travail pour gérer les opérations sur les fichiers de la sauvegarde.
		/// </summary>
		/// <param name="id">Information pour accéder à cette zone de travail.</param>
		/// <returns>Chemin d'accès physique au répertoire de travail des backups.</returns>
		public static string GetBackupWorkPath(string id)
		{
			// A null or empty id gives the temp folder itself, so callers that pass no id all
			// share the same directory.
			string backupPath = string.Empty;

			// Computation
			if (string.IsNullOrEmpty(id))
				backupPath = Path.GetTempPath();
			else
				backupPath = Path.Combine(Path.GetTempPath(), id);

			// On crée le répertoire de travail s'il n'existe pas!
			if (!Directory.Exists(backupPath))
				Directory.CreateDirectory(backupPath);

			// Output
			return backupPath;
		}

		#endregion
		#region Drives Access

		/// <summary>
		/// Obtenir la 'root' d'un Path, on considère qu'un 'root' désigne une ressource déjà controlée.
		/// </summary>
		/// <param name="path">Le chemin dont il faut obtenir la racine.</param>
		/// <returns>La racine du chemin</returns>
		/// <seealso cref="Uri.IsWellFormedUriString(string, UriKind)"/>
		public static Uri GetUncDrive(string path)
		{
			// Any string that does not parse as an absolute URI gives null, and callers treat null
			// as an unusable location. A local path such as "C:\Backups" parses as a file URI with
			// IsUnc false, while "\\server\share" gives IsUnc true.
			if (!Uri.TryCreate(path, UriKind.Absolute, out var uri))
			{
				return null;
			}

			return uri;
		}

		/// <summary>
		/// Retourne la quantité d'espace disponible d'un support
		/// </summary>
		/// <param name="backupLocation">Objet contenant le support.</param>
		/// <param name="br">Contient les retours de consigne.</param>
		/// <returns>Le volume de l'espace disponible en octets, sinon 0 et <paramref name="br"/> contient les retours de consigne</returns>
		public static long GetFreeSpace(BackupLocation backupLocation, BusinessResult br)
		{
			long retFreeSpace = 0;
			// When the location is not path based, no check is run and no violation is added, so a
			// zero result alone does not tell "unknown kind" apart from "no space".
			var locationDescriptionPath = backupLocation.LocationDescription as BackupLocationDescriptionPath;

			if (locationDescriptionPath == null)
				return 0;

			// The full read/write check runs first. Any violation it adds, including ones already
			// in br, makes this method return zero before any free space is measured.
			ControlState(backupLocation, FileAccess.ReadWrite, br);
			if (!br.IsSuccess)
				return 0;

			// Verifie si on a un UNC
			Uri uncDrive = GetUncDrive(locationDescriptionPath.Path);
			if (uncDrive == null)
			{
				br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.ResearchError_Location");
				return 0;
			}

			if (uncDrive.IsUnc)
			{
				// Network shares are measured through DriveHelper, because DriveInfo only accepts
				// a drive letter root.
				retFreeSpace = DriveHelper.GetFreeSpace(locationDescriptionPath.Path);
			}
			else
			{
				string drive = Path.GetPathRoot(locationDescriptionPath.Path);
				if (!string.IsNullOrEmpty(drive))
				{
					// Upper-casing here keeps the drive name in the same form as the one passed to
					// DetectMedia in ControlState.
					drive = drive.ToUpperInvariant();
					// Si le lecteur est sur un support optique inscriptible
					if (BurningManager.Burning != null && BurningManager.Burning.IsBurnableMedia(drive))
					{
						// On a writable optical disc, the figure comes from the last media
						// detection done by the burner, not from the file system.
						retFreeSpace = BurningManager.Burning.CurrentTotalDiscSize;
					}
					else
					{
						DriveInfo driveInfo = null;
						try
						{
							driveInfo = (new DriveInfo(drive));
						}
						catch (ArgumentNullException ex)
						{
							// With no br, the caller gets a WorkSpaceException. With a br, the
							// caller gets a warning and a zero.
							if (br != null)
								br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Warning, ResourceTypes.Framework, "Backup.Common.DriveNameNotExist");
							else
								throw new WorkSpaceException(FrameworkResources.Instance.GetString("Lanlavik.Res.Localized.Backup.Common.DriveNameNotExist"), ex);
							return 0;
						}
						catch (ArgumentException ex)
						{
							if (br != null)
								br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Warning, ResourceTypes.Framework, "Backup.Common.DriveNameNotExist");
							else
								throw new WorkSpaceException(FrameworkResources.Instance.GetString("Lanlavik.Res.Localized.Backup.Common.DriveNameNotExist"), ex);
							return 0;
						}
						try
						{
							// DriveFormat is read only so that the drive gets probed, and the
							// value itself is discarded. When br is present, only
							// DriveNotFoundException records a violation. The other exceptions are
							// swallowed, and execution then continues to the IsReady test.
							var dummy = driveInfo.DriveFormat;
						}
						catch (DriveNotFoundException ex)
						{
							if (br != null)
								br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Warning, ResourceTypes.Framework, "Backup.Common.DriveNameNotExist");
							else
								throw new WorkSpaceException(FrameworkResources.Instance.GetString("Lanlavik.Res.Localized.Backup.Common.DriveNameNotExist"), ex);
							retFreeSpace = 0;
						}
						catch (ArgumentNullException ex)
						{
							if (br == null)
								throw new WorkSpaceException(FrameworkResources.Instance.GetString("Lanlavik.Res.Localized.Backup.Common.DriveNameNotExist"), ex);
						}
						catch (ArgumentException ex)
						{
							if (br == null)
								throw new WorkSpaceException(FrameworkResources.Instance.GetString("Lanlavik.Res.Localized.Backup.Common.DriveNameNotExist"), ex);
						}
						catch (IOException ex)
						{
							if (br == null)
								throw new WorkSpaceException(FrameworkResources.Instance.GetString("Lanlavik.Res.Localized.Backup.Common.DriveNameNotExist"), ex);
						}

						// An empty removable or optical drive is reported here as "insert a
						// medium" rather than as a missing drive.
						if (!driveInfo.IsReady)
						{
							if (br != null)
								br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Warning, ResourceTypes.Framework, "Backup.Common.InsertSupportInDrive");
							else
								throw new WorkSpaceException(FrameworkResources.Instance.GetString("Lanlavik.Res.Localized.Backup.Common.InsertSupportInDrive"));
							retFreeSpace = 0;
						}
						else
						{
							// Get free space
							retFreeSpace = (driveInfo.AvailableFreeSpace);
						}
					}
				}
			}
			return retFreeSpace;
		}

		/// <summary>
		/// Teste si un support peut accueillir une sauvegarde.
		/// </summary>
		/// <param name="backupLocation">L'objet représentant le support à tester.</param>
		/// <param name="accessNeeded">Access du test.</param>
		/// <param name="br">Contient les retours de consigne.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public static void ControlState(BackupLocation backupLocation, FileAccess accessNeeded, BusinessResult br)
		{
			// br must not be null in this method, because every failure path writes to
			// br.Violations directly.
			if (backupLocation == null)
			{
				br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.ResearchError_Location");
				return;
			}

			var locationDescriptionPath = backupLocation.LocationDescription as BackupLocationDescriptionPath;

			if (locationDescriptionPath == null)
			{
				// A non-path location is accepted with no violation, so GetFreeSpace then returns
				// zero without any message.
				return;
			}
			Uri uriOfPath = GetUncDrive(locationDescriptionPath.Path);
			if (uriOfPath == null)
			{
				br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.ResearchError_Location");
				return;
			}

			if (uriOfPath.IsUnc)
			{
				CheckUNCPathExist(uriOfPath, br);
			}
			else
			{
				var drive = Path.GetPathRoot(locationDescriptionPath.Path);
				// Si le lecteur est sur un support optique inscriptible
				if (BurningManager.Burning != null && BurningManager.Burning.IsBurnableMedia(drive))
				{
					// DetectMedia refreshes CurrentMedia, CurrentTotalDiscSize and IsRewritable,
					// and the checks below read those values. Detection must therefore run before
					// them.
					BurningManager.Burning.DetectMedia(drive.ToUpperInvariant());
					if (BurningManager.Burning.CurrentMedia == Lanlavik.IO.Imapi.IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN)
					{
						br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveNoSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.MediaTypeUnknown");
					}
					if (accessNeeded != FileAccess.Read)
					{
						// A disc with no space left is only an error when writing is needed. A
						// full rewritable disc gets its own message, since it could be erased and
						// reused.
						if (BurningManager.Burning.CurrentTotalDiscSize <= 0)
						{
							if (BurningManager.Burning.IsRewritable)
							{
								br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveCompletRewritableSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.MediaTypeFullButRW");
							}
							else
							{
								br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.MediaTypeClosedOrFull");
							}
						}
					}
				}
				else
				{
					DriveInfo driveInfo = null;
					if (!string.IsNullOrEmpty(drive))
					{
						// A relative path has an empty root, so it never reaches DriveInfo and is
						// reported as unreadable media.
						driveInfo = new DriveInfo(drive.ToUpperInvariant());
					}
					else
					{
						br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveUnreadableError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.MediaTypeUnknown");
					}

					if (driveInfo != null)
					{
						if (!(driveInfo.IsReady))
						{
							br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveUnreadableError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.MediaTypeUnknown");
						}
						else if (accessNeeded != FileAccess.Read && driveInfo.TotalFreeSpace <= 0)
						{
							br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.MediaTypeClosedOrFull");
						}
						else if (File.Exists(locationDescriptionPath.Path))
						{
							br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceDirectoryAsExistingFilePathError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.WorkSpaceAsExistFilePathError", Path.GetFileName(locationDescriptionPath.Path));
						}
						// br may already have held violations from before this call. In that case
						// the folder is not created and the write test is skipped.
						if (br.IsSuccess)
						{
							// A missing target folder is created here, so a successful check can
							// leave a new empty directory behind.
							if (!Directory.Exists(locationDescriptionPath.Path))
							{
								try
								{
									Directory.CreateDirectory(locationDescriptionPath.Path);
								}
								catch (IOException ex)
								{
									Diagnostics.Trace.Write(ex);
									br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.PathUnWritable");
								}
								catch (UnauthorizedAccessException ex)
								{
									Diagnostics.Trace.Write(ex);
									br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.PathUnWritable");
								}
							}
							// The write and read probe only runs on fixed, RAM and removable
							// drives. Network-mapped and optical drives that reach this branch
							// pass with no write test at all.
							if (br.IsSuccess && (driveInfo.DriveType == DriveType.Fixed || driveInfo.DriveType == DriveType.Ram || driveInfo.DriveType == DriveType.Removable) && (accessNeeded == FileAccess.ReadWrite || accessNeeded == FileAccess.Write))
							{
								// The probe writes one byte to a fixed name in the target folder.
								// Any existing file with that name is overwritten and then deleted
								// by the finally block.
								string filenameTest = Path.Combine(locationDescriptionPath.Path, @"TestRW.txt");
								try
								{
									try
									{
										using (FileStream fl = File.Create(filenameTest))
										{
											fl.WriteByte(32);
										}
									}
									catch (IOException ex)
									{
										Diagnostics.Trace.Write(ex);
										br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.PathUnWritable");
									}
									catch (UnauthorizedAccessException ex)
									{
										Diagnostics.Trace.Write(ex);
										br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.PathUnWritable");
									}
									// check file read rights..
									if (accessNeeded == FileAccess.ReadWrite)
									{
										try
										{
											// The byte written above is read back to prove read
											// access. The early returns still go through the
											// finally block, so the probe file is removed.
											using (FileStream fls = new FileStream(filenameTest, FileMode.Open, FileAccess.Read))
											{
												fls.ReadByte();
											}
											return;
										}
										catch (IOException ex)
										{
											Diagnostics.Trace.Write(ex);
											br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.PathUnReadable");
											return;
										}
										catch (UnauthorizedAccessException ex)
										{
											Diagnostics.Trace.Write(ex);
											br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveClosedSupportError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.PathUnReadable");
											return;
										}
									}
								}
								finally
								{
									// delete test file !
									if (File.Exists(filenameTest))
									{
										File.Delete(filenameTest);
									}
								}
							}
						}
					}
					else
					{
						br.Violations.Add(BusinessErrorKinds.BackupServices.WorkingOnDriveUnreadableError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.MediaTypeUnknown");
					}
				}
			}
		}

		/// <summary>
		/// Teste si le chemin d'un serveur désigné par une Uri est accessible et rajoute une BR dans <paramref name="br"/> sinon.
		/// </summary>
		/// <param name="uriOfPath">Une Uri de la forme \\servername\etctcx\ désignant un chemin d'un serveur</param>
		/// <param name="br">Contient les retours de consigne.</param>
		/// <seealso cref="Uri"/>
		private static void CheckUNCPathExist(Uri uriOfPath, BusinessResult br)
		{
			// A null Uri adds no violation, so CheckAndAdjustLocalPath can call this for any
			// rooted path without checking first.
			if (uriOfPath == null)
			{
				return;
			}
			if (uriOfPath.IsUnc)
			{
				// vérification de l'accessibilité du chemin en effectuant un changement de répertoire "courant"
				string currentDirectory = Directory.GetCurrentDirectory();
				try
				{
					Directory.SetCurrentDirectory(uriOfPath.OriginalString);
					return;
				}
				catch (DirectoryNotFoundException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.UNCPathNotExist");
				}
				catch (IOException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.UNCPathNoAcces");
				}
				catch (ArgumentException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.UNCPathNotExist");
				}
				catch (SecurityException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.UNCPathSecurityUnavailable");
				}
				finally
				{
					// on revient au répertoire où on était.
					Directory.SetCurrentDirectory(currentDirectory);
				}
			}
		}

		#endregion
		#region File Operations

		/// <summary>
		/// Listes des fichiers correspondants à <paramref name="matchfileName"/> dans <paramref name="path"/>. Si <paramref name="matchfileName"/> est vide on prend *.svgx
		/// </summary>
		/// <param name="path">Le chemin de recherche.</param>
		/// <param name="matchfileName">La chaîne de recherche, si il n'y a pas d'extension, l'extension svgx est ajoutée.</param>
		/// <param name="recursive">Recherche récursive</param>
		/// <returns>Une liste de noms de fichiers correspondants à la recherche.</returns>
		/// <exception cref="WorkSpaceNoSupportException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		[SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.EndsWith(System.String,System.StringComparison)")]
		private IEnumerable<string> GetFiles(string path, string matchfileName, bool recursive)
		{
			// Null means nothing was found or the path could not be read, and callers must handle
			// null rather than an empty list.
			if (string.IsNullOrEmpty(path))
				return null;

			try
			{
				IEnumerable<string> finaleList = null;
				if (string.IsNullOrEmpty(matchfileName))
				{
					finaleList = Directory.GetFiles(path, "*.svgx");
				}
				else
				{
					// The pattern always ends with ".svgx". For example, "daily*" becomes
					// "daily*.svgx", and "a.SVGX" is left as it is because the comparison ignores
					// case.
					if (!matchfileName.EndsWith(".svgx", StringComparison.InvariantCultureIgnoreCase))
						matchfileName += ".svgx";
					finaleList = Directory.GetFiles(path, matchfileName);
				}

				if (recursive)
				{
					var directories = Directory.GetDirectories(path);
					foreach (var directory in directories)
					{
						// The results from each subfolder are appended lazily with Concat.
						// Subfolders that are unreadable give null and add nothing.
						if (finaleList == null)
							finaleList = GetFiles(directory, matchfileName, recursive);
						else
						{
							var moreFiles = GetFiles(directory, matchfileName, recursive);
							if (moreFiles != null)
								finaleList = finaleList.Concat(moreFiles);
						}
					}
				}
				return finaleList;
			}
			catch (UnauthorizedAccessException)
			{ }
			catch (PathTooLongException)
			{ }
			catch (IOException e)
			{
				if (BurningManager.Burning != null && BurningManager.Burning.IsBurnableMedia(path))
				{
					BurningManager.Burning.DetectMedia(path);
					if (BurningManager.Burning.CurrentMedia == Lanlavik.IO.Imapi.IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN)
					{
						throw new WorkSpaceNoSupportException(FrameworkResources.Instance.GetString("Errors.NoSupportInDriveErrorMessage"), e);
					}
				}
				else
				{
					var uriDir = GetUncDrive(path);
					if (uriDir != null && uriDir.IsUnc)
						throw new WorkSpaceNoSupportException(FrameworkResources.Instance.GetString("Backup.Common.UNCPathNoAcces"), e);
					var drive = new DriveInfo(Path.GetPathRoot(path));
					if (drive.DriveType == DriveType.Removable || drive.DriveType == DriveType.CDRom)
					{
						if (!drive.IsReady)
							throw new WorkSpaceNoSupportException(FrameworkResources.Instance.GetString("Errors.NoSupportInDriveErrorMessage"), e);
					}
				}
			}
			return null;
		}

		#endregion
		#region Fonctions de Recherche dans un Support suivant un certain critère

		/// <summary>
		/// Renvoie une liste d'objets PackageFileInfo pour les packages présents dans un support en fonction du filtre <paramref name="packageFilter"/>.
		/// </summary>
		/// <param name="backupLocation">Le support de recherche.</param>
		/// <param name="packageFilter">Le filtre de recherche.</param>
		/// <returns>Une liste de PackageFolderInfo pour tous les packages vérifiants le filtre provenant du support.</returns>
		/// <exception cref="WorkSpaceNoSupportException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		/// <exception cref="WorkSpaceException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		public PackageFileInfoCollection ResearchBackupsFrom(BackupLocation backupLocation, Data.Package.PackageFilter packageFilter)
		{
			return ResearchBackupsFrom(backupLocation, packageFilter, false);
		}
		/// <summary>
		/// Renvoie une liste d'objets PackageFileInfo pour les packages présents dans un support en fonction du filtre <paramref name="packageFilter"/>.
		/// </summary>
		/// <param name="backupLocation">Le support de recherche.</param>
		/// <param name="packageFilter">Le filtre de recherche.</param>
		/// <param name="recursiveSearch">Recherche récursive</param>
		/// <returns>Une liste de PackageFolderInfo pour tous les packages vérifiants le filtre provenant du support.</returns>
		/// <exception cref="WorkSpaceNoSupportException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		/// <exception cref="WorkSpaceException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		public PackageFileInfoCollection ResearchBackupsFrom(BackupLocation backupLocation, Data.Package.PackageFilter packageFilter, bool recursiveSearch)
		{
			return ResearchMatchBackupsFrom(backupLocation, packageFilter, string.Empty, recursiveSearch);
		}

		/// <summary>
		/// Renvoie une liste d'objets PackageFileInfo pour les packages présents dans un support qui vérifit le filtre <paramref name="packageFilter"/> et dont le nom vérifie le motif <paramref name="matchfileName"/>.
		/// </summary>
		/// <param name="backupLocation">Le support de recherche.</param>
		/// <param name="packageFilter">Le filtre de recherche.</param>
		/// <param name="matchfileName">Le motif de recherche pour retrouver un ou plusieurs noms de fichiers.</param>
		/// <returns>Une liste de PackageFolderInfo pour tous les packages vérifiants le filtre et le motif provenant du support.</returns>
		/// <seealso cref="Data.Package.PackageFilter"/>
		/// <exception cref="WorkSpaceNoSupportException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		/// <exception cref="WorkSpaceException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		public PackageFileInfoCollection ResearchMatchBackupsFrom(BackupLocation backupLocation, Data.Package.PackageFilter packageFilter, string matchfileName)
		{
			return ResearchMatchBackupsFrom(backupLocation, packageFilter, matchfileName, false);
		}

		/// <summary>
		/// Renvoie une liste d'objets PackageFileInfo pour les packages présents dans un support qui vérifit le filtre <paramref name="packageFilter"/> et dont le nom vérifie le motif <paramref name="matchfileName"/>.
		/// </summary>
		/// <param name="backupLocation">Le support de recherche.</param>
		/// <param name="packageFilter">Le filtre de recherche.</param>
		/// <param name="matchfileName">Le motif de recherche pour retrouver un ou plusieurs noms de fichiers.</param>
		/// <param name="recursiveSearch">Recherche récursive</param>
		/// <returns>Une liste de PackageFolderInfo pour tous les packages vérifiants le filtre et le motif provenant du support.</returns>
		/// <seealso cref="Data.Package.PackageFilter"/>
		/// <exception cref="WorkSpaceNoSupportException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		/// <exception cref="WorkSpaceException">Un problème d'accessibilité du support ou du chemin fourni.</exception>
		[SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.Equals(System.String,System.StringComparison)")]
		public PackageFileInfoCollection ResearchMatchBackupsFrom(BackupLocation backupLocation, Data.Package.PackageFilter packageFilter, string matchfileName, bool recursiveSearch)
		{
			// Output
			var retPackageFiles = new PackageFileInfoCollection();

			// A null backupLocation throws NullReferenceException here, before any search starts.
			var locationDescriptionPath = backupLocation.LocationDescription as BackupLocationDescriptionPath;
			if (locationDescriptionPath == null)
				return retPackageFiles;

			// A null filter is replaced with a default one, so every file found is still passed
			// through PassFilter.
			if (packageFilter == null)
				packageFilter = new Data.Package.PackageFilter();
			var tempFiles = GetFiles(locationDescriptionPath.Path, matchfileName, recursiveSearch);
			if (tempFiles != null)
			{
				foreach (var tempFile in tempFiles)
				{
					Data.Package.ContainerRootDescription tempContainerRootDescription = null;
					try
					{
						// A file that is not a valid package is not skipped. It goes to the filter
						// with a null description, and the filter decides whether to keep it.
						tempContainerRootDescription = Data.Package.ContainerRootHelper.LoadDescriptionFromPackage(tempFile);
					}
					catch (Data.Package.PackageException)
					{ }
					var br = packageFilter.PassFilter(tempContainerRootDescription);
					// A null result from the filter counts as a pass with no messages.
					if (br == null || (br.AllErrors().Count == 0))
					{
						string pathContainer = Path.GetDirectoryName(tempFile);
						// Si le path fourni est identique a locationDescriptionPath.Path, alors pas de BackupLocation spéciale
						if (pathContainer.Equals(locationDescriptionPath.Path, StringComparison.InvariantCultureIgnoreCase))
						{
							retPackageFiles.Add(new PackageFileInfo(tempContainerRootDescription, backupLocation, tempFile)
							{
								FilterResult = br != null ? br.GetAllViolationMessages(BusinessErrorKinds.BackupServices.BackupFilterWarning) : null,
								NeedNewDataSetLabel = br != null && br.HasViolations(BusinessErrorKinds.BackupServices.BackupFilterExcludedDomainWarning)
							});
						}
						else
						{
							// Files found in subfolders get a new location with a fresh Guid,
							// keeping the label and computer name of the searched location.
							retPackageFiles.Add(new PackageFileInfo(tempContainerRootDescription, new BackupLocation(Guid.NewGuid(), backupLocation.LocationKind, new BackupLocationDescriptionPath(locationDescriptionPath.Label, locationDescriptionPath.ComputerName, pathContainer)), tempFile)
							{
								FilterResult = br != null ? br.GetAllViolationMessages(BusinessErrorKinds.BackupServices.BackupFilterWarning) : null,
								NeedNewDataSetLabel = br != null && br.HasViolations(BusinessErrorKinds.BackupServices.BackupFilterExcludedDomainWarning)
							});
						}
					}
				}
			}
			// Output
			return retPackageFiles;
		}

		/// <summary>
		/// Supprimer un ou plusieurs fichiers de backup sur un support. 
		/// </summary>
		/// <param name="backupFileInfos">Le ou les fichiers à supprimer.</param>
		/// <param name="br">Contient les retours de consigne.</param>
		public void RemoveBackupsFrom(Collection<PackageFileInfo> backupFileInfos, BusinessResult br)
		{
			// Files are deleted one after another with no error handling. A failure on one file
			// stops the loop, and the files already deleted stay deleted.
			foreach (var backupFileInfo in backupFileInfos)
			{
				if (backupFileInfo.Location.LocationDescription is BackupLocationDescriptionPath)
				{
					if (File.Exists(backupFileInfo.FileName))
					{
						File.Delete(backupFileInfo.FileName);
					}
				}
				else
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Warning, ResourceTypes.Framework, "Backup.Common.BackupFileDescriptionError");
				}
			}
		}

		#endregion
		#region Control Local Path

		/// <summary>
		/// Vérifi que le chemin du dossier local a été correctement saisi.
		/// </summary>
		/// <param name="path">Le chemin à contrôler pour le niveau de restauration "Dossier Local"</param>
		/// <param name="br">Contient les retours de consigne.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public static string CheckAndAdjustLocalPath(string path, BusinessResult br)
		{
			string finalPath = path?.Trim();

			if (!string.IsNullOrEmpty(finalPath))
			{
				// Short drive shorthands are expanded. For example, "d" becomes "D:\" and "d:"
				// becomes "D:\". Other two-character inputs are left unchanged.
				if (finalPath.Length <= 2)
				{
					string trimmedPath = finalPath;
					if (trimmedPath.Length == 1 && ((trimmedPath[0] >= 'a' && trimmedPath[0] <= 'z') || (trimmedPath[0] >= 'A' && trimmedPath[0] <= 'Z')))
					{
						finalPath = $"{trimmedPath.ToUpperInvariant()}:\\";
					}
					else if (trimmedPath.Length == 2 && trimmedPath[1] == ':')
					{
						finalPath = $"{trimmedPath.ToUpperInvariant()}\\";
					}
				}

				// Wildcards are rejected along with invalid path characters, because the value
				// must name a single folder and not a search pattern.
				if (StringHelper.ContainsOneAtLeast(finalPath, Path.GetInvalidPathChars())
				    || StringHelper.ContainsOneAtLeast(finalPath, '*', '?'))
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.AccessorLocationLoadError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.GenerationForm.InvalidCharsInPathError");
					return finalPath;
				}
				try
				{
					// FileInfo is built only so that its constructor validates the path, and the
					// object is discarded. It uses the untrimmed input, not finalPath.
					new FileInfo(path);
				}
				catch (ArgumentNullException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.InvalidPathErrorMessage");
					return finalPath;
				}
				catch (ArgumentException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.InvalidPathErrorMessage");
					return finalPath;
				}
				catch (SecurityException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.InvalidPathErrorMessage");
					return finalPath;
				}
				catch (UnauthorizedAccessException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.InvalidPathErrorMessage");
					return finalPath;
				}
				catch (PathTooLongException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.InvalidPathErrorMessage");
					return finalPath;
				}
				catch (NotSupportedException)
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.MediumError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.InvalidPathErrorMessage");
					return finalPath;
				}

				// A relative path is recorded as an error but is still returned and checked
				// further.
				if (!Path.IsPathRooted(finalPath))
				{
					br.Violations.Add(BusinessErrorKinds.BackupServices.AccessorLocationLoadError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.GenerationForm.NonAbsoluteLocalPathError");
				}
				if (BurningManager.Burning != null && BurningManager.Burning.IsBurnableMedia(Path.GetPathRoot(finalPath)))
				{
					// On an optical burner drive, only the drive root is kept, because the whole
					// disc is the backup target.
					finalPath = Path.GetPathRoot(finalPath);
				}

				var urlDrive = GetUncDrive(finalPath);
				if (Path.IsPathRooted(finalPath))
				{
					// A rooted path whose root matches no mounted drive is an error, unless it is
					// a UNC share. Shares are then checked for reachability.
					if (DriveInfo.GetDrives().Count(drive => drive.Name.StartsWith(Path.GetPathRoot(finalPath), StringComparison.OrdinalIgnoreCase)) == 0)
					{
						if (!(urlDrive != null && urlDrive.IsUnc))
						{
							br.Violations.Add(BusinessErrorKinds.FrameworkBase, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.Common.LocalDriveDoesNotExistsError");
						}
					}

					CheckUNCPathExist(urlDrive, br);
				}
			}
			else
			{
				br.Violations.Add(BusinessErrorKinds.FrameworkBase, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.GenerationForm.NoLocalPathProvidedError");
			}
			return finalPath;
		}

		#endregion
		#region Backup searching

		/// <summary>
		/// This method finds a file that was recorded with a drive letter but has since moved to a
		/// different removable or optical drive. The path below the root is tried on each such
		/// drive, and the first match wins. When nothing matches or the file still exists, the
		/// input is returned unchanged. packageLocation is not read.
		/// </summary>
		public static string LocateRemovableMedia(BackupLocation packageLocation, string fileName)
		{
			var drives = DriveInfo.GetDrives();
			var modifiedFilename = fileName;
			if (!string.IsNullOrEmpty(modifiedFilename))
			{
				var filenameRoot = Path.GetPathRoot(modifiedFilename);
				if (!string.IsNullOrEmpty(filenameRoot) && !File.Exists(modifiedFilename))
				{
					string foundPath = null;
					foreach (var drive in drives)
					{
						if (drive.DriveType != DriveType.Fixed &&
							drive.DriveType != DriveType.NoRootDirectory &&
							drive.DriveType != DriveType.Unknown)
						{
							// Replace removes every occurrence of the old root, not only the
							// leading one. For example, "E:\a\b.svgx" on drive F: becomes
							// "F:\a\b.svgx".
							foundPath = Path.Combine(drive.RootDirectory.Name, modifiedFilename.Replace(filenameRoot, ""));
							if (File.Exists(foundPath))
							{
								modifiedFilename = foundPath;
								break;
							}
						}
					}
				}
			}
			return modifiedFilename;
		}

		#endregion
	}
}
