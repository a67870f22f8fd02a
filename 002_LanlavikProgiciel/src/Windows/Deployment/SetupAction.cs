using System;
using System.Linq;

namespace Lanlavik.Progiciel.Windows.Deployment
{
    /// <summary>
    /// Action to perform from SetupExecute
    /// </summary>
    public enum SetupAction
    {
        /// <summary>
        /// Nothing, use default
        /// </summary>
        None,

        /// <summary>
        /// Ask to close apps and continue setup
        /// </summary>
        CloseAndInstall,

        /// <summary>
        /// Cancel full setup
        /// </summary>
        CancelInstall
    }
}
