/*
 * Copies update-package, deployment-provider and execution descriptions back and forth between the
 * D types used inside the service and the Ext ...V1 types handed to outside callers, so callers
 * need no reference to the service implementation assembly. Each conversion is an extension method
 * that returns null for a null source. Otherwise it builds a new object field by field, casting
 * enums to and from int at the boundary. Setup descriptions and provider infos recurse into their
 * nested package lists and linked applications. The package-update pair reuses the
 * setup-description and execution-info converters for its members, while AddError accumulates
 * error text on a business result.
 */
using Lanlavik.Data;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using D = Lanlavik.Data.Deployment;
using Ext = Lanlavik.Deployment;

namespace Lanlavik.UpdaterService.UpdateManager
{
    /// <summary>
    /// Classe utilisée pour convertir les données possiblement appelées depuis 
    /// l'extérieur du service. Permet d'éviter les dépendances avec l'assembly portant
    /// le code de notre implémentation service pour les acteurs extérieurs.
    /// </summary>
    public static class DeploymentConverter
    {
        /// <summary>
        /// ErrorId is overwritten by the latest code, but messages accumulate: adding "A" with id 1
        /// and then "B" with id 2 leaves ErrorId at 2 and ErrorMessage as "A", a newline, then "B";
        /// only a null message is replaced outright.
        /// </summary>
        internal static void AddError<T>(this SimpleBusinessResult<T> br, int errorId, string message)
        {
            br.ErrorId = errorId;
            br.ErrorMessage = br.ErrorMessage == null ? message : br.ErrorMessage + System.Environment.NewLine + message;
        }

        /// <summary>
        /// Obtient la structure correspondante en interne au service pour décrire un package de mise à jour.
        /// </summary>
        /// <param name="description">Description côté extérieur du service.</param>
        /// <returns>Description interne au service.</returns>
        public static D.SetupDescription GetSetupDescription(this Ext.SetupDescriptionV1 description)
        {
            // Returning null for a null source also lets the recursive calls below turn a null
            // child entry into a null entry in the target list.
            if (description == null)
                return null;
            // The Ext side holds enum fields as int, so each cast relies on both sides sharing the
            // same numeric values; an int with no named member is still cast without error, as C#
            // allows.
            D.SetupDescription setupDescription = new D.SetupDescription
            {
                FullSetup = description.FullSetup,
                Id = description.Id,
                Information = description.Information,
                Title = description.Title,
                PackageDataType = (D.SetupPackageType)description.PackageDataType,
                Platform = (Platform.OSPlatformEnum)description.Platform,
                UpdateType = (D.SetupUpdateLevel)description.UpdateType,
                ValidityMaxDate = description.ValidityMaxDate,
                ValidityMinDate = description.ValidityMinDate,
                Version = description.Version,
                VersionMax = description.VersionMax,
                VersionMin = description.VersionMin,
                IsGenerated = description.IsGenerated
            };
            // OSVersions is enumerated with no null check, so the source list must be set; items
            // are added to the list the new object already holds.
            foreach (string item in description.OSVersions)
            {
                setupDescription.OSVersions.Add(item);
            }
            // Nested packages may be absent, unlike OSVersions; each one is converted by a
            // recursive call, so a tree of packages is copied to any depth.
            if (description.PackagesDescriptions != null)
            {
                foreach (Ext.SetupDescriptionV1 item in description.PackagesDescriptions)
                {
                    setupDescription.PackagesDescriptions.Add(item.GetSetupDescription());
                }
            }
            return setupDescription;
        }

