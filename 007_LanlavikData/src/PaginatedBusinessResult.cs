using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe pour les résultats paginés des manager
    /// </summary>
    [Serializable]
    [DataContract]
    public class PaginatedBusinessResult<TKey, TValue> : BusinessResult<TValue>
    {
        /// <summary>
        /// Key used to request the next page. It is left at default(TKey) until it is set.
        /// </summary>
        private TKey _nextKey;

        #region Constructeur
        /// <summary>
        /// Constructeur
        /// </summary>        
        public PaginatedBusinessResult()
        {
        }
        #endregion

        #region Propriétés Publiques

        /// <summary>
        /// Clé de la page suivante
        /// </summary>
        [DataMember]
        public TKey NextKey
        {
            get
            {
                return _nextKey;
            }
            set
            {
                _nextKey = value;
            }
        }

        #endregion
    }
}
