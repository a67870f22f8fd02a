using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lanlavik.ComponentModel;
using Lanlavik.ComponentModel.Internal;

namespace Lanlavik.Data
{
    /// <summary>
    /// QueryCache permet de gerer le cache associé à un QueryBusinessDataProvider 
    /// </summary>
    /// <typeparam name="TEntityKey">Class Technique représentant la clé unique de l'entité utilisé comme clé primaire pour le cache</typeparam>
    /// <typeparam name="TEntity">Entité Business Objet</typeparam>
    /// <typeparam name="TQuery">Class Representant les infos nécessaires à une requete SQL</typeparam>
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes")]
    public class QueryCache<TEntityKey, TEntity, TQuery> : DescriptableObjectContextOwnerBase, ICache where TEntity : class
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public QueryCache()
        {
            // Enregstrement du cache des requetes
            CacheHelper.RegisterCache(this);
        }

        /// <summary>
        /// These flags track whether each inner cache has been touched, so Clear does not create
        /// caches that were never used.
        /// </summary>
        private bool _entitiesCacheLoaded = false;
        private bool _queriesCacheLoaded = false;
        private Cache<TEntityKey, TEntity> EntitiesCache
        {
            get
            {
                // Reading the property counts as loading it, even if only a lookup follows.
                _entitiesCacheLoaded = true;
                return InstanceFor<Cache< TEntityKey, TEntity>>(((QueryCacheDescription<TEntityKey, TEntity, TQuery>)AssociatedDescription).EntitiesCacheDescription);
            }
        }

        /// <summary>Contient les liste d'entité en fonction des requetes</summary>
        private Cache<TQuery, IEnumerable<TEntity>> QueriesCache
        {
            get
            {
                _queriesCacheLoaded = true;
                return InstanceFor<Cache<TQuery, IEnumerable<TEntity>>>(((QueryCacheDescription<TEntityKey, TEntity, TQuery>)AssociatedDescription).QueriesCacheDescription);
            }
        }

        /// <summary>
        /// Retourne le détail du contenu du cache (question iso-implémentation de l'interface iCache)
        /// </summary>
        public IEnumerable Contents { get { return ((ICache)EntitiesCache).Contents; } }

        /// <summary>
        /// Methode permettant d'ajouter la liste des entités passée en parametre dans le cache
        /// </summary>
        /// <param name="entities">la liste des entités à ajouter dans le cache</param>
        public void AddEntities(IEnumerable<TEntity> entities)
        {
            // Permet de stocker l'entité dans le dictionnaire
            EntitiesCache.Add(entities);
        }

        /// <summary>
        /// Methode permettant d'ajouter la requete et la liste des entités passée en parametre dans le cache
        /// </summary>
        /// <param name="query">requete SQL passée en parametre</param>
        /// <param name="entities">liste des entités attachée à la requete SQL</param>
        public void AddQuery(TQuery query, IEnumerable<TEntity> entities)
        {
            // Permet d'ajouter la requete dans le Cache des requetes
            QueriesCache.Add(query, entities);
            // Permet de stocker l'entité dans le dictionnaire
            EntitiesCache.Add(entities);
        }

