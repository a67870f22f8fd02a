/*
 * Carries the arguments of a backup generation (GenerateArgs) and of a restore (RestoreArgs) as
 * data contracts, with their defaults set by the constructors. Each class names its static
 * KnownTypes method in KnownType, and the serializer calls it to learn which extra types may
 * appear in the members. That method tries to load a description type from another assembly by
 * name and falls back to the local types when this fails. RestoreArgs also keeps a transfer flag
 * behind a lock on a private holder object, which its deserialization callback recreates because
 * the serializer does not run constructors.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using Lanlavik.Data.Package;

namespace Lanlavik.Data.Backup
{
	/// <summary>
	/// Only members marked DataMember are serialized, under the fixed names given, so renaming a
	/// property does not change the serialized form.
	/// </summary>
	[DataContract]
    [KnownType("KnownTypes")]
    public class GenerateArgs
    {
        [DataMember(Name = "ContainerRootDescription")]
        public ContainerRootDescription ContainerRootDescription
        {
            get; 
            // The setter is internal, so callers outside this assembly can read the root
            // description but not replace it; the constructor leaves it null until it is assigned.
            internal set; 
        }

        [DataMember(Name = "LocationToStoreBackup")]
        public BackupLocation LocationToStoreBackup
        {
            get;
            internal set;
        }

        [DataMember(Name = "ReplaceOldBackup")]
        public bool ReplaceOldBackup
        {
            get; 
            set; 
        }

        [DataMember(Name = "VerifyMedium")]
        public bool VerifyMedium
        {
            get; 
            set; 
        }
        

        /// <summary>
        /// This property has no DataMember, so it is never serialized: a deserialized instance
        /// holds false here, whatever the sender had set.
        /// </summary>
        public bool TransfertActivity
        {
            get;
            set;
        }

        [DataMember(Name = "IsEmployeeMachine")]
        public bool IsEmployeeMachine
        {
            get;
            set;
        }

        [DataMember(Name = "UserDestination")]
        public BackupUserDestination UserDestination
        {
            get;
            set;
        }

        /// <summary>
        /// Default constructor
        /// Replace the old backup 
        /// No verification of disk or usb key
        /// No decompression activity transfert
        /// The backup for the client user
        /// </summary>
        public GenerateArgs()
        {
            ContainerRootDescription = null;
            ReplaceOldBackup = true;
            VerifyMedium = false;
            TransfertActivity = false;
            IsEmployeeMachine = false;
            UserDestination = BackupUserDestination.Client;
        }
	
		/// <summary>
		/// Resolves the extra types when called. Type.GetType returns null for an unknown type, and
		/// the catch blocks turn assembly loading failures into that same null, so the result is
		/// either the two local types or those two plus the loaded description type.
		/// </summary>
		public static Type[] KnownTypes()
        {
           Type backupDescriptionType = null;
            try
            {
                backupDescriptionType = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupDescription, IP.Data");

            }
            catch (System.Reflection.TargetInvocationException) { }
            catch (TypeLoadException) { }
            catch (FileNotFoundException) { }
            catch (FileLoadException) { }

            Type[] knownTypes = null;

            if (backupDescriptionType == null)
            {
                knownTypes = new[] 
                { 
                    typeof(ContainerRootDescription),
                    typeof(BackupLocation)
                };
            }
            else
            {
                knownTypes = new[] 
                { 
                    typeof(ContainerRootDescription),
                    typeof(BackupLocation),
                    backupDescriptionType
                };
            }

            return knownTypes;
        }
       
    }

	[DataContract]
    [KnownType("KnownTypes")]
    public class RestoreArgs
    {
        [DataMember(Name = "BackupFileInfo")]
       public PackageFileInfo BackupFileInfo
        {
            get; 
            set; 
        }

        [DataMember(Name = "UploadBackupLocation")]
        public BackupLocation UploadBackupLocation
        {
            get;
            set;
        }

        [DataMember(Name = "RestoreNewDomain")]
        public bool RestoreNewDomain
        {
            get;
            internal set;
        }

        [DataMember(Name = "IdProcess")]
        public Guid? IdProcess
        {
            get;
            internal set;
        }

        /// <summary>
        /// The setter is private, so only the constructor, which creates a fresh instance, or
        /// deserialization assigns it; after construction it is not null.
        /// </summary>
        [DataMember(Name = "ContextConnection")]
        public ContextConnection ContextConnection
        {
            get;
            private set;
        }

        [DataMember(Name = "NewDataSetLabel")]
        public string NewDataSetLabel
        {
            get;
            internal set;
        }

        /// <summary>
        /// True : Transfert end
        /// False : Transfert in process
        /// </summary>
        public bool TransfertActivity
        {
            get
            {
                // Locks on the holder object itself so that reads and writes from different
                // threads see a consistent value; this needs _transfertActivity to be non-null,
                // since lock on null throws.
                lock (_transfertActivity)
                {
                    return _transfertActivity.TransfertEnding;
                }
            }
            set
            {
                lock(_transfertActivity)
                {
                    _transfertActivity.TransfertEnding = value;
                }
            }
        }

        TransfertActivityInfo _transfertActivity;

        /// <summary>
        /// The serializer does not run the constructor, so without this callback _transfertActivity
        /// would be null after deserialization and TransfertActivity would throw; the flag starts
        /// again at false.
        /// </summary>
        [OnDeserializing]
        private void InitTransfertActivity(StreamingContext context)
        {
            _transfertActivity = new TransfertActivityInfo();
        }

        [DataMember(Name = "IsEmployeeMachine")]
        public bool IsEmployeeMachine
        {
            get;
            set;
        }

        [DataMember(Name = "UserDestination")]
        public BackupUserDestination UserDestination
        {
            get;
            set;
        }

        public RestoreArgs()
        {
            RestoreNewDomain = false;
            this.BackupFileInfo = null;
            UploadBackupLocation = null;
            IdProcess = null;
            this.ContextConnection = new ContextConnection();
            _transfertActivity = new TransfertActivityInfo();
            NewDataSetLabel = null;
            IsEmployeeMachine = false;
            UserDestination = BackupUserDestination.Client;
        }

        /// <summary>
        /// Runs the default constructor first, so all other defaults apply and only
        /// RestoreNewDomain is overridden.
        /// </summary>
        public RestoreArgs(bool restoreNewDomain):this()
        {
            RestoreNewDomain = restoreNewDomain;
        }
       
        /// <summary>
        /// Follows the same pattern as GenerateArgs.KnownTypes but also tries to load the file info
        /// type; only the description type decides which array is returned.
        /// </summary>
        public static Type[] KnownTypes()
        {
            Type backupDescriptionType = null;
            Type backupInfoType = null;

            try
            {
                backupDescriptionType = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupDescription, IP.Data");
                backupInfoType = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupFileInfo, IP.Data");

            }
            catch (System.Reflection.TargetInvocationException) { }
            catch (TypeLoadException) { }
            catch (FileNotFoundException) { }
            catch (FileLoadException) { }

            Type[] knownTypes = null;

            if (backupDescriptionType == null)
            {
                knownTypes = new[] 
                { 
                    typeof(PackageFileInfo),
                    typeof(BackupLocation)
                };
            }
            else
            {
                knownTypes = new[] 
                { 
                    typeof(PackageFileInfo),
                    typeof(BackupLocation),
                    backupDescriptionType,
                    backupInfoType
                };
            }

            return knownTypes;
        }
    }

    /// <summary>
    /// Mutable holder for the transfer flag; RestoreArgs uses the same instance both as storage and
    /// as its lock object.
    /// </summary>
    internal class TransfertActivityInfo
    {
        public bool TransfertEnding
        {
            get;set;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public TransfertActivityInfo()
        {
            TransfertEnding = false;
        }
    }
}
