/*
 * Records one installation of an update for a given application: its state, the installer name,
 * the date, whether it ran automatically, the service revision and any error messages.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Lanlavik.Data;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    [DataContract]
    public class TargetedInstallation
    {
        [DataMember]
        public ApplicationDescription Application { get; set; }

        /// <summary>
        /// The field, not the ErrorLogs property, carries [DataMember]. DataContractSerializer runs
        /// no initialisers, so after reading data that lacks this member the list is null.
        /// </summary>
        [DataMember]
        private Collection<string> _errorLogs = new Collection<string>();

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Membre d'une sérialisation")]
        public Collection<string> ErrorLogs { get { return _errorLogs; } set { _errorLogs = value; } }
        [DataMember]
        public InstallationState State { get; set; }
        [DataMember]
        public string NameOfInstaller { get; set; }
        [DataMember]
        public DateTime? InstallationDate { get; set; }

        /// <summary>
        /// A vrai si l'installation est réalisée automatiquement
        /// </summary>
        [DataMember]
        public bool IsInstalledAutomatically { get; set; }

        /// <summary>
        /// Revision du client / service impactée par l'installation. 
        /// </summary>
        [DataMember]
        public int ServiceRevision { get; set; }
    }
}
