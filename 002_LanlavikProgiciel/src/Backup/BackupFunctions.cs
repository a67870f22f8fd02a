/*
 * Declares the backup-related rights as string codes and exposes each as a Function built through
 * FunctionHelper.CreateFunction with RightType.HAccessByRoles. Each code equals its own field name
 * through nameof, and each label is a French display text kept in a private constant. Every
 * property creates its Function on first read, keeps it in a private static field and returns that
 * same instance afterwards. The computer-change right follows the same pattern in its own region.
 */
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Backup
{
    public static class BackupFunctions
    {      
        /// <summary>
        /// Labels go to CreateFunction next to the codes; this one is used by both BackupFunction
        /// and RightGenerateBackupFunction.
        /// </summary>
        private const string RightGenerateBackupLabel = "Génération de sauvegarde";
        private const string RightRestoreBackupLabel = "Remontée de sauvegarde";
        private const string RightRestoreBackupNewDomainLabel = "Remontée d'un nouveau domaine";
        private const string RightManageBackupSettingsLabel = "Gestion du paramétrage sauvegarde";
        private const string RightGenerateBackupToExtranetLabel = "Génération de sauvegarde pour le support";

        /// <summary>
        /// nameof makes each code the field's name, e.g. RightBackup holds "RightBackup"; these are
        /// static fields rather than constants, read when a Function is first built.
        /// </summary>
        public static string RightBackup = nameof(RightBackup);
        public static string RightGenerateBackup = nameof(RightGenerateBackup);
        public static string RightRestoreBackup = nameof(RightRestoreBackup);
        public static string RightRestoreBackupNewDomain = nameof(RightRestoreBackupNewDomain);
        public static string RightManageBackupSettings = nameof(RightManageBackupSettings);
        public static string RightGenerateBackupToExtranet = nameof(RightGenerateBackupToExtranet);

        private static Function _backupFunction;
        public static Function BackupFunction
        {
            get
            {
                // The null check builds the Function once and caches it; BackupFunction uses code
                // RightBackup with the generate-backup label, so it stays a separate right from
                // RightGenerateBackupFunction despite the shared label.
                if (_backupFunction == null)
                {
                    _backupFunction = FunctionHelper.CreateFunction(RightBackup, RightGenerateBackupLabel, RightType.HAccessByRoles);
                }
                return _backupFunction;
            }
        }

        private static Function _rightGenerateBackupFunction;
        public static Function RightGenerateBackupFunction
        {
            get
            {
                if (_rightGenerateBackupFunction == null)
                {
                    _rightGenerateBackupFunction = FunctionHelper.CreateFunction(RightGenerateBackup, RightGenerateBackupLabel, RightType.HAccessByRoles);
                }
                return _rightGenerateBackupFunction;
            }
        }

        private static Function _rightRestoreBackupFunction;
        public static Function RightRestoreBackupFuntion
        {
            get
            {
                if (_rightRestoreBackupFunction == null)
                {
                    // Restoring has its own code and label, so roles can hold it without the
                    // generate right.
                    _rightRestoreBackupFunction = FunctionHelper.CreateFunction(RightRestoreBackup, RightRestoreBackupLabel, RightType.HAccessByRoles);
                }
                return _rightRestoreBackupFunction;
            }
        }

        private static Function _rightRestoreBackupNewDomainFuntion;
        public static Function RightRestoreBackupNewDomainFunction
        {
            get
            {
                if (_rightRestoreBackupNewDomainFuntion == null)
                {
                    // A separate code from RightRestoreBackupFuntion, so this right is granted to
                    // roles on its own.
                    _rightRestoreBackupNewDomainFuntion = FunctionHelper.CreateFunction(RightRestoreBackupNewDomain, RightRestoreBackupNewDomainLabel, RightType.HAccessByRoles);
                }
                return _rightRestoreBackupNewDomainFuntion;
            }
        }

        private static Function _rightManageBackupSettingsFunction;
        public static Function RightManageBackupSettingsFunction
        {
            get
            {
                if (_rightManageBackupSettingsFunction == null)
                {
                    _rightManageBackupSettingsFunction = FunctionHelper.CreateFunction(RightManageBackupSettings, RightManageBackupSettingsLabel, RightType.HAccessByRoles);
                }
                return _rightManageBackupSettingsFunction;
            }
        }

        private static Function _rightGenerateBackupToExtranetFunction;
        public static Function RightGenerateBackupToExtranetFunction
        {
            get
            {
                if (_rightGenerateBackupToExtranetFunction == null)
                {
                    // Builds the right tied to the "Génération de sauvegarde pour le support"
                    // label, distinct from the plain generate right.
                    _rightGenerateBackupToExtranetFunction = FunctionHelper.CreateFunction(RightGenerateBackupToExtranet, RightGenerateBackupToExtranetLabel, RightType.HAccessByRoles);
                }
                return _rightGenerateBackupToExtranetFunction;
            }
        }
        #region Changement de PC

        /// <summary>
        /// Code "RightComputerChange", kept with its label and cached Function inside this region.
        /// </summary>
        public static string RightComputerChange = nameof(RightComputerChange);

        private const string RightComputerChangeLabel = "Changement de PC";

        private static Function _computerChangeFunction;

        public static Function ComputerChangeFunction
        {
            get
            {
                if (_computerChangeFunction == null)
                {
                    // Same lazy pattern: built on first read, then the cached instance is
                    // returned.
                    _computerChangeFunction = FunctionHelper.CreateFunction(RightComputerChange, RightComputerChangeLabel, RightType.HAccessByRoles);
                }
                return _computerChangeFunction;
            }
        }

        #endregion Changement de PC
    }
}
