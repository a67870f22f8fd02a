using System;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Demande faite par un moniteur de processus (état, annulation) : le gestionnaire lit le
    /// contexte et rend la valeur courante.
    /// </summary>
    public class ProcessMonitorRequestEventArgs<TState, TContext> : EventArgs
    {
        /// <summary>Contexte du processus.</summary>
        public TContext Context { get; set; }
        /// <summary>Valeur (état) courante.</summary>
        public TState CurrentValue { get; set; }
    }
}
