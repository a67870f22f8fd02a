using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using System.Data.SqlClient;
using Lanlavik.Data;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Information to retrieve a installation backup
    /// </summary>
    [DataContract]
    [KnownType("KnownTypes")]
    public class RestoreArgs
    {
        /// <summary>
        /// Created in every constructor and used as the lock object for TransfertActivity, so it
        /// must never be set to null.
        /// </summary>
        private TransfertActivityInfo _transfertActivity;
        /// <summary>
        /// Get a package file info from a package file
        /// </summary>
        [DataMember(Name = "BackupFileInfo")]
        public PackageFileInfo BackupFileInfo { get; set; }

        /// <summary>
        /// Backup folder absolute path
        /// </summary>
        [DataMember(Name = "UploadBackupLocation")]
        public BackupLocation UploadBackupLocation { get; set; }

        /// <summary>
        /// Restore with new domain (restore server), TRUE, restore with current domain (server backup), FALSE
        /// </summary>
        [DataMember(Name = "RestoreNewDomain")]
        public bool RestoreNewDomain { get; internal set; }

        /// <summary>
        /// Info for Resource Manager
        /// </summary>
        [DataMember(Name = "IdProcess")]
        public Guid? IdProcess { get; internal set; }

        /// <summary>
        /// Connection info for current database
        /// </summary>
        [DataMember(Name = "ContextConnection")]
        public ContextConnection ContextConnection { get; private set; }

        /// <summary>
        /// Set new name to data set
        /// </summary>
        [DataMember(Name = "NewDataSetLabel")]
        public string NewDataSetLabel { get; internal set; }

        /// <summary>
        /// Not marked as a data member, so the flag is not serialized and starts false on a new
        /// instance.
        /// </summary>
        public bool TransfertActivity
        {
            get
            {
                // Reads and writes go through a lock on the private holder so that threads sharing
                // these arguments see a consistent flag.
                lock (_transfertActivity)
                {
                    return _transfertActivity.TransfertEnding;
                }
            }
            set
            {
                lock (_transfertActivity)
                {
                    _transfertActivity.TransfertEnding = value;
                }
            }
        }
        /// <summary>
        /// Flag when the restore concerns a employee machine
        /// </summary>
        [DataMember(Name = "IsEmployeeMachine")]
        public bool IsEmployeeMachine { get; set; }
        /// <summary>
        /// Backup indicator of process destination
        /// </summary>
        [DataMember(Name = "UserDestination")]
        public BackupUserDestination UserDestination { get; set; }

        /// <summary>
        /// Create a new instance of the restore arguments
        /// </summary>
        public RestoreArgs()
        {
            this.RestoreNewDomain = false;
            this.BackupFileInfo = null;
            this.UploadBackupLocation = null;
            this.IdProcess = null;
            // ContextConnection starts with empty DataSource and BaseName, which selects the
            // connection-string rule connection until they are filled in.
            this.ContextConnection = new ContextConnection();
            this._transfertActivity = new TransfertActivityInfo();
            this.NewDataSetLabel = null;
            this.IsEmployeeMachine = false;
            this.UserDestination = BackupUserDestination.Server;
        }
        /// <summary>
        /// Same defaults as the parameterless constructor, with only the domain choice overridden.
        /// </summary>
        public RestoreArgs(bool restoreNewDomain): this()
        {
            this.RestoreNewDomain = restoreNewDomain;
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this._transfertActivity = new TransfertActivityInfo();
        }

        #region Miscallaneous
        /// <summary>
        /// Return known types
        /// </summary>
        /// <returns>Types array</returns>
        public static Type[] KnownTypes()
        {
            // Types from another assembly are looked up by name so that this assembly does not
            // need a compile-time reference to it.
            Type bdType = null;
            Type bfiType = null;
            // A lookup failure leaves the types null, so the contract falls back to the base known
            // types instead of failing serialization setup.
            try
            {
                bdType = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupDescription, IP.Data");
                bfiType = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupFileInfo, IP.Data");
            }
            catch (System.Reflection.TargetInvocationException)
            {
            }
            catch (TypeLoadException)
            {
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (System.IO.FileLoadException)
            {
            }

            Type[] types = null;
            // Only the first lookup is tested; if it succeeds and the second does not, a null
            // entry is placed in the array.
            if (bdType == null)
            {
                types = new Type[] { typeof(PackageFileInfo), typeof(BackupLocation) };
            }
            else
            {
                types = new Type[] { typeof(PackageFileInfo), typeof(BackupLocation), bdType, bfiType };
            }
            return types;
        }
        #endregion
    }
    class TransfertActivityInfo
    {
        public bool TransfertEnding { get; set; }
        public TransfertActivityInfo()
        {
            this.TransfertEnding = false;
        }
    }
}
