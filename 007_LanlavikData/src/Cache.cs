using System;
using System.Collections.Generic;
using System.Diagnostics;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
	/// <summary>
	/// Cache concept: Minimize access to the network
	/// This implementation is for caching a referential based on a technical ID
	/// </summary>
	/// <typeparam name="TTechnicalKey">Type of the key, ex: int for an ID</typeparam>
	/// <typeparam name="TEntity">Type of the entities to cache</typeparam>
	/// <example>
	/// The example below show the usage of the cache.
	/// For this sample we assume that is a default implementation for sqlserver found in the DAL.
	/// 
	/// <code title="cache Sample">
	/// <![CDATA[
	/// 
	/// // CountryCache declaration  
	/// public class CountryCache : Cache<int, Country>
	/// {
	///    // Inherited methods from BaseCache can't be used from outside this class  
	///    // Implement the public methods that we need.
	///    public List<Country> GetByIds(List<int> countryIds)  
	///    {  
	///       List<Country> countries;  
	///       List<int> keysNotInCache;  
	///       function.GetByTechnicalKeys(countryIds, out countries, out keysNotInCache);    
	///       return countries;  
	///    }  
	///  	  
	///    public Country GetById(int countryId)  
	///    {  
	///       Country country;  
	///       if (function.TryGetByTechnicalKey(countryId, out country))  
	///          return country;  
	///       return null;  
	///    }
	///  	  
	///    public List<Country> GetAll()  
	///    {  
	///       if (function.State != CacheState.Complete)  
	///       {  
	///         // Go in the DAL to retrieve all entities
	///         List<Country> countries = CountryDB.GetList();  
	///         function.Add(countries);  
	///         function.State = CacheState.Complete;  
	///         return Country;  
	///       }  
	///       else  
	///       {  
	///         // All entities already in the cache.
	///         return function.GetValues();  
	///       }
	///    } 
	/// }
	///  	  
	/// // Component usage
	/// // Used in the manager 
	/// public static class CountryManager  
	/// {  
	///    public static List<Country> GetCountries()  
	///    {  
	///       // Go in the cache
	///       return CountryCache.GetAll();  
	///    }  
	///  	  
	///    public static List<Country>GetCountriesByIds(List<int> countryIds)  
	///    {  
	///       // Go in the cache  
	///       return CountryCache.GetByIds(countryIds);  
	///    }  
	/// }
	/// ]]>
	/// </code>
    /// </example>
	public class Cache<TTechnicalKey, TEntity> : DescriptableObjectBase, ICache where TEntity : class
	{
		#region Public methods

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Cache{TTechnicalKey, TEntity}"/> class.
		/// </summary>
		public Cache()
		{
			this._values = new Dictionary<TTechnicalKey, TEntity>();
			// Each new cache is registered with CacheHelper when it is built.
			CacheHelper.RegisterCache(this);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Cache{TTechnicalKey, TEntity}"/> class.
		/// </summary>
		public Cache(IEqualityComparer<TTechnicalKey> comparer)
		{
			this._values = new Dictionary<TTechnicalKey, TEntity>(comparer);
			CacheHelper.RegisterCache(this);
		}

		#endregion	//Constructors

		#region Methods

		#region Getters


		/// <summary>
		/// Tries to extract an entity from the cache.
		/// </summary>
		/// <param name="technicalKey">The key to find in the cache (can be a key generated with <see cref="Lanlavik.Data.EntityKey.GetKey"/>).</param>
		/// <param name="result">The entity or null if not found in the cache.</param>
		/// <returns>True if the entity was extracted from the cache</returns>
		public bool TryGetByTechnicalKey(TTechnicalKey technicalKey, out TEntity result)
		{
			return this._values.TryGetValue(technicalKey, out result);
		}

		/// <summary>
		/// Extracts entities from the cache and provides also missing keys.
		/// </summary>
		/// <param name="technicalKeys">The keys to find in the cache (can be keys generated with <see cref="Lanlavik.Data.EntityKey.GetKey"/>).</param>
		/// <param name="entities">The out entities found in the cache.</param>
		/// <param name="keysNotInCache">The out keys not found in the cache.</param>
		public void GetByTechnicalKeys(IEnumerable<TTechnicalKey> technicalKeys, out IEnumerable<TEntity> entities, out IEnumerable<TTechnicalKey> keysNotInCache)
		{
			entities = new List<TEntity>();
			keysNotInCache = new List<TTechnicalKey>();
			foreach (var key in technicalKeys)
			{
				// Found entities and missing keys keep the input order; a key given twice appears
				// twice.
				if (this.ContainsByTechnicalKey(key))
				{
					((List<TEntity>)entities).Add(this.GetByTechnicalKey(key));
				}
				else
				{
					((List<TTechnicalKey>)keysNotInCache).Add(key);
				}
			}
		}

		/// <summary>
		/// Extracts an entity from the cache.
		/// </summary>
		/// <param name="technicalKey">The key to find in the cache (can be a key generated with <see cref="Lanlavik.Data.EntityKey.GetKey"/>).</param>
		/// <returns>The cached entity</returns>
		public TEntity GetByTechnicalKey(TTechnicalKey technicalKey)
		{
			// A missing key throws ArgumentException, not KeyNotFoundException.
			if (!this.ContainsByTechnicalKey(technicalKey))
				throw new ArgumentException("Clé non trouvée dans le cache");
			return this._values[technicalKey];
		}

		#endregion

		#region Accessible Methods

		/// <summary>
		/// Gets all the values contained in the cache
		/// </summary>
		public IEnumerable<TEntity> Values
		{
			get
			{
				return this._values.Values;
			}
		}

		/// <summary>
		/// Gets all the technical keys of all values stored in the cache
		/// </summary>
		public IEnumerable<TTechnicalKey> TechnicalKeys
		{
			get
			{
				return this._values.Keys;
			}
		}

		/// <summary>
		/// Indicates if an entity is cached (matched by its key)
		/// </summary>
		/// <param name="technicalKey">The key to find in the cache (can be a key generated with <see cref="Lanlavik.Data.EntityKey.GetKey"/>).</param>
		public bool ContainsByTechnicalKey(TTechnicalKey technicalKey)
		{
			return _values.ContainsKey(technicalKey);
		}

		/// <summary>
		/// Adds an entity in cache if it not already in (using its key)
		/// </summary>
		/// <param name="entity">New item.</param>
		public virtual void Add(TEntity entity)
		{
			if (entity != null)
			{
				// The entity's technical key must be of type TTechnicalKey, or this cast throws.
				this.Add((TTechnicalKey)EntityKey.GetKey(entity, KeyUsage.Technical), entity);
			}
		}

		/// <summary>
		/// Adds the specified entities in cache if they are not already in (using their key).
		/// </summary>
		/// <param name="entities">The entities.</param>
		public virtual void Add(IEnumerable<TEntity> entities)
		{
			if (entities != null)
			{
				foreach (TEntity entity in entities)
				{
					this.Add(entity);
				}
			}
			else
			{
				Trace.WriteLine("Entities null. Can't fill cache " + this.ToString());
			}
		}

		/// <summary>
		/// Clears this cache
		/// </summary>
		public virtual void Clear()
		{
			this._values.Clear();
			// Clearing makes the cache Partial, so a cache marked Complete must be filled again
			// before it is treated as full.
			this.State = CacheState.Partial;
		}

		/// <summary>
		/// Adds an entity in cache if it not present.
		/// </summary>
		/// <param name="technicalKey">
		/// New item technical key.
		/// <para>
		/// The key generated by <see cref="Lanlavik.Data.EntityKey.GetKey"/>.
		/// </para>
		/// </param>
		/// <param name="entity">New item.</param>
		public void Add(TTechnicalKey technicalKey, TEntity entity)
		{
			// Removing first makes Add replace an existing entry instead of throwing on a
			// duplicate key; in the derived cache this also drops the old business key.
			this.RemoveByTechnicalKey(technicalKey);
			this._values.Add(technicalKey, entity);
		}

		/// <summary>
		/// Removes a key and its associated value from the cache
		/// </summary>
		/// <param name="entity">Entity to remove.</param>
		public void Remove(TEntity entity)
		{
			this.RemoveByTechnicalKey((TTechnicalKey)EntityKey.GetKey(entity, KeyUsage.Technical));
		}

		/// <summary>
		/// Removes a key and its associated value from the cache
		/// </summary>
		/// <param name="technicalKey">
		/// Item technical key to remove.
		/// <para>
		/// The key generated by <see cref="Lanlavik.Data.EntityKey.GetKey"/>.
		/// </para>
		/// </param>
		public virtual void RemoveByTechnicalKey(TTechnicalKey technicalKey)
		{
			this._values.Remove(technicalKey);
		}

		#endregion	//Accessible Methods

		#endregion	//Methods

		#endregion	//Public Methods

		#region Private members

		#region Fields

		private Dictionary<TTechnicalKey, TEntity> _values;

		private CacheState _state = CacheState.Partial;

		#endregion	//Fields

		#region Properties

		/// <summary>
		/// Gets or sets the state of the cache : whether it is empty, partial or complete
		/// </summary>
		public CacheState State { get { return _state; } set { this._state = value; } }

		#endregion	//Properties

		#region ICache Members

		/// <summary>
		/// Gets the cache content.
		/// </summary>
		System.Collections.IEnumerable ICache.Contents
		{
			get 
			{ 
				// Copying into a new list means callers get a snapshot that does not change when
				// the cache does.
				List<TEntity> result = new List<TEntity>();
				foreach (TEntity entity in this.Values)
				{
					result.Add(entity); 
				}
				return result;
			}
		}
		#endregion

		#endregion	//Private members
	}

	/// <summary>
	/// Cache concept: Minimize access to the network
	/// This implementation is for caching a referential based on a technical AND a business ID
	/// </summary>
	/// <typeparam name="TTechnicalKey">Type of the technical key, ex: int for an ID</typeparam>
	/// <typeparam name="TBusinessKey">Type of the business key (Code, ID, Ref...), could be the same type than <typeparamref name="TTechnicalKey"/></typeparam>
	/// <typeparam name="TEntity">Type of the entities to cache</typeparam>
	/// <remarks>
	/// Should be used for table like Country, ThirdParty...
	/// </remarks>
	public class Cache<TTechnicalKey, TBusinessKey, TEntity> : Cache<TTechnicalKey, TEntity> where TEntity : class
	{
		#region Public methods

		public Cache()
		{
		}

		#endregion

		#region Accessible methods

		/// <summary>
		/// Gets all the business keys cached
		/// </summary>
		public IEnumerable<TBusinessKey> BusinessKeys
		{
			get
			{
				return this._valuesWithBusinessKey.Keys;
			}
		}

		/// <summary>
		/// Extracts an entity from the cache.
		/// </summary>
		/// <param name="businessKey">The business key (Code, ID, Ref...) associated to the wished entity</param>
		/// <param name="result">The out entity found in the cache.</param>
		/// <returns>True if the entity was extracted from the cache  False if the entity is not found in the cache</returns>
		public bool TryGetByBusinessKey(TBusinessKey businessKey, out TEntity result)
		{
			return this._valuesWithBusinessKey.TryGetValue(businessKey, out result);
		}

		/// <summary>
		/// Extracts an entity from the cache.
		/// </summary>
		/// <param name="businessKey">The business key (Code, ID, Ref...) associated to the wished entity</param>
		/// <returns>The wished entity</returns>
		public TEntity GetByBusinessKey(TBusinessKey businessKey)
		{
			TEntity result;
			if (!this.TryGetByBusinessKey(businessKey, out result))
				throw new ArgumentException("Clé non trouvée dans le cas");
			return result;
		}

		/// <summary>
		/// Checks if an entity is cached 
		/// </summary>
		/// <param name="businessKey">The business key (Code, ID, Ref...) associated to the wished key</param>
		/// <returns>True if the business key exists</returns>
		public bool ContainsByBusinessKey(TBusinessKey businessKey)
		{
			return this._valuesWithBusinessKey.ContainsKey(businessKey);
		}

		/// <summary>
		/// Removes a key and its associated value from the cache
		/// </summary>
		/// <param name="businessKey">The business key (Code, ID, Ref...) associated to the wished entity</param>
		public void RemoveByBusinessKey(TBusinessKey businessKey)
		{
			TEntity entity;
			if (this.TryGetByBusinessKey(businessKey, out entity))
			{
				// Both maps are cleared through the entity's own technical key, keeping them in
				// step.
				this.Remove((TTechnicalKey)EntityKey.GetKey(entity, KeyUsage.Technical), businessKey);
			}
		}

		/// <summary>
		/// Removes a key and its associated value from the cache
		/// </summary>
		/// <param name="technicalKey">The technical key to remove</param>
		public override void RemoveByTechnicalKey(TTechnicalKey technicalKey)
		{
			TEntity entity;
			if (this.TryGetByTechnicalKey(technicalKey, out entity))
			{
				// The business key is read from the stored entity, so the entry in the business
				// map goes too.
				this.Remove(technicalKey, (TBusinessKey)EntityKey.GetKey(entity, KeyUsage.Business));
			}
		}
		
		/// <summary>
		/// Removes a key and its associated value from the cache
		/// </summary>
		/// <param name="technicalKey">The technical key to remove</param>
		/// <param name="businessKey">The business key (Code, ID, Ref...) associated to the wished entity</param>
		private void Remove(TTechnicalKey technicalKey, TBusinessKey businessKey)
		{
			// base is called directly, since calling the override would look the entity up again.
			this._valuesWithBusinessKey.Remove(businessKey);
			base.RemoveByTechnicalKey(technicalKey);
		}

		/// <summary>
		/// Adds an entity to cache
		/// </summary>
		/// <param name="technicalKey">The technical key associated to the wished entity</param>
		/// <param name="businessKey">The business key (Code, ID, Ref...) associated to the wished entity</param>
		/// <param name="entity">The entity to add</param>
		public void Add(TTechnicalKey technicalKey, TBusinessKey businessKey, TEntity entity)
		{
			// The technical add runs first and drops any old entity with that key and its business
			// key; then any other entity holding this business key is removed from both maps.
			base.Add(technicalKey, entity);
			this.RemoveByBusinessKey(businessKey);
			this._valuesWithBusinessKey.Add(businessKey, entity);
		}

		/// <summary>
		/// Adds an entity to cache
		/// </summary>
		/// <param name="entity">The entity to add</param>
		public override void Add(TEntity entity)
		{
			// Unlike the base Add, a null entity is not skipped here; GetKey is called on it.
			this.Add((TTechnicalKey)EntityKey.GetKey(entity, KeyUsage.Technical), (TBusinessKey)EntityKey.GetKey(entity, KeyUsage.Business), entity);
		}

		/// <summary>
		/// Adds an entity to cache
		/// </summary>
		/// <param name="businessKey">The business key (Code, ID, Ref...) associated to the entity to add</param>
		/// <param name="entity">The entity to add</param>
		public void Add(TBusinessKey businessKey, TEntity entity)
		{
			this.Add((TTechnicalKey)EntityKey.GetKey(entity, KeyUsage.Technical), businessKey, entity);
		}

		/// <summary>
		/// Extracts entities from the cache and provides also the missing keys.
		/// <para>
		/// <list type="bullet">
		/// <item>
		///		<description>The entities list can be incomplete</description>
		///	</item>
		///	<item>
		///		<description>We know the wished keys not contained in the cache</description>
		///	</item>
		/// </list>
		/// </para>
		/// </summary>
		/// <param name="businessKeys">The keys to find in the cache</param>
		/// <param name="entities">The out entities found in the cache.</param>
		/// <param name="keysNotInCache">The out keys not found in the cache.</param>
		public void GetByBusinessKeys(IEnumerable<TBusinessKey> businessKeys, out IEnumerable<TEntity> entities, out IEnumerable<TBusinessKey> keysNotInCache)
		{
			entities = new List<TEntity>();
			keysNotInCache = new List<TBusinessKey>();

			foreach (var key in businessKeys)
			{
				if (this.ContainsByBusinessKey(key))
				{
					((List<TEntity>)entities).Add(this.GetByBusinessKey(key));
				}
				else
				{
					((List<TBusinessKey>)keysNotInCache).Add(key);
				}
			}
		}

		/// <summary>
		/// Removes all the items in cache
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			// Base Clear calls no removal per key, so the business map has to be emptied here as
			// well.
			this._valuesWithBusinessKey.Clear();
		}
		#endregion	//Accessible methods

		#region Private members

		#region Fields

		private Dictionary<TBusinessKey, TEntity> _valuesWithBusinessKey = new Dictionary<TBusinessKey, TEntity>();

		#endregion	//Fields

		#endregion //Private members
	}
}
