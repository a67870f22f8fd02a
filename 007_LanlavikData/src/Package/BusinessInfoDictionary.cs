using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Une collection d'informations métiers proposées à plusieurs composants du package.
    /// </summary>
    [Serializable()]
    [CollectionDataContract()]
    public class BusinessInfoDictionary : Dictionary<Guid, BusinessInfo>
    {
        #region CTORS
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="BusinessInfoDictionary"/>.
        /// </summary>
        public BusinessInfoDictionary()
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="BusinessInfoDictionary"/> depuis des données sérialisées.
        /// </summary>
        /// <param name="info">Les informations de sérialisation.</param>
        /// <param name="context">Le contexte de sérialisation.</param>
        protected BusinessInfoDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
        #endregion

        #region METHODS

        /// <summary>
        /// Ajoute un élément avec la clé et la valeur spécifiés à <see cref="System.Collections.Generic.Dictionary`2"/>.
        /// </summary>
        /// <param name="value">La valeur de l'élément à ajouter.</param>
        public void Add(BusinessInfo value)
        {
            // Adding is an upsert: an info with an existing Id replaces the stored one instead of
            // throwing as Dictionary.Add would.
            if (value == null)
                throw new ArgumentNullException("value", "You can't be added a void 'BusinessInfo'.");

            // A Guid's string form is never empty, so this check never throws, even for
            // Guid.Empty.
            if (String.IsNullOrEmpty(value.Id.ToString()) == true)
                throw new PackageException("You can't be added a 'BusinessInfo' with a void ID.");
        
            // S'il n'existe pas on crée directement la BusinessInfo.
            if (this.ContainsKey(value.Id) == false)
                this.Add(value.Id, value);
            else
                this[value.Id] = value;
        }

        /// <summary>
        /// Retrouve la description d'une information de métier depuis son identifiant universel unique.
        /// </summary>
        /// <param name="businessInfoId">L'information métier recherchée.</param>
        /// <returns>Une information métier si elle existe, null sinon.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison",
            MessageId = "System.String.Equals(System.String,System.StringComparison)")]
        public BusinessInfo GetBusinessInfo(Guid businessInfoId)
        {
            // Never true for a Guid, so this guard never throws.
            if (String.IsNullOrEmpty(businessInfoId.ToString()) == true)
                throw new ArgumentNullException("businessInfoId", "The identity of Guid would be given.");

            BusinessInfo businessInfo = null;
            // Linear scan comparing string forms case-insensitively; for Guid keys this matches
            // the same entry a direct key lookup would, at O(n) cost.
            foreach (KeyValuePair<Guid, BusinessInfo> biEnd in this)
                if (businessInfoId.ToString().Equals(biEnd.Key.ToString(), StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    businessInfo = biEnd.Value;
                    break;
                }

            // Null when no entry matches.
            return businessInfo;
        }
        #endregion
    }
}
