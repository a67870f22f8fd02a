/*
 * Moves a finished backup package into a destination folder and reports the result through
 * delegates that the caller assigns. Store checks the package and the destination. It then either
 * hands the renamed file to the disc burner in BurningManager and waits for its progress,
 * completion and error events, or moves the file into the destination directory and reports
 * completion at once through the same BurningManager_Burned handler. The two fields hold the store
 * in progress between Store and those callbacks. AfterBurn clears them, drops the Storing and
 * Stored delegates and detaches from the burner, so each Store needs its delegates assigned again.
 */
using System;
using System.Globalization;
using System.IO;

using Lanlavik.ComponentModel;
using Lanlavik.Data.Package;
using Lanlavik.Data.Resources;
using Lanlavik.Data.Process;
using Lanlavik.Data.Internal;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;
using Lanlavik.IO;
using Lanlavik.IO.Imapi;

namespace Lanlavik.Data.Backup
{
	public class BackupLocationManager
	{
		/// <summary>
		/// Non-null only while a store is in progress; StoreInProcessing reads it and AfterBurn
		/// resets it.
		/// </summary>
		private PackageFileInfo _packageFileInfo = null;
		/// <summary>
		/// Destination kept so the completion handlers can rebuild the package info against it.
		/// </summary>
		private BackupLocation _target = null;

		/// <summary>
		/// These are delegate-typed properties rather than events, so a caller assigns them
		/// directly; AfterBurn sets this one and Storing back to null after every store.
		/// </summary>
		public System.EventHandler< BackupLocationStoredEventArgs > Stored
		{
			get;
			set;
		}

		public System.EventHandler< BackupLocationStoringEventArgs > Storing
		{
			get;
			set;
		}

		/// <summary>
		/// Unlike Storing and Stored, AfterBurn leaves this delegate in place.
		/// </summary>
		public System.EventHandler< BackupLocationErrorEventArgs > StoringError
		{
			get;
			set;
		}

		public bool StoreInProcessing
		{
			get
			{
				return _packageFileInfo != null;
			}
		}

		/// <param name="packageFileInfo"></param>
		/// <param name="target"></param>
		public void Store( PackageFileInfo packageFileInfo, BackupLocation target )
		{
			// Stores without asking the burner to verify the written medium.
			Store( packageFileInfo, target, false );  
		} 
		
