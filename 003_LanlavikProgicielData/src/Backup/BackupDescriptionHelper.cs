/*
 * Supports backup generation on the client side. It exposes the length limit and character set for
 * data set labels, picks which existing backup file a new backup should replace, and formats a
 * database name from a backup description. DetectOldBackup validates its GenerateArgs and checks
 * that the storage location has the mandated kind and is a path. It then branches on the
 * description's trigger type: it either asks a TurnOverManager for the backup to recycle or
 * searches the workspace for the oldest matching backup. Problems are reported as Alert violations
 * on the supplied BusinessResult rather than thrown, and GetFormatedBaseName returns an empty
 * string when the description lacks what the name needs.
 */
using System;
using System.IO;
using System.Linq;
using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Package;
using Lanlavik.Progiciel;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Backup
{
    /// <summary>
    /// Helper for BackupDescription on the validation process from the client.
    /// </summary>
    public static class BackupDescriptionHelper
    {
        /// <summary>
        /// Maximum length of data set label.
        /// </summary>
        public static int MaxLengthDataSetLabel
        {
            get
            {
                return 20;
            }
        }

        /// <summary>
        /// Autorized chars for data set label.
        /// </summary>
        public static string AuthorizedCharsDataSetLabel
        {
            get
            {
                // Only uppercase ASCII letters, the underscore and the ten digits are in the set.
                // Lowercase letters, spaces and hyphens are absent, so a label such as 'SET_01'
                // uses only allowed characters while 'Set-01' does not.
                return "ABCDEFGHIJKLMNOPQRSTUVWXYZ_0123456789";
            }
        }

        /// <summary>
        /// Détecte les anciennes sauvegardes à conserver (en les limitant à X éléments).
        /// </summary>
        /// <param name="args">Arguments permettant la génération des fichiers de sauvegardes.</param>
        /// <param name="turnOver">Nombre de sauvegardes maximum à conserver.</param>
        /// <param name="br">Object métier Bsiness Result.</param>
        /// <param name="deadPackage">Object deadPackage.</param>
        /// <param name="isServicesCall">Booléen d'appel des services.</param>
        /// <returns>Retourne le fichier à supprimer.</returns>
        public static string DetectOldBackup(GenerateArgs args, int turnOver, BusinessResult br, out BackupFileInfo deadPackage, bool isServicesCall)
        {
            // deadPackage must be assigned on every path, so it starts null and is set only when
            // an existing backup file is confirmed on disk.
            deadPackage = null;
            if (args == null)
            {
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Alert, ResourceTypes.Data, "Backup.ServerErrors.GenerateArgsError", "'args' == null");
                return string.Empty;
            }

            // The root description must actually be a BackupDescription, since its TriggerType
            // drives the choice of backup below.
            var backupDescription = args.ContainerRootDescription as BackupDescription;
            if (backupDescription == null)
            {
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Alert, ResourceTypes.Data, "Backup.ServerErrors.GenerateArgsError", "'BackupDescription' == null");
                return string.Empty;
            }

            if (args.LocationToStoreBackup == null)
            {
                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Alert, ResourceTypes.Data, "Backup.ServerErrors.GenerateArgsError", "'BackupLocation' == null");
                return string.Empty;
            }

            var result = string.Empty;

            // The target location must be ClientComputer by default, or ServiceProvider when the
            // call comes through the services and the current application is a client application.
            // A location of any other kind, or one whose description is not a
            // BackupLocationDescriptionPath, skips detection and returns an empty string with no
            // violation.
            var locationKindMandated = BackupLocationKind.ClientComputer;
            if (isServicesCall && DataContext.EntityApplicationIdentification.CurrentApplicationId.IsClientApplication)
            {
                locationKindMandated = BackupLocationKind.ServiceProvider;
            }

            if (args.LocationToStoreBackup.LocationKind == locationKindMandated)
            {
                var backupLocationDescriptionPath = args.LocationToStoreBackup.LocationDescription as BackupLocationDescriptionPath;
                if (backupLocationDescriptionPath != null)
                {
                    // Only the three trigger types below look for a backup to replace; any other
                    // trigger type leaves the result empty.
                    switch (backupDescription.TriggerType)
                    {
                        case BackupTriggerType.UserTurnOver:
                            // turnOver is the maximum number of backups to keep. The manager,
                            // filtered on the domain settings of this description, returns the
                            // backup to update, or null.
                            var turnOverManager = new TurnOverManager(turnOver);
                            turnOverManager.PackageFilter = new BackupFilter()
                            {
                                DomainFilter = new DomainFilter(args.ContainerRootDescription as BackupDescription)
                            };

                            PackageFileInfo turnOverDeadPackage = null;
                            // A PackageException becomes an Alert carrying the location path;
                            // turnOverDeadPackage then stays null, so the result stays empty.
                            try
                            {
                            turnOverDeadPackage = turnOverManager.GetBackupToUpdate(args.LocationToStoreBackup);
                            }
                            catch(PackageException)
                            {
                                br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Alert, ResourceTypes.Data, "Backup.ServerErrors.TurnOverError", backupLocationDescriptionPath.Path);
                            }

                            if (turnOverDeadPackage != null)
                            {
                                result = turnOverDeadPackage.FileName;
                                // The name is returned even when it is empty or the file is
                                // missing, but deadPackage is then left null, so a non-empty
                                // result alone does not mean a replaceable file was found.
                                if (string.IsNullOrEmpty(result) || !File.Exists(result))
                                {
                                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Alert, ResourceTypes.Data, "Backup.ServerErrors.TurnOverError", result);
                                }
                                else
                                {
                                    // The two-argument BackupFileInfo constructor receives no file
                                    // name, so the name is copied onto it afterwards.
                                    deadPackage = new BackupFileInfo(turnOverDeadPackage.ContainerRootDescription, turnOverDeadPackage.Location);
                                    deadPackage.FileName = turnOverDeadPackage.FileName;
                                }
                            }
                            break;

                        case BackupTriggerType.UserForeFatherBackup:
                        case BackupTriggerType.UserCurrent:
                            // Without ReplaceOldBackup these trigger types keep every existing
                            // backup and the result stays empty.
                            if (args.ReplaceOldBackup)
                            {
                                // Récupération du fichier le plus ancien. Si un fichier est sélectionné, on l'écrase sans changer son nom.
                                PackageFileInfoCollection existingBackupFileCollection = null;
                                var workSpaceManager = new WorkSpaceManager();
                                try
                                {
                                    var copy = new DomainFilter(args.ContainerRootDescription as BackupDescription);
                                    // The search filter uses only the radical application,
                                    // application version, client identity, domain id and data set
                                    // label taken from the description.
                                    existingBackupFileCollection = workSpaceManager.ResearchBackupsFrom(args.LocationToStoreBackup, new BackupFilter
                                    {
                                        DomainFilter = new DomainFilter(copy.RadicalApplication, copy.VersionApplication, copy.ClientIdentity, copy.IdDomain, copy.DatasetLabel)
                                    });
                                }
                                catch(PackageException)
                                {
                                    br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Alert, ResourceTypes.Data, "Backup.ServerErrors.UserTurnOverError", backupLocationDescriptionPath.Path);
                                }

                                if (existingBackupFileCollection != null)
                                {
                                    PackageFileInfo existingBackupFileToOverWriteAndKeepOldName = null;
                                    // One match is taken as is. With several, the earliest
                                    // GeneratedDate wins: backups generated at t3, t1 and t2 sort
                                    // to t1, t2, t3 and the t1 file is overwritten. Zero matches
                                    // leave the result empty.
                                    if (existingBackupFileCollection.NotFilteredPackagesCount == 1)
                                        existingBackupFileToOverWriteAndKeepOldName = existingBackupFileCollection.NotFilteredPackages.First();
                                    else if (existingBackupFileCollection.NotFilteredPackagesCount > 1)
                                    {
                                        var existingBackupFileToOverWriteAndKeepOldNameSort = existingBackupFileCollection.NotFilteredPackages.OrderBy(
                                            descriptionBackup => descriptionBackup.ContainerRootDescription.GeneratedDate);
                                        existingBackupFileToOverWriteAndKeepOldName = existingBackupFileToOverWriteAndKeepOldNameSort.ElementAt(0);
                                    }

                                    if (existingBackupFileToOverWriteAndKeepOldName != null)
                                    {
                                        result = existingBackupFileToOverWriteAndKeepOldName.FileName;
                                        // Same rule as the turn-over branch: an empty file name or
                                        // a missing file raises an Alert and deadPackage stays
                                        // null.
                                        if (string.IsNullOrEmpty(result) || !File.Exists(result))
                                        {
                                            br.Violations.Add(BusinessErrorKinds.BackupServices.GenerateArgsIncorrect, BusinessViolationLevel.Alert, ResourceTypes.Data, "Backup.ServerErrors.UserTurnOverError", result);
                                        }
                                        else
                                        {
                                            deadPackage = new BackupFileInfo(existingBackupFileToOverWriteAndKeepOldName.ContainerRootDescription, existingBackupFileToOverWriteAndKeepOldName.Location);
                                            deadPackage.FileName = existingBackupFileToOverWriteAndKeepOldName.FileName;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the formated base name.
        /// </summary>
        /// <param name="backupDescription">Informations sur la sauvegarde.</param>
        /// <returns>Retourne le nom formaté de la base de données.</returns>
        public static string GetFormatedBaseName(BackupDescription backupDescription)
        {
            // Delegates with an empty data set label.
            return BackupDescriptionHelper.GetFormatedBaseName(backupDescription, string.Empty);
        }

        /// <summary>
        /// Gets the formated base name.
        /// </summary>
        /// <param name="backupDescription">Informations sur la sauvegarde.</param>
        /// <param name="dataSetLabel">Data set label.</param>
        /// <returns>Retourne le nom formaté de la base de données.</returns>
        public static string GetFormatedBaseName(BackupDescription backupDescription, string dataSetLabel)
        {
            // All four conditions must hold: a description, a known radical application, a base
            // version and a positive domain id. For example, IdDomain 0 returns an empty string.
            // BaseVersion is only tested here and is not passed to the name generator.
            if (backupDescription != null && backupDescription.RadicalApplication != RadicalApplication.Unknow && backupDescription.BaseVersion != null && backupDescription.IdDomain > 0)
            {
                return DomainSqlHelper.GenerateDatabaseName(false, backupDescription.RadicalApplication.ToString(), backupDescription.IdDomain, dataSetLabel, string.Empty);
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
