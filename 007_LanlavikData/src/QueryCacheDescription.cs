/*
 * Describes how QueryCache instances are built and compared. It creates the cache object and owns
 * the descriptions of its two inner caches, one keyed by entity key and one by query. It is also
 * the IEqualityComparer<TQuery>, whose equality and hashing come from subscribed events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Lanlavik.ComponentModel;
using Lanlavik.ComponentModel.Internal;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data
{
    /// <summary>
    /// Description du cache associé à une requete SQL
    /// </summary>
    /// <typeparam name="TEntityKey">Class Technique représentant la clé unique de l'entité utilisé comme clé primaire pour le cache</typeparam>
    /// <typeparam name="TEntity">Entité Business Objet</typeparam>
    /// <typeparam name="TQuery">Class Representant les infos nécessaires à une requete SQL</typeparam>
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes")]
    public class QueryCacheDescription<TEntityKey, TEntity, TQuery> : ObjectDescriptionBase<QueryCache<TEntityKey, TEntity, TQuery>>,
                                                                      IEqualityComparer<TQuery>, ICacheDescription
            where TEntity : class
    {
        private readonly CacheDescription<TEntityKey, TEntity> _entitiesCacheDescription;
        private readonly CacheDescription<TQuery, IEnumerable<TEntity>> _queriesCacheDescription;

        /// <summary>
        /// Constructeur de QueryCacheDescription
        /// </summary>
        /// <param name="scope">Portée de vie de l'objet.</param>
        public QueryCacheDescription(ObjectScope scope):base(scope)
        {
            // Both inner caches use PerContextOrThread, whatever scope this description receives.
            // The query cache description is also given this object, which implements the query
            // comparer.
            _entitiesCacheDescription = new CacheDescription<TEntityKey, TEntity>(ObjectScope.PerContextOrThread);
            _queriesCacheDescription = new CacheDescription<TQuery, IEnumerable<TEntity>>(ObjectScope.PerContextOrThread, this);
        }

        [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
        public event QueryEqualsDelegate<TQuery> AreEqualsEvent;

        [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
        public event QueryGetHashCodeDelegate<TQuery> GetHashCodeEvent;

        /// <summary>
        /// With no AreEqualsEvent handler every comparison throws ArgumentException, so one must be
        /// attached before the cache or NeedFilterAfterLoadEntities compares queries. With several
        /// handlers, the last one's result is returned.
        /// </summary>
        bool IEqualityComparer<TQuery>.Equals(TQuery x, TQuery y)
        {
            if (AreEqualsEvent != null)
            {
                return AreEqualsEvent(x, y);
            }
            throw new ArgumentException("Your QueryCacheDescription must be initialized with valid EqualsEvent");
        }

        /// <summary>
        /// Without a GetHashCodeEvent handler every query hashes to 0. Equality still decides
        /// matches, but all queries share one hash bucket.
        /// </summary>
        int IEqualityComparer<TQuery>.GetHashCode(TQuery obj)
        {
            return (GetHashCodeEvent != null) ? GetHashCodeEvent(obj) : 0;
        }



        internal CacheDescription<TEntityKey, TEntity> EntitiesCacheDescription
        {
            get { return _entitiesCacheDescription; }
        }

        internal CacheDescription<TQuery, IEnumerable<TEntity>> QueriesCacheDescription
        {
            get { return _queriesCacheDescription; }
        }

        /// <summary>
        /// Each call builds a new QueryCache, whose constructor registers it with CacheHelper.
        /// </summary>
        protected override QueryCache<TEntityKey, TEntity, TQuery> CreateInstance()
        {
            return new QueryCache<TEntityKey, TEntity, TQuery>();
        }

    }
}