		/// <param name="packageFileInfo"></param>
		/// <param name="target"></param>
		/// <param name="verifyMedium"></param>
		public void Store( PackageFileInfo packageFileInfo, BackupLocation target, bool verifyMedium )
		{
			if ( packageFileInfo == null || packageFileInfo.Location == null )
				throw new BackupLocationException( "The source's location is void." );
			if ( packageFileInfo.ContainerRootDescription == null )
				throw new BackupLocationException( "The backup's description is void." );

			_packageFileInfo = packageFileInfo;
			_target = target;
			
			BackupLocationDescriptionPath container = packageFileInfo.Location.LocationDescription as BackupLocationDescriptionPath;
			if ( container == null )
				throw new BackupLocationException( packageFileInfo.Location, "The source's description of location is void or unavailable.");
			
			if ( target == null )
				throw new BackupLocationException( "The destination's location is void." );
			BackupLocationDescriptionPath description = target.LocationDescription as BackupLocationDescriptionPath;
			if ( description == null )
				throw new BackupLocationException( target, "The destination's description of location is void or unavailable.");

			string path = description.Path;

			// This root is used both to ask whether the destination is a burnable drive and as the
			// drive passed to BurnOn; for D:\Backups\Daily it is D:\, and a relative path gives an
			// empty root.
			string pathRoot = System.IO.Path.GetPathRoot( path );

			// The caller's object is pointed at the destination before any file is moved, and it
			// stays that way even if the move fails.
			packageFileInfo.Location = target;
			try
			{
				// Burn branch: the file is renamed to its final name in its current directory and
				// queued on the burner, and completion comes back later through the handlers
				// subscribed here; for C:\tmp\x.pkg and final name B.bak the queued file is
				// C:\tmp\B.bak.
				if ( BurningManager.Burning != null && 
					 BurningManager.Burning.IsBurnableMedia( pathRoot ) )
				{
					string fileName = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( packageFileInfo.FileName ), packageFileInfo.ContainerRootDescription.FinalName );
					File.Move( packageFileInfo.FileName, fileName );

					BurningManager.Burning.AddFile( fileName );
					// Handlers are attached for this store only; AfterBurn detaches them once
					// Burned or ActionError has been handled.
					BurningManager.Burning.BurningProgress += new EventHandler<System.ComponentModel.ProgressChangedEventArgs>( BurningManager_Burning );
					BurningManager.Burning.Burned += new EventHandler<System.ComponentModel.RunWorkerCompletedEventArgs>( BurningManager_Burned );
					BurningManager.Burning.ActionError += new EventHandler<System.IO.ErrorEventArgs>( BurningManager_Error );
					
					packageFileInfo.FileName = fileName;

					// The upper-cased root names the drive to burn, so d:\ becomes D:\;
					// verifyMedium is passed through unchanged.
					BurningManager.Burning.BurnOn( pathRoot.ToUpperInvariant(), verifyMedium );
				}
				else
				{
					// Folder branch: the destination directory is created when missing, and the
					// file is moved straight into it under its final name.
					if ( !Directory.Exists( path ) )
						Directory.CreateDirectory( path );

					string fileName = System.IO.Path.Combine( path, packageFileInfo.ContainerRootDescription.FinalName );
					File.Move( packageFileInfo.FileName, fileName );

					packageFileInfo.FileName = fileName;

					// Completion is reported synchronously through the burner's completion
					// handler, with Result 0 on success or Result -1 with a PackageException when
					// the moved file cannot be found; that handler turns the exception into a
					// stored-package violation.
					if ( File.Exists( fileName ) )
						BurningManager_Burned( this, new System.ComponentModel.RunWorkerCompletedEventArgs( 0, null, false ) );
					else
						BurningManager_Burned( this, new System.ComponentModel.RunWorkerCompletedEventArgs( -1, new PackageException(FrameworkResources.Instance.GetStringByLanguage( "Backup.ServerErrors.GenerateStoredFileError", CultureInfo.CurrentUICulture ) ), false ) );
				}
			}
			catch ( UnauthorizedAccessException ex )
			{
				// Access and I/O failures from the move, the directory creation or the burner
				// calls are traced and rethrown wrapped in BackupLocationException.
				Trace.Write( ex, TraceLevel.Error, ExceptionUserImpact.None );
				throw new BackupLocationException( "Storing was failed", ex );
			}
			catch ( System.IO.IOException ex )
			{
				Trace.Write( ex, TraceLevel.Error, ExceptionUserImpact.None );
				throw new BackupLocationException( "Storing was failed", ex );
			}
		}

		/// <param name="packageFileInfo"></param>
		/// <param name="target"></param>
		public void Load( PackageFileInfo packageFileInfo, BackupLocation target )
		{
			// Uses Store's argument checks: the source needs a location and the destination's
			// description must be a BackupLocationDescriptionPath, otherwise
			// BackupLocationException is thrown.
			if ( packageFileInfo == null || packageFileInfo.Location == null )
				throw new BackupLocationException( "The source's location is void." );
			if ( target == null )
				throw new BackupLocationException( "The destination's location is void." );
			BackupLocationDescriptionPath container = target.LocationDescription as BackupLocationDescriptionPath;
			if ( container == null )
				throw new BackupLocationException( target, "The destination's description of location is void or unavailable.");
		}

