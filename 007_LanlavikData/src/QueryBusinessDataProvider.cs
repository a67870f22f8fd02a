using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Lanlavik;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe de base représentant un fournisseur de donnée associé à des requetes avec un cache associé. 
    /// Lors de l'appel de la méthode GetEntities l'utilisateur vérifie tout d'abord sil l'entité est ds le cache, évite de faire trip à BDD s'il a déjà la donnée
    /// La Classe contient un cache ou le fournisseur de donnée ajoute au fur et à mesure les entités, aucun cache n'est réalisé dans les ids implementations
    /// l'utilisateur doit bien configurer son fournisseur de donnée dans la méthode LoadEntities en populant la BDD en fonction de la requete
    /// Il peut aussi autoriser que des champs calculés qui ne sont pas mappés en bien spécifier la méthode EntityKey d'extraction de cle
    /// </summary>
    /// <typeparam name="TSelf">Class Concrete du Business</typeparam>
    /// <typeparam name="TTechnicalKey">Class Technique représentant la clé unique de l'entité utilisé comme clé primaire pour le cache</typeparam>
    /// <typeparam name="TEntity">Entité Business Objet</typeparam>
    /// <typeparam name="TQuery">Class Representant les infos nécessaires à une requete SQL</typeparam>
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes")]
    public abstract class QueryBusinessDataProviderBase<TSelf, TTechnicalKey, TEntity, TQuery> :
        QueryBusinessDataProviderBase<TSelf, TTechnicalKey, TEntity, TQuery, TQuery>
        where TSelf : QueryBusinessDataProviderBase<TSelf, TTechnicalKey, TEntity, TQuery>, new()
        where TEntity : class
    {
        /// <summary>Retourne la query publique</summary>
        protected override TQuery ConvertToCachedQuery(TQuery publicQuery)
        {
            // Public and cached queries are the same type here, so the cache key is the query
            // itself.
            return publicQuery;
        }

        /// <summary>
        /// Permet de determiner si l'on filtre apres la requete
        /// </summary>
        protected internal override bool NeedFilterAfterLoadEntities(TQuery cachedQuery, TQuery publicQuery)
        {
            // Filters only when the cached query differs from the public one under the
            // description's comparer; this comparer throws if no AreEqualsEvent is registered.
            return !(((IEqualityComparer<TQuery>)QueryCacheDescription).Equals(cachedQuery, publicQuery));
        }

        /// <summary>default constructor</summary>
        protected QueryBusinessDataProviderBase()
        {
        }

    }

    /// <summary>
    /// Classe de base représentant un fournisseur de donnée associé à des requetes avec un cache associé. 
    /// Lors de l'appel de la méthode GetEntities l'utilisateur vérifie tout d'abord sil l'entité est ds le cache, évite de faire trip à BDD s'il a déjà la donnée
    /// La Classe contient un cache ou le fournisseur de donnée ajoute au fur et à mesure les entités, aucun cache n'est réalisé dans les ids implementations
    /// l'utilisateur doit bien configurer son fournisseur de donnée dans la méthode LoadEntities en populant la BDD en fonction de la requete
    /// Il peut aussi autoriser que des champs calculés qui ne sont pas mappés en bien spécifier la méthode EntityKey d'extraction de cle
    /// </summary>
    /// <typeparam name="TSelf">Class Concrete du Business</typeparam>
    /// <typeparam name="TTechnicalKey">Class Technique représentant la clé unique de l'entité utilisé comme clé primaire pour le cache</typeparam>
    /// <typeparam name="TEntity">Entité Business Objet</typeparam>
    /// <typeparam name="TQuery">Class Representant les infos nécessaires à une requete SQL</typeparam>
    /// <typeparam name="TCachedQuery">Class Representant les infos nécessaires à une requete SQL pour le cache</typeparam>
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes")]
    public class QueryBusinessDataProviderDescription<TSelf, TTechnicalKey, TEntity, TQuery, TCachedQuery> :
        BusinessDataProviderDescription<TSelf>
        where TSelf : BusinessDataProviderBase, new()
        where TEntity : class
    {
        /// <summary>
        /// Constructeur de <see cref="QueryBusinessDataProviderDescription{TSelf, TTechnicalKey, TEntity, TQuery, TCachedQuery}"/>
        /// </summary>
        public QueryBusinessDataProviderDescription(ObjectScope scope) : base(scope)
        {
            
        }

        /// <summary>
        /// Set once, before first use, usually from the concrete provider's static constructor.
        /// </summary>
        private QueryCacheDescription<TTechnicalKey, TEntity, TCachedQuery> _queryCacheDescription;

        /// <summary>
        /// Description du cache associé a la requete SQL
        /// </summary>
        public QueryCacheDescription<TTechnicalKey, TEntity, TCachedQuery> QueryCacheDescription
        {
            get
            {
                // Reading before assignment throws, so provider setup errors surface on first
                // access.
                if (_queryCacheDescription == null)
                {
                    throw new NotSupportedException(
                        "You need Initialize QueryCacheDescription of yours Description's QueryBusinessDataProvider before use it in own static constructor !");
                }
                return _queryCacheDescription;
            }
            set
            {
                // A second assignment throws rather than replacing the cache description.
                if (_queryCacheDescription != null)
                {
                    throw new NotSupportedException(
                        "You need Initialize QueryCacheDescription of yours Description's QueryBusinessDataProvider only ONE time !");
                }
                _queryCacheDescription = value;
            }
        }
    }

    /// <summary>
    /// Classe de base représentant un fournisseur de donnée associé à des requetes avec un cache associé. 
    /// Lors de l'appel de la méthode GetEntities l'utilisateur vérifie tout d'abord sil l'entité est ds le cache, évite de faire trip à BDD s'il a déjà la donnée
    /// La Classe contient un cache ou le fournisseur de donnée ajoute au fur et à mesure les entités, aucun cache n'est réalisé dans les ids implementations
    /// l'utilisateur doit bien configurer son fournisseur de donnée dans la méthode LoadEntities en populant la BDD en fonction de la requete
    /// Il peut aussi autoriser que des champs calculés qui ne sont pas mappés en bien spécifier la méthode EntityKey d'extraction de cle
    /// </summary>
    /// <typeparam name="TSelf">Class Concrete du Business</typeparam>
    /// <typeparam name="TTechnicalKey">Class Technique représentant la clé unique de l'entité utilisé comme clé primaire pour le cache</typeparam>
    /// <typeparam name="TEntity">Entité Business Objet</typeparam>
    /// <typeparam name="TQuery">Class Representant les infos nécessaires à une requete SQL</typeparam>
    /// <typeparam name="TCachedQuery">Class Representant les infos nécessaires à une requete SQL pour le cache</typeparam>
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes")]
    public abstract class QueryBusinessDataProviderBase<TSelf, TTechnicalKey, TEntity, TQuery, TCachedQuery> : BusinessDataProviderBase
        where TSelf : QueryBusinessDataProviderBase<TSelf, TTechnicalKey, TEntity, TQuery, TCachedQuery>, new()
        where TEntity : class
    {
        /// <summary>
        /// Description de la Classe QueryBusinessDataProviderBase
        /// </summary>
        public static QueryBusinessDataProviderDescription<TSelf, TTechnicalKey, TEntity, TQuery, TCachedQuery>
            Description =
                new QueryBusinessDataProviderDescription<TSelf, TTechnicalKey, TEntity, TQuery, TCachedQuery>(
                ObjectScope.Singleton);

        /// <summary>Obtient le cache pour les requêtes</summary>
        protected QueryCache<TTechnicalKey, TEntity, TCachedQuery> QueriesCache
        {
            get
            {
                // The cache instance is resolved through its description, so the description's
                // scope decides which cache instance is shared.
                return InstanceFor<QueryCache<TTechnicalKey, TEntity, TCachedQuery>>(QueryCacheDescription);
            }
        }

        /// <summary>Comportement du provider de données pour le cache (c'est la description du cache qui est retournée)</summary>
        protected QueryCacheDescription<TTechnicalKey, TEntity, TCachedQuery> QueryCacheDescription
        {
            get { return Description.QueryCacheDescription; }
        }

        /// <summary>
        /// Methode permettant d'extraire la liste des entités GetEntities à partir de la requete Query passée en parametre
        /// </summary>
        /// <param name="query">objet contenant les champs de la requete SQL passée en parametre</param>
        /// <returns>retourne la liste des entités extraite du contexte</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<TEntity> GetEntities(TQuery query, out BusinessResult br)
        {
            // Same result as the other overload, with the outcome also returned through br.
            BusinessResult<IEnumerable<TEntity>> result = GetEntities(query);
            br = result;
            return result.Value;
        }

        /// <summary>
        /// Methode permettant d'extraire la liste des entités GetEntities à partir de la requete Query passée en parametre
        /// </summary>
        /// <param name="query">objet contenant les champs de la requete SQL passée en parametre</param>
        /// <returns>retourne la liste des entités extraite du contexte</returns>
        public BusinessResult<IEnumerable<TEntity>> GetEntities(TQuery query)
        {
            BusinessResult<IEnumerable<TEntity>> result = new BusinessResult<IEnumerable<TEntity>>();
            
            // Cache lookups, loading and storage all use the converted query; the public query is
            // only used for the final filter.
            TCachedQuery cachedQuery = ConvertToCachedQuery(query);

            // On a cache hit no load is made and IsSuccess keeps the new BusinessResult's default.
            if (QueriesCache.ContainsQuery(cachedQuery)) // si la requete est déjà ds le cache
            {
                result.Value = QueriesCache.GetEntitiesByQuery(cachedQuery); // on recupere la liste depuis le cache et on l'affect à la liste
            }
            else
            {
                // on appel un methode SQL en utilisant les info passées dans la requete
                result = LoadEntities(cachedQuery);

                if (result.IsSuccess) // si le résultat est bon
                {
                    // Only successful loads are cached, so a failed query is retried on the next
                    // call.
                    QueriesCache.AddQuery(cachedQuery, result.Value);
                    // on dump le résultat de cette requete dans le cache
                }
            }

            if (result.IsSuccess)
            {
                var cacheDescription = this.QueryCacheDescription;

                // Filtering runs on cache hits and fresh loads alike, because the cached result
                // can be wider than the public query asked for.
                if (this.NeedFilterAfterLoadEntities(cachedQuery, query))
                {
                    result.Value = this.ConvertToPublicResult(query, result.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Permet de specifier la liste des entités GetEntities à retourner suivant la requete publique Query passée en parametre et
        /// le cache private résultat du dump d'une requete privé (différente ) contenant plus de service dans le résultat de cardinalité attendu
        /// </summary>
        /// <param name="publicQuery">objet contenant les champs de la requete SQL passée en parametre</param>
        /// <param name="cachedResult">resultat des entités contenant le cache pour des services plus large que ceux demandés</param>
        /// <returns>retourne la liste des entités extraite du cache fourni en parametre suivant Query</returns>
        protected virtual IEnumerable<TEntity>
            ConvertToPublicResult(TQuery publicQuery, IEnumerable<TEntity> cachedResult)
        {
            // The base version throws; a subclass whose cached query differs from the public one
            // must override this, since NeedFilterAfterLoadEntities returns true by default.
            throw new
                NotImplementedException(
                "QueryBusinessDataProviderBase<>.ConvertToPublicResult : override is required if you override ConvertToCachedQuery");
        }
        /// <summary>
        /// Méthode permettant d'extraire du cache les entités gràce à TQuery passée en parametre
        /// </summary>
        /// <param name="query">objet contenant les champs de la requete SQL passée en paramètre</param>
        /// <returns>retourne la liste des entités extraite du contexte</returns>
        protected abstract BusinessResult<IEnumerable<TEntity>> LoadEntities(TCachedQuery query);

        /// <summary>
        /// Permet de convertir une requete déclaré par la class public dans le cache pour faciliter le stockage
        /// Peut aussi servir à optimiser une requete
        /// </summary>
        protected abstract TCachedQuery ConvertToCachedQuery(TQuery publicQuery);

        /// <summary>
        /// Permet de determiner si l'on filtre apres la requete
        /// </summary>
        protected internal virtual bool NeedFilterAfterLoadEntities(TCachedQuery cachedQuery, TQuery publicQuery)
        {
            // By default every result is filtered; the four-argument base overrides this with an
            // equality test.
            return true;
        }

        /// <summary>
        /// Methode permettant d'ajouter la liste des entités passées en paramètre dans le cache en passant la requete qui lui est attachée
        /// </summary>
        /// <param name="cachedQuery">objet contenant les champs de la requete SQL</param>
        /// <param name="entities">objet contenant les entités associées à la requete SQL</param>
        public void AddToCache(TCachedQuery cachedQuery, IEnumerable<TEntity> entities)
        {
            AddToCache(cachedQuery, entities, AddToCacheMode.AddIfNotExists);
        }

        /// <summary>
        /// Ajout une liste d'entité associé à une requete dans le système de cache.
        /// </summary>
        /// <param name="cachedQuery">Query cachée utilisée pour le cache</param>
        /// <param name="entities">Liste d'entités résultant de la Query.</param>
        /// <param name="mode">Mode d'ajout dans le cache.</param>
        public void AddToCache(TCachedQuery cachedQuery, IEnumerable<TEntity> entities, AddToCacheMode mode)
        {
            // AddIfNotExists leaves an existing entry untouched; AddOrSet always writes.
            if (mode == AddToCacheMode.AddOrSet || !QueriesCache.ContainsQuery(cachedQuery))
            {
                QueriesCache.AddQuery(cachedQuery, entities);
            }
        }

        /// <summary>Methode permettant de clear entièrement le cache (pour des raisons de performances)</summary>
        public void ClearCache()
        {
            QueriesCache.Clear();
        }

        /// <summary>
        /// Permet de supprimer les entités gràce à la requete passée en parametre
        /// </summary>
        /// <param name="query">objet contenant les champs de la requete SQL passée en parametre servant de cle pour supprimer dans le cache</param>
        public void ClearCacheByQuery(TQuery query)
        {
            // The query is converted the same way as in GetEntities, so it removes the same cache
            // entry.
            TCachedQuery cachedQuery = ConvertToCachedQuery(query);
            QueriesCache.RemoveQuery(cachedQuery);
        }

        /// <summary>
        /// Methode permettant de supprimer une ou plusieurs entités dans le cache en passant la liste des KEYS qui leur est associée
        /// </summary>
        /// <param name="keys">liste des clés utilisées comme critère de suppression dans le cache</param>
        public void ClearCacheByKeys(IEnumerable<TTechnicalKey> keys)
        {
            // Removes the entities and drops every cached query that returned one of them, so
            // those queries are reloaded next time.
            QueriesCache.RemoveEntitiesAndQueriesByKeys(keys);
        }

        /// <summary>
        /// Methode permettant de supprimer une ou plusieurs entités dans le cache en passant la liste des KEYS qui leur est associée
        /// </summary>
        /// <param name="keys">liste des clés utilisées comme critère de suppression dans le cache</param>
        public void RemoveEntitiesByKeys(IEnumerable<TTechnicalKey> keys)
        {
            // Removes the entities but keeps the cached queries, trimmed of those entities.
            QueriesCache.RemoveEntitiesByKeys(keys);
        }

        /// <summary>
        /// Methode permettant d'avoir la liste des entités gérée par le cache 
        /// </summary>
        /// <returns>la liste des entités </returns>
        public IEnumerable<TEntity> GetEntities()
        {
            return QueriesCache.GetEntities();
        }

        /// <summary>
        /// permet de convertir X clé d'entité en X entité
        /// </summary>
        /// <param name="key">La clé technique d'une entité</param>
        /// <returns>l'entité associé à la clé technique de l'entité passée en parametre</returns>
        public TEntity KeyToEntity(TTechnicalKey key)
        {
            // Returns null when the key is not cached.
            return QueriesCache.GetEntity(key);
        }


        /// <summary>default constructor</summary>
        protected QueryBusinessDataProviderBase()
        {
        }
    }
}
