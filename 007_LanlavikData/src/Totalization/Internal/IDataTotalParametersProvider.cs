using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Totalization.Internal
{
    /// <summary>
    /// Interface permettant de manipuler les informations liées à un critère d'un calcul de total.
    /// </summary>
    public interface IDataTotalParametersProvider
    {
        /// <summary>
        /// Retourne le chemin du total associé aux critères.
        /// </summary>
        string DataTotalPath { get; }

        /// <summary>
        /// Retourne la liste des critères avec l'ordre préservé.
        /// </summary>
        IList<object> DataTotalCriterias { get; }
    }
}
