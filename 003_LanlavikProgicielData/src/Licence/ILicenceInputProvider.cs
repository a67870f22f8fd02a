/*
 * Contract through which licence checking reports warnings and failures, requests activation keys,
 * asks for confirmation or acceptance of terms, and learns whether the session is interactive.
 */
using System;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.Data.Licence.ActivationProcess;
using Lanlavik.Progiciel.Data.Licence.CheckVolumes;

namespace Lanlavik.Progiciel.Data.Licence
{
    public interface ILicenceInputProvider
    {
        void Warning(string message);
        void Failure(string message);
        /// <summary>
        /// This Failure overload also passes the access kind and used volumes alongside the
        /// message.
        /// </summary>
        void Failure(string message, string accessKind, UsedVolumeCollection usedVolumes);
        bool Activation(byte[] installKey, out byte[] activationKey);
        bool Activation(Lanlavik.Progiciel.Data.Licence.ActivationProcess.IActivationProvider activationProvider);

        bool AskConfirmation(string message, string caption);
        bool AcceptTermsOfUse(string licenceName);

        bool IsInteractiveSession();

        event EventHandler<UserCanHandleLicenceWarningEventArgs> UserCanHandleLicenceWarnings;
        bool UserCanHandleLicenceWarningsInternal(User authenticatedUser, InstalledLicence licence);
    }
}
