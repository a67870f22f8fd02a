/*
 * Moves a finished backup package file to its target location and reports the outcome through
 * three delegate properties. Store checks the source and the target. For a burnable drive it hands
 * the renamed file to the shared burner of BurningManager and waits for its events; otherwise it
 * moves the file into the target folder and calls the same completion handler at once. The fields
 * _packageFileInfo and _target hold the package in progress between Store and that handler.
 * AfterBurn then clears this state and detaches the burner handlers after a completion or an error
 * has been handled.
 */
using System;
using System.ComponentModel;
using System.IO;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Process;
using Lanlavik.Diagnostics;
using Lanlavik.IO;
using Lanlavik.IO.Imapi;

namespace Lanlavik.Data.Backup
{
	public class BackupLocationManager
	{
		#region Champs privés

		/// <summary>
		/// Non-null from Store until a completion or error handler finishes; StoreInProcessing
		/// reads it.
		/// </summary>
		private PackageFileInfo _packageFileInfo;
		private BackupLocation _target;

		#endregion

		#region Propriétés

		public bool StoreInProcessing
		{
			get
			{
				return _packageFileInfo != null;
			}
		}

		/// <summary>
		/// AfterBurn resets Stored and Storing to null, so a caller must assign them again before
		/// each Store call. StoringError is left in place.
		/// </summary>
		public EventHandler<BackupLocationStoredEventArgs> Stored { get; set; }

		public EventHandler<BackupLocationStoringEventArgs> Storing { get; set; }

		public EventHandler<BackupLocationErrorEventArgs> StoringError { get; set; }

		#endregion

		#region Méthodes

		public void Store(PackageFileInfo packageFileInfo, BackupLocation target)
		{
			Store(packageFileInfo, target, false);
		}

		public void Store(PackageFileInfo packageFileInfo, BackupLocation target, bool verifyMedium)
		{
			if (packageFileInfo == null || packageFileInfo.Location == null)
			{
				throw new BackupLocationException("The source's location is void.");
			}
			if (packageFileInfo.ContainerRootDescription == null)
			{
				throw new BackupLocationException("The backup's description is void.");
			}

			// Recorded before the remaining checks so that the event handlers can find the package
			// and its target.
			_packageFileInfo = packageFileInfo;
			_target = target;
			if (!(packageFileInfo.Location.LocationDescription is BackupLocationDescriptionPath))
			{
				throw new BackupLocationException(packageFileInfo.Location, "The source's description of location is void or unavailable.");
			}

			if (target == null)
			{
				throw new BackupLocationException("The destination's location is void.");
			}
			var targetDescription = target.LocationDescription as BackupLocationDescriptionPath;
			if (targetDescription == null)
			{
				throw new BackupLocationException(target, "The destination's description of location is void or unavailable.");
			}
			string path = targetDescription.Path;
			string pathRoot = Path.GetPathRoot(path);
			packageFileInfo.Location = target;

			try
			{
				// A burnable drive root sends the file through the burner; any other root is
				// treated as a folder on disk.
				if (BurningManager.Burning != null && BurningManager.Burning.IsBurnableMedia(pathRoot))
				{
					// The file is renamed to the container's final name inside its current
					// directory, so the name queued with AddFile is the final one.
					string fileNameOnMedia = Path.Combine(Path.GetDirectoryName(packageFileInfo.FileName), packageFileInfo.ContainerRootDescription.FinalName);
					File.Move(packageFileInfo.FileName, fileNameOnMedia);

					BurningManager.Burning.AddFile(fileNameOnMedia);
					// The handlers are attached after the file is queued and before BurnOn starts;
					// AfterBurn detaches them again.
					BurningManager.Burning.BurningProgress += BurningManager_Burning;
					BurningManager.Burning.Burned += BurningManager_Burned;
					BurningManager.Burning.ActionError += BurningManager_Error;

					packageFileInfo.FileName = fileNameOnMedia;

					// The drive root is upper-cased before burning, e.g. 'd:\' becomes 'D:\'.
					BurningManager.Burning.BurnOn(pathRoot.ToUpperInvariant(), verifyMedium);
				}
				else
				{
					// A missing target folder is created together with any missing parent folders.
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}

					string fileName = Path.Combine(path, packageFileInfo.ContainerRootDescription.FinalName);
					File.Move(packageFileInfo.FileName, fileName);

					packageFileInfo.FileName = fileName;

					// The local case reports completion synchronously through the burner's
					// completion handler. It passes Result 0 when the file is in its new place,
					// otherwise -1 with a localized PackageException that the handler turns into a
					// violation.
					if (File.Exists(fileName))
					{
						BurningManager_Burned(this, new RunWorkerCompletedEventArgs(0, null, false));
					}
					else
					{
						BurningManager_Burned(this, new RunWorkerCompletedEventArgs(-1, new Package.PackageException(FrameworkResources.Instance.GetStringByLanguage("Backup.ServerErrors.GenerateStoredFileError", System.Globalization.CultureInfo.CurrentUICulture)), false));
					}
				}
			}
			catch (UnauthorizedAccessException exception)
			{
				// Access and I/O failures are traced, then rethrown as BackupLocationException
				// with the original as the inner exception.
				Trace.Write(exception);
				throw new BackupLocationException("Storing was failed", exception);
			}
			catch (IOException exception)
			{
				Trace.Write(exception);
				throw new BackupLocationException("Storing was failed", exception);
			}
		}

