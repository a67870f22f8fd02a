using System;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Interface contracting data of a PatchDescription
    /// </summary>
    public interface IPatchDescription
    {
        /// <summary>
        /// Révision ciblée par le patch en cas de montée de version du client.
        /// </summary>
        int? TargetedClientRevision { get; set; }
        /// <summary>
        /// Révision ciblée par le patch en cas de montée de version des services.
        /// </summary>
        int? TargetedServicesRevision { get; set; }
        /// <summary>
        /// Revision minimale requise pour installer le patch coté client.
        /// </summary>
        int? MinClientRevision { get; set; }
        /// <summary>
        /// Revision minimale requise pour installer le patch coté services.
        /// </summary>
        int? MinServicesRevision { get; set; }
        /// <summary>
        /// Dernière révision signalée comme ayant introduit une incompatibilité régressive.
        /// </summary>
        int? LastCompatibilityBreakingRevision { get; set; }
        /// <summary>
        /// ID du modèle requis pour l'installation du patch, le parc doit posséder se modèle pour installer le patch.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ID", Justification = "Pré-existant et utilisé en externe, à ne pas modifier.")]
        Guid? RequiredModeleID { get; set; }
    }
}
