using System;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Arguments d'un rappel : une commande, ses arguments, et le résultat rendu par le gestionnaire.
    /// </summary>
    public class CallBackEventArgs : EventArgs
    {
        /// <summary>Initialise les arguments.</summary>
        public CallBackEventArgs(string command, string arguments)
        {
            Command = command;
            Arguments = arguments;
        }

        /// <summary>Commande.</summary>
        public string Command { get; private set; }
        /// <summary>Arguments de la commande.</summary>
        public string Arguments { get; private set; }
        /// <summary>Résultat rendu par le gestionnaire.</summary>
        public object BusinessResult { get; set; }
    }
}
