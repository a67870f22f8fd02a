using Lanlavik.Data;
using Lanlavik.Resources;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Database state.
    /// </summary>
    public enum DataBaseState
    {
        /// <summary>
        /// State normal
        /// </summary>
        Normal,

        /// <summary>
        /// State auto close on
        /// </summary>
        AutoCloseOn,
        Online,
        Restoring,
        Floating,
        Fermeture,
        Active,
        Disabled
    }
}