        /// <summary>
        /// Obtient la structure correspondante en externe du service pour décrire un package de mise à jour.
        /// </summary>
        /// <param name="description">Description interne au service.</param>
        /// <returns>Description côté extérieur du service.</returns>
        public static Ext.SetupDescriptionV1 GetExternalSetupDescription(this D.SetupDescription description)
        {
            if (description == null)
                return null;
            // Mirror of GetSetupDescription; enum values are widened to int here and Id is taken
            // through its Value member.
            Ext.SetupDescriptionV1 setupDescription = new Ext.SetupDescriptionV1
            {
                FullSetup = description.FullSetup,
                Id = description.Id.Value,
                Information = description.Information,
                Title = description.Title,
                PackageDataType = (int)description.PackageDataType,
                Platform = (int)description.Platform,
                UpdateType = (int)description.UpdateType,
                ValidityMaxDate = description.ValidityMaxDate,
                ValidityMinDate = description.ValidityMinDate,
                Version = description.Version,
                VersionMax = description.VersionMax,
                VersionMin = description.VersionMin,
                IsGenerated = description.IsGenerated
            };
            // The source OSVersions list must be non-null, as in the inward conversion.
            foreach (string item in description.OSVersions)
            {
                setupDescription.OSVersions.Add(item);
            }
            // PackagesDescriptions is enumerated here without the null check used in
            // GetSetupDescription, so the internal list must be set; children are converted
            // recursively.
            foreach (D.SetupDescription item in description.PackagesDescriptions)
            {
                setupDescription.PackagesDescriptions.Add(item.GetExternalSetupDescription());
            }
            return setupDescription;
        }

        /// <summary>
        /// Obtient la structure correspondante en interne au service pour décrire un déploiement provider.
        /// </summary>
        /// <param name="infos">Structure extérieure décrivant un déploiement provider.</param>
        /// <returns>Structure interne.</returns>
        public static D.DeploymentProviderInfos GetDeploymentProviderInfos(this Ext.DeploymentProviderInfosV1 infos)
        {
            // Only the outer object may be null; ApplicationInfos, SetupInfos and
            // SetupInfos.OSMachine are dereferenced without checks and must all be set on the
            // source.
            if (infos == null)
                return null;
            // ApplicationName is given to the constructor and set again in the initializer, so the
            // property ends up holding the source name whatever the constructor does with it. The
            // SetupInfos arguments are positional, so their order must follow the constructor's
            // parameter list; neighbours of the same type could be swapped and still compile.
            D.DeploymentProviderInfos deploymentInfos = new D.DeploymentProviderInfos
            {
                ApplicationInfos = new ApplicationDescription(infos.ApplicationInfos.ApplicationName, infos.ApplicationInfos.ApplicationPath)
                {
                    ApplicationName = infos.ApplicationInfos.ApplicationName,
                    Version = infos.ApplicationInfos.Version,
                    SetupApplicationName = infos.ApplicationInfos.SetupApplicationName,
                    CurrentBaseVersion = infos.ApplicationInfos.CurrentBaseVersion,
                    SetupCulture = infos.ApplicationInfos.SetupCulture,
                    IsHosted = infos.ApplicationInfos.IsHosted,
                    PatchApplicationName = infos.ApplicationInfos.PatchApplicationName
                },
                SetupInfos = new D.SetupInfos(
                        infos.SetupInfos.ClientLayer,
                        infos.SetupInfos.ServiceLayer,
                        infos.SetupInfos.DatabaseLayer,
                        infos.SetupInfos.ClientLayerRevision,
                        infos.SetupInfos.ServiceLayerRevision,
                        infos.SetupInfos.ClientLastCompatibilityBreakingServicesRevision,
                        infos.SetupInfos.ServiceLastCompatibilityBreakingServicesRevision,
                        infos.SetupInfos.ServerServicesRevision,
                        infos.SetupInfos.ServerLastCompatibilityBreakingServicesRevision,
                        infos.SetupInfos.ModeleId,
                        new D.OSInformation
                        {
                            NumVersion = infos.SetupInfos.OSMachine.NumVersion,
                            Platform = (Platform.OSPlatformEnum)infos.SetupInfos.OSMachine.Platform,
                            ServicePack = infos.SetupInfos.OSMachine.ServicePack,
                            IsServerOS = infos.SetupInfos.OSMachine.IsServerOS
                        },
                        infos.SetupInfos.LocalConnectionTest,
                        infos.SetupInfos.IsUsingRemoteServices
                    )
            };
            // IsNotNullOrEmpty lets a missing or empty map be skipped; entries are copied one by
            // one into the map owned by the new object instead of sharing the source map.
            if (infos.SetupInfos.LinkedApplications.IsNotNullOrEmpty())
            {
                foreach (KeyValuePair<string, string> item in infos.SetupInfos.LinkedApplications)
                {
                    deploymentInfos.SetupInfos.LinkedApplications.Add(item.Key, item.Value);
                }
            }
            // Each linked application carries full provider infos of its own, converted
            // recursively, so a chain of linked applications is copied until an entry has none.
            if (infos.SetupInfos.LinkedApplicationsInfos.IsNotNullOrEmpty())
            {
                foreach (Ext.DeploymentProviderInfosV1 item in infos.SetupInfos.LinkedApplicationsInfos)
                {
                    deploymentInfos.SetupInfos.LinkedApplicationsInfos.Add(item.GetDeploymentProviderInfos());
                }
            }
            return deploymentInfos;
        }

