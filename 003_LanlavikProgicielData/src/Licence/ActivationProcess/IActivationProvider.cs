/*
 * Contract for licence activation: it exposes install and activation keys, connection state and
 * activation expiry, and checks or applies activation keys.
 */
using System;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    public interface IActivationProvider
    {
        #region Proprietés
        DateTime? ActivationExpirationDate { get; }
        int NumberOfPreviousActivations { get; }
        bool IsConnected { get; }
        byte[] InstallKey { get; }
        /// <summary>
        /// ActivationKey is the only settable member, so a key can be stored on the provider before
        /// checking or activating.
        /// </summary>
        byte[] ActivationKey { get; set; }
        #endregion

        #region methods
        /// <summary>
        /// ToStrings and FromString convert a key between byte form and a set of text parts.
        /// </summary>
        string[] ToStrings(byte[] key);
        byte[] FromString(params string[] keyParts);

        bool CheckActivationKey(byte[] activationKey);
        bool CheckwillUseTolerance(byte[] activationKey);
        bool CheckwillUseTolerance();

        bool Activate(byte[] key, out BusinessResult br);
        bool Activate(out BusinessResult br);

        bool CheckRemainingActivableMachine(byte[] installKey, out BusinessResult br);
        void SetActivationExpirationDate();
        #endregion
    }
}
