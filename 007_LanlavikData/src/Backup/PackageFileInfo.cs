using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Lanlavik.Data.Package;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Représente les informations d'une sauvegarde
    /// </summary>
    [DataContract()]
    [KnownType("KnownTypes")]
    public class PackageFileInfo
    {
        /// <summary>
        /// La description de la sauvegarde
        /// </summary>
        [DataMember(Name = "Description")]
        private ContainerRootDescription _description;

        /// <summary>
        /// La localisation du fichier de sauvegarde
        /// </summary>
        [DataMember(Name = "Location")]
        private BackupLocation _location;

        /// <summary>
        /// Le nom du fichier de sauvegarde
        /// Information tiré de la localisation du fichier
        /// </summary>
        [DataMember(Name = "FileName")]
        private String _fileName;

        /// <summary>
        /// contient le résultat du filtre pour ce package
        /// null si aucun filtre ou si le résultat a été possitif, sinon contient le motif du filtrage
        /// </summary>
        [DataMember(Name = "FilterResult")]
        private String _filterResult;

        /// <summary>
        /// indique si le package répond à la notion de nouvelle sauvegarde pour les performances
        /// </summary>
        [DataMember(Name = "NeedNewDataSetLabel")]
        private bool _needNewDataSetLabel;

        /// <summary>
        /// GUID de la sauvegarde
        /// </summary>
        [Key]
        public Guid? Id
        {
            // Id is read from and written through the description; with no description the getter
            // returns null and the setter does nothing.
            get
            {
                if (ContainerRootDescription != null)
                {
                    return ContainerRootDescription.Id;
                }
                return null;
            }
            set
            {
                if (ContainerRootDescription != null)
                {
                    ContainerRootDescription.Id = value;
                }
            }
        }

        /// <summary>
        /// La description de la sauvegarde
        /// </summary>
        public ContainerRootDescription ContainerRootDescription
        {
            get { return _description; }
            internal set
            {
                // Goes through a virtual method so subclasses can react when the description
                // changes; the constructors set the field directly and skip it.
                SetDescription(value);
            }
        }

        /// <summary>
        /// La description de la sauvegarde
        /// </summary>
        protected virtual void SetDescription(ContainerRootDescription description)
        {
            _description = description;
        }

        /// <summary>
        /// La localisation du fichier de sauvegarde
        /// </summary>
        public BackupLocation Location
        {
            get { return _location; }
            internal set { _location = value; }
        }

        /// <summary>
        /// Le nom du fichier de sauvegarde
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            internal set { _fileName = value; }
        }

        /// <summary>
        /// contient le résultat du filtre pour ce package
        /// null si aucun filtre ou si le résultat a été possitif, sinon contient le motif du filtrage
        /// </summary>
        public string FilterResult
        {
            get { return _filterResult; }
            internal set { _filterResult = value; }
        }

        /// <summary>
        /// indique si le package répond à la notion de nouvelle sauvegarde pour les performances
        /// </summary>
        public Boolean NeedNewDataSetLabel
        {
            get { return _needNewDataSetLabel; }
            internal set { _needNewDataSetLabel = value; }
        }

        /// <summary>
        /// constructeur par défaut
        /// </summary>
        public PackageFileInfo() : this(null, null) { }

        /// <summary>
        /// constructeur où l'on spécifie la description de la sauvegarde et la localisation du fichier
        /// </summary>
        /// <param name="description">description de la sauvegarde</param>
        /// <param name="location">localisation du fichier de sauvegarde</param>
        public PackageFileInfo(ContainerRootDescription description, BackupLocation location)
        {
            _description = description;
            _location = location;
        }

        /// <summary>
        /// constructeur où l'on spécifie la description de la sauvegarde, la localisation du fichier et son nom
        /// </summary>
        /// <param name="description">description de la sauvegarde</param>
        /// <param name="location">localisation du fichier de sauvegarde</param>
        /// <param name="fileName">nom du fichier de sauvegarde</param>
        public PackageFileInfo(ContainerRootDescription description, BackupLocation location, String fileName)
        {
            _description = description;
            _location = location;
            _fileName = fileName;
        }

        /// <summary>
        /// Liste des types connus pouvant être renseigné par l'attribut KnownType de la classe
        /// </summary>
        public static Type[] KnownTypes()
        {
            // Looks up an optional type by name so serialization can include it when its assembly
            // is present. A missing or failing assembly is swallowed and only the two base types
            // are returned.
            Type type = null;
            try
            {
                // Type.GetType without throwOnError returns null for an unknown type, but loading
                // the assembly can still throw the exceptions caught below.
                type = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupDescription, IP.Data");
            }
            catch (TargetInvocationException)
            {
            }
            catch (TypeLoadException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            catch (FileLoadException)
            {
            }
            Type[] ret = null;
            if (type == null)
            {
                ret = new Type[] { 
                    typeof(ContainerRootDescription),
                    typeof(BackupLocation)
                };
            }
            else
            {
                ret = new Type[] { 
                    typeof(ContainerRootDescription),
                    typeof(BackupLocation),
                    type
                };
            }
            return ret;
        }
    }
}
