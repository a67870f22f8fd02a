using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Classe contenant toutes les constantes pour la gestion de la mise à jour.
    /// </summary>
    public static class DeploymentConst
    {
        /// <summary>
        /// Gets le nom du dossier de la dernière installation pour vérifier les informations.
        /// </summary>
        public static readonly string LastSetupDirectory = "LastSetup";
        /// <summary>
        /// Gets le nom du dossier de backup de la dernière installation pour vérifier les informations.
        /// </summary>
        public static readonly string LastSetupDirectoryBackup = "LastSetup.bak";
        /// <summary>
        /// Gets the name of the temporary extraction directory.
        /// </summary>
        public static readonly string TempExtractDirectory = "Temp";
        /// <summary>
        /// Gets le nom du dossier contenant les mises à jour extraites avant le traitement.
        /// </summary>
        public static readonly string PatchDestinationFolder = "Patch";
        /// <summary>
        /// Gets les options à passer au setup; pas de fenetre
        /// </summary>
        public static readonly string SetupOptionsQuitWithoutConfirm = "-q";
        /// <summary>
        /// Gets les options à passer au setup; redémarrer sur l'executable
        /// </summary>
        public static readonly string SetupOptionsWithRestart = "-startexe\"{0}\"";
        /// <summary>
        /// Gets les options à passer au setup; le paramètre indique le nom du modèle de paramétrage
        /// </summary>
        public static readonly string SetupOptionsWithModel = "-m\"{0}\"";
        /// <summary>
        /// Gets les options à passer au setup; ne montre pas la boite de dialogue finale
        /// </summary>
        public static readonly string SetupOptionsAutoInst = "-a\"{0}\"";
        /// <summary>
        /// Gets les options à passer au setup; attendre l'absence du verrou pour lancer l'installation
        /// </summary>
        public static readonly string SetupOptionsWithWaiting = "-wait";
        /// <summary>
        /// Gets Nom du package de mise à jour pour le téléchargement.
        /// </summary>
        public static readonly string TempFilename = "Setup";
        /// <summary>
        /// Gets Extensions d'un fichier de mise à jour.
        /// </summary>
        public static readonly string SetupPackageExtention = ".dplx";
        /// <summary>
        /// Gets Extensions d'un fichier de mise à jour.
        /// </summary>
        public static readonly string SetupCheckSumExtention = ".sha1";
        /// <summary>
        /// Gets Extensions d'un fichier de mise à jour.
        /// </summary>
        public static readonly string SetupModeleExtention = ".modele";
        /// <summary>
        /// Gets nom du fichier d'autoinstall contenu dans le setup.
        /// </summary>
        public static readonly string AutoInst = "AutoInst.ini";
        /// <summary>
        /// Gets nom du setup à exécuter, contenu dans le package de mise à jour.
        /// </summary>
        public static readonly string SetupName = "Setup.exe";
        /// <summary>
        /// Gets le nom du programme permettant de gérer les installations doubles.
        /// </summary>
        public static readonly string DualSetupLauncher = "DualSetupLauncher.exe";
        /// <summary>
        /// Gets Valeur vide de clef (modele).
        /// </summary>
        public static readonly string NoModelKey = "{00000000-0000-0000-0000-000000000000}";
        /// <summary>
        /// Gets la section modèle du fichier de autoistall.
        /// </summary>
        public static readonly string AutoInstModelSection = "Modele";
        /// <summary>
        /// Gets le nom de la clé modèle du fichier de autoistall.
        /// </summary>
        public static readonly string AutoInstModelKey = "ModeleId";
        /// <summary>
        /// Gets la section couches du fichier de autoistall.
        /// </summary>
        public static readonly string ModelKeySection = "ModeleId";
        /// <summary>
        /// Gets le nom de la clé modèle du fichier de autoistall.
        /// </summary>
        public static readonly string ModelKey = "Value";
        /// <summary>
        /// Gets la section couches du fichier de autoistall.
        /// </summary>
        public static readonly string AutoInstLayerSection = "Couches";
        /// <summary>
        /// Gets le nom de la clé IHM du fichier de autoistall.
        /// </summary>
        public static readonly string AutoInstClientLayerKey = "IHM";
        /// <summary>
        /// Gets le nom de la clé Services du fichier de autoistall.
        /// </summary>
        public static readonly string AutoInstServicesLayerKey = "Services";
        /// <summary>
        /// Gets le nom de la clé Base du fichier de autoistall.
        /// </summary>
        public static readonly string AutoInstDatabaseLayerKey = "Base";
        /// <summary>
        /// Gets valeur pour la présence de la couche dans le setup.
        /// </summary>
        public static readonly string AutoInstLayerPresentValue = "1";
        /// <summary>
        /// Gets the name of the archive file containing stub application informations.
        /// </summary>
        public static readonly string NativeStubFile = "NativeSelfExtractorStub.ini";
        /// <summary>
        /// Gets ForceUpdate argument.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flag")]
        public static readonly string ForceUpdateFlag = "ForceUpdate";
        /// <summary>
        /// Gets répertoire (relatif à la racine du client) où sont téléchargés les mises à jour.
        /// </summary>
        public static readonly string UpdaterFolder = @"Deployment\Downloaded";
        /// <summary>
        /// Gets répertoire (relatif à la racine du client) où sont téléchargés les mises à jour.
        /// </summary>
        public static readonly string RepositoryFolder = @"Deployment\Repository";
        /// <summary>
        /// Gets répertoire (relatif à la racine du client) où sont stockés les données mais à jour.
        /// </summary>
        public static readonly string ParamsFolder = @"Deployment\UpdateDatas";
        /// <summary>
        /// Gets La section réurécupérée via excel contenant les addresses alternatives et le nom des appli.
        /// </summary>
        public static readonly string RedirectionSection = "Redirection";
    }
}