        /// <summary>
        /// Methode permettant de vider le cache 
        /// </summary>
        public void Clear()
        {
            // On nettoie le cache des entités
            if (_entitiesCacheLoaded)
            {
                EntitiesCache.Clear();
                _entitiesCacheLoaded = false;
            }
            // On nettoie le cache des requetes associées aux entités
            if (_queriesCacheLoaded)
            {
                QueriesCache.Clear();
                _queriesCacheLoaded = false;
            }
        }
        /// <summary>
        /// Methode permettant de vérifier si la requete est présente dans le cache
        /// </summary>
        /// <param name="query">requete SQL passée en parametre</param>
        /// <returns>valeur booléenne exprimant si la requete est présente dans le cache ou non</returns>
        public bool ContainsQuery(TQuery query)
        {
            // Matching uses the description's comparer, because the queries cache description is
            // built with this QueryCacheDescription as its comparer.
            return QueriesCache.ContainsByTechnicalKey(query);
        }
        /// <summary>
        /// Methode permettant de vérifier si l'entité est présente dans le cache
        /// </summary>
        /// <param name="entityId">clé de l'entité</param>
        /// <returns>valeur booléenne exprimant si l'entité liée à cette clé éxiste ou non dans le cache</returns>
        public bool ContainsEntity(TEntityKey entityId)
        {
            return EntitiesCache.ContainsByTechnicalKey(entityId);
        }
        /// <summary>
        /// Methode permettant de retourner la liste des entités en passant la requete SQL associée en parametre
        /// </summary>
        /// <param name="query">requete SQL passée en parametre</param>
        /// <returns>retourne la liste des entités exploitée en passant le crière de la requete SQL</returns>
        public IEnumerable<TEntity> GetEntitiesByQuery(TQuery query)
        {
            IEnumerable<TEntity> result;
            // The TryGet result is ignored, so a missing query gives null.
            QueriesCache.TryGetByTechnicalKey(query, out result);
            return result;
        }
        /// <summary>
        /// Methode permettant de retourner la liste des entités
        /// </summary>
        /// <returns>retourne la liste des entités exploitée</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IEnumerable<TEntity> GetEntities()
        {
            return EntitiesCache.Values;
        }
        /// <summary>
        /// Methode permettant de retourner une entité sur base de sa clé
        /// </summary>
        /// <param name="entityId">clé de l'entité à retourner par le cache</param>
        /// <returns>retourne une entité exploitée par le cache sur base de sa clé</returns>
        public TEntity GetEntity(TEntityKey entityId)
        {
            TEntity entity;
            EntitiesCache.TryGetByTechnicalKey(entityId, out entity);
            return entity;
        }
        /// <summary>
        /// Methode permettant de supprimer une ou plusieurs entités passées en paramètre
        /// </summary>
        /// <param name="entitiesKeys">liste des entités à supprimer sur base de leur clé</param>
        public void RemoveEntitiesByKeys(IEnumerable<TEntityKey> entitiesKeys)
        {
            if (entitiesKeys == null)
            {
                throw new ArgumentNullException("entitiesKeys");
            }

            // Suppression de toutes les entités du cache
            foreach (TEntityKey key in entitiesKeys) EntitiesCache.RemoveByTechnicalKey(key);

            // Suppression des entités des requetes
            // On parcours les requetes
            foreach (TQuery query in QueriesCache.TechnicalKeys.ToArray())
            {
                IEnumerable<TEntity> queryEntities = QueriesCache.GetByTechnicalKey(query);
                List<TEntity> correctEntities = RemoveByEntityKey(queryEntities, entitiesKeys);
                int count = correctEntities.Count();

                // A query is rewritten only when its list shrank; for example 5 entities with 2
                // removed keys gives 3, and the entry is replaced.
                if (count != queryEntities.Count())
                {
                    QueriesCache.RemoveByTechnicalKey(query);
                    QueriesCache.Add(query, correctEntities);
                }
            }

        }

        /// <summary>Supprime également les queries associées au cache</summary>
        /// <param name="entitiesKeys">Les entités a supprimer du cache</param>
        public void RemoveEntitiesAndQueriesByKeys(IEnumerable<TEntityKey> entitiesKeys)
        {
            if (entitiesKeys == null)
            {
                throw new ArgumentNullException("entitiesKeys");
            }
            HashSet<TQuery> queriesToRemove = new HashSet<TQuery>();

            // Suppression de toutes les entités du cache
            foreach (TEntityKey key in entitiesKeys)
            {
                EntitiesCache.RemoveByTechnicalKey(key);

                // On parcours les requetes
                foreach (TQuery query in QueriesCache.TechnicalKeys)
                {
                    if (!queriesToRemove.Contains(query)) // si la requete doit être supprimé on ne va pas plus loin
                    {
                            // Compares with Equals on the technical key, so each cached entity
                            // must return a non-null key.
                            if (QueriesCache.GetByTechnicalKey(query).FirstOrDefault(entity => EntityKey.GetKey(entity, KeyUsage.Technical).Equals(key)) != null)
                            {
                                queriesToRemove.Add(query);
                            }
                        
                    }

                }
            }

            // On supprime les requetes qui correspondent à nos entités
            foreach (TQuery query in queriesToRemove)
            {
                RemoveQuery(query);
            }

        }