        /// <summary>
        /// Obtient la structure correspondante en externe du service pour décrire un déploiement provider.
        /// </summary>
        /// <param name="infos">Structure interne décrivant un déploiement provider.</param>
        /// <returns>Structure externe.</returns>
        public static Ext.DeploymentProviderInfosV1 GetExternalDeploymentProviderInfos(this D.DeploymentProviderInfos infos)
        {
            // Mirror of GetDeploymentProviderInfos, with the same requirement that
            // ApplicationInfos, SetupInfos and OSMachine be set.
            if (infos == null)
                return null;
            // Unlike the inward conversion, ApplicationName is only passed to the Ext constructor
            // and not assigned again; OSMachine.Platform is widened to int.
            Ext.DeploymentProviderInfosV1 deploymentInfos = new Ext.DeploymentProviderInfosV1
            {
                ApplicationInfos = new Ext.ApplicationDescriptionV1(infos.ApplicationInfos.ApplicationName, infos.ApplicationInfos.ApplicationPath)
                {
                    Version = infos.ApplicationInfos.Version,
                    SetupApplicationName = infos.ApplicationInfos.SetupApplicationName,
                    CurrentBaseVersion = infos.ApplicationInfos.CurrentBaseVersion,
                    SetupCulture = infos.ApplicationInfos.SetupCulture,
                    IsHosted = infos.ApplicationInfos.IsHosted,
                    PatchApplicationName = infos.ApplicationInfos.PatchApplicationName
                },
                SetupInfos = new Ext.SetupInfosV1(
                        infos.SetupInfos.ClientLayer,
                        infos.SetupInfos.ServiceLayer,
                        infos.SetupInfos.DatabaseLayer,
                        infos.SetupInfos.ClientLayerRevision,
                        infos.SetupInfos.ServiceLayerRevision,
                        infos.SetupInfos.ClientLastCompatibilityBreakingServicesRevision,
                        infos.SetupInfos.ServiceLastCompatibilityBreakingServicesRevision,
                        infos.SetupInfos.ServerServicesRevision,
                        infos.SetupInfos.ServerLastCompatibilityBreakingServicesRevision,
                        infos.SetupInfos.ModeleId,
                        new Ext.OSInformationV1
                        {
                            NumVersion = infos.SetupInfos.OSMachine.NumVersion,
                            Platform = (int)infos.SetupInfos.OSMachine.Platform,
                            ServicePack = infos.SetupInfos.OSMachine.ServicePack,
                            IsServerOS = infos.SetupInfos.OSMachine.IsServerOS
                        },
                        infos.SetupInfos.LocalConnectionTest,
                        infos.SetupInfos.IsUsingRemoteServices
                    )
            };
            // Linked applications are copied entry by entry into the new object's map.
            if (infos.SetupInfos.LinkedApplications.IsNotNullOrEmpty())
            {
                foreach (KeyValuePair<string, string> item in infos.SetupInfos.LinkedApplications)
                {
                    deploymentInfos.SetupInfos.LinkedApplications.Add(item.Key, item.Value);
                }
            }
            // Recursive conversion of linked applications, as in the inward direction.
            if (infos.SetupInfos.LinkedApplicationsInfos.IsNotNullOrEmpty())
            {
                foreach (D.DeploymentProviderInfos item in infos.SetupInfos.LinkedApplicationsInfos)
                {
                    deploymentInfos.SetupInfos.LinkedApplicationsInfos.Add(item.GetExternalDeploymentProviderInfos());
                }
            }
            return deploymentInfos;
        }

