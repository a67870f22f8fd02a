using System;
using System.Collections.Generic;
using Lanlavik.Data.Totalization.Internal;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Totalization
{
    /// <summary>
    /// Interface à implanter par une classe pour récupérer
    /// et notifier des calculateurs de totaux.
    /// </summary>
    public interface IDataTotal
    {
        /// <summary>
        /// Effectue les actions à réaliser en réponse à une
        /// modification de donnée stocké dans le calculateur de total.
        /// </summary>
        /// <param name="addedData">La donnée ajoutée.</param>
        /// <exception cref="ArgumentException">Le type de la donnée <paramref name="addedData"/> n'est pas supporté par le calculateur.</exception>
        void NotifyDataAdded(object addedData);

        /// <summary>
        /// Effectue les actions à réaliser en réponse à une
        /// modification de donnée stocké dans le calculateur de total.
        /// </summary>
        /// <param name="removedData">La donnée supprimée.</param>
        /// <exception cref="ArgumentException">Le type de la donnée <paramref name="removedData"/> n'est pas supporté par le calculateur.</exception>
        void NotifyDataRemoved(object removedData);

        /// <summary>
        /// Effectue les actions à réaliser en réponse à une
        /// modification de donnée stocké dans le calculateur de total.
        /// </summary>
        /// <param name="modifiedData">La donnée spécifiée.</param>
        /// <param name="propertyName">Nom de la propriété de l'objet modifié.</param>
        /// <param name="oldValue">La valeur initiale.</param>
        /// <param name="newValue">La nouvelle valeur.</param>
        /// <exception cref="ArgumentException">Le type de la donnée <paramref name="modifiedData"/> n'est pas supporté par le calculateur.</exception>
        void NotifyDataModified(object modifiedData, string propertyName, object oldValue, object newValue);

        /// <summary>
        /// LIRE EN PRIORITE LA DOC DE LA METHODE GetDataTotalCalculator definie dans le contrat IDataTotalManager.
        /// Retourne le calculateur de total.
        /// </summary>
        DataTotalCalculatorBase GetCalculator(
            string totalKey, 
            IEnumerable<object> criterias);

    }
}
