/*
 * One update the updater tracks: its download description, the package it delivers, the stage its
 * download has reached, and its installation per application. Json.NET honours the data-contract
 * attributes, so only the [DataMember] properties go into the JSON that
 * CompleteUpdateStatesDescriptor writes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Lanlavik.Data.Deployment;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    [DataContract]
    [DebuggerDisplay("{GetType().Name} : {PackageUpdateDescription.PackageDescription.PackageDataType} - {PackageUpdateDescription.PackageDescription.Title}}")]
    public class ControllableUpdateDescription
    {
        private UpdateDescription _downloadDescription;

        private PackageUpdate _packageUpdateDescription;

        /// <summary>
        /// New entries start as Downloading. Json.NET runs the parameterless constructor, so this
        /// default also holds when the stored JSON has no DownloadState.
        /// </summary>
        private DownloadState _downloadState = DownloadState.Downloading;
        
        /// <summary>
        /// Starts empty so callers can add installations without a null check.
        /// </summary>
        private List<TargetedInstallation> _installations = new List<TargetedInstallation>();

        public ControllableUpdateDescription()
        {
        }

        [DataMember]
        public UpdateDescription DownloadDescription { get { return _downloadDescription; } set { _downloadDescription = value; } }

        [DataMember]
        public PackageUpdate PackageUpdateDescription { get { return _packageUpdateDescription; } set { _packageUpdateDescription = value; } }

        [DataMember]
        public DownloadState DownloadState { get { return _downloadState; } set { _downloadState = value; } }

        [DataMember]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Membre d'une sérialisation")]
        public List<TargetedInstallation> Installations { get { return _installations; } set { _installations = value; } }
    }
}