        /// <summary>
        /// Methode permettant de supprimer une requete associée a des entités passées en paramètre
        /// </summary>
        /// <param name="query">requete SQL à supprimer</param>
        public void RemoveQuery(TQuery query)
        {
            QueriesCache.RemoveByTechnicalKey(query);
        }

        /// <summary>
        /// Methode permettant d'ajouter une entité à une requete en passant les objets en parametres
        /// </summary>
        /// <param name="query">requete SQL</param>
        /// <param name="entity">entité passée en parametre</param>
        public void AddEntityByQuery(TQuery query, TEntity entity)
        {
            List<TEntity> newEntities;
            // On verifie que le cache contient la requete
            if (QueriesCache.ContainsByTechnicalKey(query))
            {
                // Copies to a new list so the cached sequence is never changed in place.
                newEntities = GetEntitiesByQuery(query).ToList();

            }
            else
            {
                newEntities = new List<TEntity>();
            }
            // aucun test si l'entité n'est pas déjà dans la liste car théoriquement elle n'y est pas si le cache fonctionne bien
            newEntities.Add(entity);
            // Ajout à la fois de l'entité et de la liste d'entité
            AddQuery(query, newEntities);
        }
        /// <summary>
        /// Methode permettant d'ajouter une entité à une requete en passant les objets en parametres 
        /// </summary>
        /// <param name="query">requete SQL</param>
        /// <param name="entities">entité passée en parametre</param>
        public void AddRangeEntitiesByQuery(TQuery query, IEnumerable<TEntity> entities)
        {
            // On verifie que le cache contient la requete
            if (QueriesCache.ContainsByTechnicalKey(query))
            {
                List<TEntity> newEntities = GetEntitiesByQuery(query).ToList();
                newEntities.AddRange(entities);
                // Ajout à la fois de l'entité et de la liste d'entité
                AddQuery(query, newEntities);
            }
            else
            {
                AddQuery(query, entities);
            }
        }
        static private List<TEntity> RemoveByEntityKey(IEnumerable<TEntity> entities, IEnumerable<TEntityKey> entitiesKeysToRemove)
        {
            return
                entities.Where(
                    entity =>
                    !entitiesKeysToRemove.Contains((TEntityKey)EntityKey.GetKey(entity, KeyUsage.Technical))).ToList();
        }

        /// <summary>
        /// Met à jour l'entité dans le cache
        /// </summary>
        public void UpdateEntityByQuery(TQuery query, TEntity entity)
        {
            if (QueriesCache.ContainsByTechnicalKey(query))
            {
                IEnumerable<TEntity> queryEntities = QueriesCache.GetByTechnicalKey(query);
                List<TEntityKey> entitiesKeys = new List<TEntityKey>();
                entitiesKeys.Add((TEntityKey)EntityKey.GetKey(entity, KeyUsage.Technical));
                // Replaces any entity with the same technical key, so updating an existing entity
                // keeps the list size unchanged.
                List<TEntity> correctEntities = RemoveByEntityKey(queryEntities, entitiesKeys);
                correctEntities.Add(entity);
                QueriesCache.Add(query, correctEntities);
                EntitiesCache.Add(entity);
            }
            else // On ajoute cette entité tout en bloc
            {
                List<TEntity> entities = new List<TEntity>();
                entities.Add(entity);
                AddQuery(query, entities);
            }
        }
    }
}
