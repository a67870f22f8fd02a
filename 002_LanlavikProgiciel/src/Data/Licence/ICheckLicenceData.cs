using Lanlavik.Progiciel.Data.Licence.CheckVolumes;
using System;
namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// ICheckLicenceData
    /// </summary>
    public interface ICheckLicenceData
    {
        /// <summary>
        /// Read-only; only CurrentStep can be set, so a checker advances the step in place.
        /// </summary>
        bool IsFah { get; }

        /// <summary>
        /// Gets or sets the current step of the protection.
        /// </summary>
        /// <value>
        /// The current step of the protection.
        /// </value>
        ProtectionStep CurrentStep { get; set; }

        /// <summary>
        /// MinAuthorizedVersion and SystemDate are snapshots used when comparing the licence
        /// against the current run.
        /// </summary>
        bool IsEmployee { get; }
        InstalledLicence InstalledLicence { get; }
        Guid MachineId { get; }
        Version MinAuthorizedVersion { get; }
        bool IsConnected { get; }
        DateTime SystemDate { get; }
    }
}
