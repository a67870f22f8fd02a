using System;
using System.Security;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Task
{
    /// <summary>
    /// Contexte permettant de connaître les information relative à la tâche.
    /// </summary>
    /// <remarks>
    /// Les sous types de tâches peuvent fournir des informations complémentaires.
    /// </remarks>
    public class TaskContext
    {
        /// <summary>
        /// Localisation du domaine.
        /// </summary>
        public DomainLocation DomainLocation { get; set; }

        /// <summary>
        /// Identifiant du client.
        /// </summary>
        public string ClienId { get; set; }

        /// <summary>
        /// Identifiant de l'utilisateur.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Identifiant de la task.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Identifiant de la file.
        /// </summary>
        public Guid QueueId { get; set; }

        /// <summary>
        /// Time out d'éxecution
        /// </summary>
        public int ExecutionTimeout { get; set; }

        /// <summary>
        /// Login utilisateur
        /// </summary>
        public string UserLogin { get; set; }

        /// <summary>
        /// Mot de passe utilisateur
        /// </summary>
        public SecureString UserPassword { get; set; }
    }
}
