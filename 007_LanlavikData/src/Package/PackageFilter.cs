using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Filter applied to the description of a package.
    /// </summary>
    [DataContract]
    [KnownType("KnownTypes")]
    public class PackageFilter
    {
        #region Methods

        /// <summary>
        /// Verification de la finesse des filtres
        /// </summary>
        /// <param name="containerRootDescription">Description racine du package.</param>
        /// <returns>Résultat de la vérification.</returns>
        public virtual BusinessResult PassFilter(ContainerRootDescription containerRootDescription)
        {
            // Starts with no errors, so a non-null description always passes at this level.
            BusinessResult businessResultPackageFilter = new BusinessResult();

            if (containerRootDescription == null)
            { 
                // A missing description is reported in the result as a warning kind, never thrown.
                businessResultPackageFilter.AddError(
                    BusinessErrorKinds.BackupServices.BackupFilterWarning,
                    "Backup.Common.PackageFilterExplain_NoDescription");
            }   
           

            return businessResultPackageFilter;
        }

        /// <summary>
        /// Return the type of instances to insert into DataContract.
        /// </summary>
        /// <returns>List of instanciable types.</returns>
        public static Type[] KnownTypes()
        {
            Type backupFilterType = null;
            // The type lives in an assembly that may not be deployed; every load failure is
            // swallowed so serialization still works without it.
            try
            {
                backupFilterType = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupFilter, IP.Data");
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
            catch (System.IO.FileLoadException)
            {
            }

            Type[] containerRootDescriptionTypes = null;
            // Without that assembly only ContainerRootDescription is declared known, and payloads
            // holding the other filter type will not deserialize.
            if (backupFilterType == null)
            {
                containerRootDescriptionTypes = new[] { typeof(ContainerRootDescription) };
            }
            else
            {
                containerRootDescriptionTypes = new[] { typeof(ContainerRootDescription), backupFilterType };
            }

            return containerRootDescriptionTypes;
        }
        #endregion
    }
}
