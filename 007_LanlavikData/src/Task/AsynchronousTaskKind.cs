using System;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Task
{
    /// <summary>
    /// Défini le type de l'intance de la tâche à récupérer.
    /// </summary>
    public enum AsynchronousTaskKind
    {
        /// <summary>
        /// Type indéfini.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Tâche planifiée.
        /// </summary>
        ScheduledOnly = 0x01,
        /// <summary>
        /// Tâche manuelle.
        /// </summary>
        ManualOnly = 0x02,
        /// <summary>
        /// Tâche planifiée & manuelle (le type par défaut).
        /// </summary>
        All = ScheduledOnly | ManualOnly,
    }
}
