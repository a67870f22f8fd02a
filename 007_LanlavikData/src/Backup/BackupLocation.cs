using System;
using System.Runtime.Serialization;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Représente la localisation de fichier de sauvegarde
    /// </summary>
    [DataContract()]
    [KnownType(typeof(BackupLocationKind))]
    [KnownType(typeof(BackupLocationDescriptionBase))]
    [KnownType(typeof(BackupLocationDescriptionPath))]
    [KnownType(typeof(BackupLocationDescriptionWeb))]
    public class BackupLocation
    {
        /// <summary>
        /// Id du fichier de sauvegarde
        /// </summary>
        [DataMember(Name = "Id")]
        private Guid _id;

        /// <summary>
        /// Type de localisation du fichier
        /// </summary>
        [DataMember(Name = "Kind")]
        private readonly BackupLocationKind _locationKind;

        /// <summary>
        /// Description de la localisation du fichier
        /// </summary>
        [DataMember(Name = "Description")]
        private readonly BackupLocationDescriptionBase _locationDescription;

        /// <summary>
        /// Id du fichier de sauvegarde
        /// important pour la gestion du cache des résultats de la classe BackupProvider
        /// </summary>
        [Key(KeyUsage.Technical)]
        public Guid Id { get { return _id; } }

        /// <summary>
        /// Type de localisation du fichier
        /// </summary>
        public BackupLocationKind LocationKind { get { return _locationKind; } }

        /// <summary>
        /// Description de la localisation du fichier
        /// </summary>
        public BackupLocationDescriptionBase LocationDescription { get { return _locationDescription; } }

        /// <summary>
        /// propriété technique utilisé par la couche générique de cache des résultats de la classe BackupProvider
        /// </summary>
        [Key(KeyUsage.Business)]
        public String KeyForCache { get { return LocationDescription.Label; } }

        /// <summary>
        /// Indique si la localisation du fichier est toujours disponible (par exemple pour des fichiers en dyn server qui ne serai plus dispo)
        /// </summary>
        public Boolean IsAvailable
        {
            // A missing description counts as unavailable; otherwise the subclass decides.
            get
            {
                if (LocationDescription == null)
                    return false;
                return LocationDescription.IsAvailable();
            }
        }

        /// <summary>
        /// Contrôle si la localisation du fichier a les propriétés requises
        /// </summary>
        public void Control(BusinessResult br)
        {
            // All checks add to br rather than stop, so one call can report a missing description
            // and a kind mismatch together.
            if (LocationDescription == null)
            {
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", new object[] { "'BackupLocation.LocationDescription' is void" });
            }
            else
            {
                if (!LocationDescription.IsAvailable())
                {
                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", new object[] { "'BackupLocation.LocationDescription' isn't available" });
                }
            }
            switch (LocationKind)
            {
                // Local and Server both require a path description. A null description fails these
                // type tests as well, so it is reported twice.
                case BackupLocationKind.Local:
                case BackupLocationKind.Server:
                    {
                        if (!(LocationDescription is BackupLocationDescriptionPath))
                        {
                            br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", new object[] { "'BackupLocation.LocationDescription' is not a 'Path'" });
                        }
                        break;
                    }
                case BackupLocationKind.Web:
                    {
                        if (!(LocationDescription is BackupLocationDescriptionWeb))
                        {
                            br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", new object[] { "'BackupLocation.LocationDescription' is not an 'URL'" });
                        }
                        break;
                    }
                // Values outside the three known kinds, such as a cast integer, are reported as
                // unknown.
                default:
                    {
                        br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.GenerateArgsError", new object[] { "'BackupLocation.LocationKind' is unknown" });
                        break;
                    }
            }
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="id">Id du fichier de sauvegarde</param>
        /// <param name="locationKind">Type de localisation</param>
        /// <param name="locationDescription">Description de la localisation du fichier</param>
        public BackupLocation(Guid id, BackupLocationKind locationKind, BackupLocationDescriptionBase locationDescription)
        {
            _id = id;
            _locationKind = locationKind;
            _locationDescription = locationDescription;
        }
    }
}
