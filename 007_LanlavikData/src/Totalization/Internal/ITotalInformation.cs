using System.Collections.Generic;

namespace Lanlavik.Data.Totalization.Internal
{
    /// <summary>
    /// Interface décrivant les informations complexes liées
    /// à un calcul dynamique d'initialisation de tota.
    /// </summary>
    public interface ITotalInformation
    {
        /// <summary>
        /// Retourne la liste des informations de colonnes dont le calcul de du total.
        /// </summary>
        IList<IDataTotalColumnInformation> DependentColumnInformations { get; }

        /// <summary>
        /// Retourne la valeur initiale du total.
        /// </summary>
        object InitialValue { get; }
    }
}
