using System;
using System.IO;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    /// <summary>
    /// Whether licence activation is needed: not at all, optionally or mandatorily.
    /// </summary>
    public enum ActivationRequired
    {
        None,
        Optional,
        Mandatory
    }
    
    /// <summary>
    /// Contrat de comportement service d'authentification capable d'exposer le contrat de ICheckLicenceData, et qui implémente la structure de code de check de licence, sans implémenter l'ensemble de ses méthodes virtuelles. 
    /// </summary>
    public interface IActivationProcessCoreData : ICheckLicenceData
    {
        Version ApplicationVersion { get; }
        ActivationRequired ActivationRequired { get; set; }

        byte[] GetActivationKey(byte[] installKey, out Stream licenceStream, out BusinessResult br);
        bool GetVisualActivationKey(byte[] installKey, out byte[] activationKey);
        /// <summary>
        /// Besides its bool result, this returns whether the activation is on a new machine,
        /// whether tolerance will be used and the count of previous activations.
        /// </summary>
        bool CheckRemainingActivableMachine(string idLicence, byte[] machineHash, out bool activationOnNewMachine, out bool willUseTolerance, out int numberOfPreviousActivations, out BusinessResult br);

        /// <summary>
        /// Gets the warning delay before licence expiration, in days.
        /// </summary>
        int WarningDelayBeforeLicenceExpiration { get; }

        /// <summary>
        /// Gets the warning delay before demo expiration, in days.
        /// </summary>
        int WarningDelayBeforeDemoExpiration { get; }

        /// <summary>
        /// Obtient la durée avant la date d'expiration du compte utilisateur du prestataire.
        /// </summary>
        int WarningDelayBeforeActivation { get; }
        /// <summary>
        /// Used to report warnings and failures and to prompt the user during licence checking.
        /// </summary>
        ILicenceInputProvider LicenceInputProvider { get; }

        void SaveLicence(InstalledLicence installedLicence);
        BusinessResult InstallLicence(Stream licenceStream);
    }
}