		/// <summary>
		/// Only checks its arguments: a missing source location, a missing target, or a target
		/// without a path description throws.
		/// </summary>
		public void Load(PackageFileInfo packageFileInfo, BackupLocation target)
		{
			if (packageFileInfo == null || packageFileInfo.Location == null)
			{
				throw new BackupLocationException("The source's location is void.");
			}
			if (target == null)
			{
				throw new BackupLocationException("The destination's location is void.");
			}

			if (!(target.LocationDescription is BackupLocationDescriptionPath))
			{
				throw new BackupLocationException(target, "The destination's description of location is void or unavailable.");
			}
		}

		#endregion

		#region Gestionnaires d'évènements

		/// <summary>
		/// Forwards burner progress as a Storing event, but only for progress reports whose
		/// UserState is BurnData and only while a store is in progress.
		/// </summary>
		private void BurningManager_Burning(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState is BurnData)
			{
				if (Storing != null && _packageFileInfo != null)
				{
					var args = new BackupLocationStoringEventArgs(_packageFileInfo, e.ProgressPercentage, e.UserState);
					args.ProcessStatus = new ProcessStatus { IdProcess = _packageFileInfo.ContainerRootDescription.Id.Value };
					args.ProcessStatus.StepStart = null;
					args.ProcessStatus.StepEnd = null;
					args.ProcessStatus.StepCur = null;
					// The percentage becomes a fraction, e.g. 45 gives a Rate of 0.45.
					args.ProcessStatus.Rate = e.ProgressPercentage / 100.0;
					args.ProcessStatus.State = WorkStateProcessus.Running;
					args.ProcessStatus.Details = FrameworkResources.Instance.GetStringByLanguage("Backup.Common.ProcessDetailsBurn_Rate100", System.Globalization.CultureInfo.CurrentUICulture, e.ProgressPercentage);

					Storing(sender, args);
				}
			}
		}

		/// <summary>
		/// Completion handler for both the burner and the local move. It rebuilds the package info
		/// with the stored target, turns the first matching failure into one violation, raises
		/// Stored, and in every case ends with AfterBurn.
		/// </summary>
		private void BurningManager_Burned(object sender, RunWorkerCompletedEventArgs e)
		{

			try
			{
				if (Stored != null && _packageFileInfo != null)
				{
					if (_target != null)
					{
						_packageFileInfo = new PackageFileInfo(_packageFileInfo.ContainerRootDescription, _target, _packageFileInfo.FileName);
					}

					var args = new BackupLocationStoredEventArgs(_packageFileInfo);

					// Order matters here: RunWorkerCompletedEventArgs.Result throws when Error is
					// set or the run was cancelled, so Result is read only after both cases are
					// ruled out.
					var error = e.Error as Package.PackageException;
					if (error != null)
					{
						// A PackageException, like the one built for the local move, passes its
						// message into the violation; any other exception gets a generic
						// violation.
						args.BR.Violations.Add(BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateStoredPackageError", error.Message);
					}
					else if (e.Error != null)
					{
						args.BR.Violations.Add(BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateStoredError");
					}
					else if (e.Cancelled)
					{
						args.BR.Violations.Add(BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateStoredCanceled");
					}
					else if ((int)e.Result != 0)
					{
						args.BR.Violations.Add(BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateStoredBurnMetaDataError");
					}

					Stored(sender, args);
				}
			}
			finally
			{
				AfterBurn();
			}
		}

		/// <summary>
		/// Burner failures are raised as StoringError, with the exception attached to the args and
		/// its message copied into the violation.
		/// </summary>
		private void BurningManager_Error(object sender, ErrorEventArgs e)
		{

			try
			{
				if (StoringError != null && _packageFileInfo != null)
				{
					if (_target != null)
					{
						_packageFileInfo = new PackageFileInfo(_packageFileInfo.ContainerRootDescription, _target, _packageFileInfo.FileName);
					}

					var args = new BackupLocationErrorEventArgs(_packageFileInfo, e.GetException());

					args.BR.Violations.Add(BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateStoredPackageError", e.GetException().Message);

					StoringError(sender, args);
				}
			}
			finally
			{
				AfterBurn();
			}
		}

		/// <summary>
		/// Ends a store. It forgets the package and unhooks the burner events so that a later Store
		/// does not stack a second set of subscriptions; the null checks only skip needless
		/// assignments.
		/// </summary>
		private void AfterBurn()
		{
			_packageFileInfo = null;

			if (Storing != null)
			{
				Storing = null;
			}
			if (Stored != null)
			{
				Stored = null;
			}
			if (BurningManager.Burning != null)
			{
				BurningManager.Burning.BurningProgress -= BurningManager_Burning;
				BurningManager.Burning.Burned -= BurningManager_Burned;
				BurningManager.Burning.ActionError -= BurningManager_Error;
			}
		}

		#endregion	
	}
}