        /// <summary>
        /// Obtients les informations d'exécution en externe du service.
        /// </summary>
        /// <param name="executionInfos">Informations d'exécution en externe du service.</param>
        /// <returns>Informations d'exécution interne.</returns>
        public static D.PackageExecutionInfosV1 GetExternalPackageExecutionInfos(this D.PackageExecutionInfos executionInfos)
        {
            // Both types sit under the D alias; the three members are assigned directly, with no
            // nested conversion of ApplicationDescription.
            if (executionInfos == null)
                return null;
            return new D.PackageExecutionInfosV1
            {
                ApplicationDescription = executionInfos.ApplicationDescription,
                CommandLine = executionInfos.CommandLine,
                Version = executionInfos.Version
            };
        }

        /// <summary>
        /// Obtient les informations d'exécution en interne du service.
        /// </summary>
        /// <param name="executionInfos">Informations d'exécution en externe du service.</param>
        /// <returns>Informations d'exécution interne.</returns>
        public static D.PackageExecutionInfos GetPackageExecutionInfos(this D.PackageExecutionInfosV1 executionInfos)
        {
            // Inverse of the method above; the package-update converters use this pair for their
            // ExecutionInfos member.
            if (executionInfos == null)
                return null;
            return new D.PackageExecutionInfos
            {
                ApplicationDescription = executionInfos.ApplicationDescription,
                CommandLine = executionInfos.CommandLine,
                Version = executionInfos.Version
            };
        }

        /// <summary>
        /// Obtient la structure correspondante en externe du service pour décrire un package de mise à jour.
        /// </summary>
        /// <param name="packageUpdate">Description interne au service.</param>
        /// <returns>Description côté extérieur du service.</returns>
        public static Ext.PackageUpdateV1 GetExternalPackageUpdate(this D.PackageUpdate packageUpdate)
        {
            // Null ExecutionInfos or PackageDescription values inside a non-null update pass
            // through as null, because the converters called below return null for null input.
            if (packageUpdate == null)
                return null;

            // Properties is rebuilt as a new dictionary, and a null source map becomes an empty
            // one, so the result never shares its map with the source and never lacks one.
            return new Ext.PackageUpdateV1
            {
                ExecutionInfos = packageUpdate.ExecutionInfos.GetExternalPackageExecutionInfos(),
                PackageDescription = packageUpdate.PackageDescription.GetExternalSetupDescription(),
                IsValid = packageUpdate.IsValid,
                Properties = packageUpdate.Properties != null ? new Dictionary<string, string>(packageUpdate.Properties) : new Dictionary<string, string>()
            };
        }

        /// <summary>
        /// Obtient la structure correspondante en interne pour décrire un package de mise à jour.
        /// </summary>
        /// <param name="packageUpdate">Description externe au service.</param>
        /// <returns>Description interne du service.</returns>
        public static D.PackageUpdate GetPackageUpdate(this Ext.PackageUpdateV1 packageUpdate)
        {
            // Same null handling as GetExternalPackageUpdate in the other direction.
            if (packageUpdate == null)
                return null;

            // As in the outward conversion, Properties is copied into a new dictionary, and null
            // turns into an empty one.
            return new D.PackageUpdate
            {
                ExecutionInfos = packageUpdate.ExecutionInfos.GetPackageExecutionInfos(),
                PackageDescription = packageUpdate.PackageDescription.GetSetupDescription(),
                IsValid = packageUpdate.IsValid,
                Properties = packageUpdate.Properties != null ? new Dictionary<string, string>(packageUpdate.Properties) : new Dictionary<string, string>()
            };
        }

    }
}