		private void BurningManager_Burning( object sender, System.ComponentModel.ProgressChangedEventArgs e )
		{
			// Progress is forwarded only when the burner's user state is BurnData, someone listens
			// and a store is running; the percentage becomes a 0 to 1 rate, so 45 gives 0.45, and
			// the step fields are left null.
			BurnData burnData = e.UserState as BurnData;
			if ( burnData != null && 
				 this.Storing != null &&
				 _packageFileInfo != null )
			{
				BackupLocationStoringEventArgs eventArgs = new BackupLocationStoringEventArgs( _packageFileInfo, e.ProgressPercentage, e.UserState );
				eventArgs.ProcessStatus = new ProcessStatus() { IdProcess = _packageFileInfo.ContainerRootDescription.Id.Value };
				eventArgs.ProcessStatus.StepStart = null;
				eventArgs.ProcessStatus.StepEnd = null;
				eventArgs.ProcessStatus.StepCur = null;
				eventArgs.ProcessStatus.Rate = e.ProgressPercentage / 100.0;
				eventArgs.ProcessStatus.State = WorkStateProcessus.InProcessing;
				eventArgs.ProcessStatus.Details = FrameworkResources.Instance.GetStringByLanguage( "Backup.Common.ProcessDetailsBurn_Rate100", CultureInfo.CurrentUICulture, e.ProgressPercentage );
				this.Storing( sender, eventArgs );
			}
		}

		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BurningManager_Burned( object sender, System.ComponentModel.RunWorkerCompletedEventArgs e )
		{
			try
			{
				if ( this.Stored != null &&
					 _packageFileInfo != null )
				{
					// A fresh PackageFileInfo is built from the description, the stored
					// destination and the final file name, and it replaces the field for the
					// event.
					if ( _target != null )
						_packageFileInfo = new PackageFileInfo( _packageFileInfo.ContainerRootDescription, _target, _packageFileInfo.FileName );
					BackupLocationStoredEventArgs eventArgs = new BackupLocationStoredEventArgs( _packageFileInfo );
					// Checks run from most to least specific and add at most one violation: a
					// PackageException passes its message, then any other error, a cancellation,
					// and finally a non-zero Result. Result is read last because
					// RunWorkerCompletedEventArgs.Result throws when Error is set or the work was
					// cancelled.
					if( e.Error as PackageException != null )
						eventArgs.BR.Violations.Add( BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Persistent, 
																				"Backup.ServerErrors.GenerateStoredPackageError", e.Error.Message );
					else if( e.Error != null )
						eventArgs.BR.Violations.Add(BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Persistent, "Backup.ServerErrors.GenerateStoredError" );
					else if( e.Cancelled )
						eventArgs.BR.Violations.Add(BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Persistent, "Backup.ServerErrors.GenerateStoredCanceled" );
					else if( (int)e.Result != 0)
						eventArgs.BR.Violations.Add(BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Persistent, "Backup.ServerErrors.GenerateStoredBurnMetaDataError" );
					this.Stored( sender, eventArgs );						 
				}
			}
			finally
			{
				// Runs in a finally block, so the store state is cleared even when no one listens
				// or a listener throws.
				AfterBurn();
			}
		}
		
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BurningManager_Error( object sender, System.IO.ErrorEventArgs e )
		{
			try
			{
				// Reports the burner's exception as a stored-package violation carrying its
				// message, then clears state the same way as a completed burn.
				if ( this.StoringError != null &&
					 _packageFileInfo != null )
				{
					if ( _target != null )
						_packageFileInfo = new PackageFileInfo( _packageFileInfo.ContainerRootDescription, _target, _packageFileInfo.FileName );
					BackupLocationErrorEventArgs eventArgs = new BackupLocationErrorEventArgs(  _packageFileInfo, e.GetException() );
					eventArgs.BR.Violations.Add( BusinessErrorKinds.BackupServices.BackupStoredError, BusinessViolationLevel.Error, ResourceTypes.Persistent, 
																				"Backup.ServerErrors.GenerateStoredPackageError", e.GetException().Message );
					this.StoringError( sender, eventArgs );						 
				}
			}
			finally
			{
				AfterBurn();
			}
		}

		private void AfterBurn()
		{
			// Clearing the field makes StoreInProcessing false again.
			_packageFileInfo = null;
			// Listeners registered for this store are dropped, so a later Store needs them
			// assigned again.
			if ( this.Storing != null )
				this.Storing = null;
			if ( this.Stored != null )
				this.Stored = null;
			if ( BurningManager.Burning != null )
			{
				// Removing with new delegate instances works because delegates for the same method
				// on the same object compare equal; removing a handler that was never added, as
				// after the folder branch, changes nothing.
				BurningManager.Burning.BurningProgress -= new EventHandler<System.ComponentModel.ProgressChangedEventArgs>( BurningManager_Burning );
				BurningManager.Burning.Burned -= new EventHandler<System.ComponentModel.RunWorkerCompletedEventArgs>( BurningManager_Burned );
				BurningManager.Burning.ActionError -= new EventHandler<System.IO.ErrorEventArgs>( BurningManager_Error );
			}
		}
	}
}
