using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;
using Lanlavik.Runtime;
using Lanlavik.Reflection;

namespace Lanlavik.Data
{
    /// <summary>
    ///The EntityKey is used to identify an object.
    ///The entity Key can use multiple proprieties of the object.
    /// </summary>
    [Serializable,KnownType("GetKnownTypes")]
    public class EntityKey : ISerializable, IDeepCloneable, IDeepRestorable, IComparable
    {
        /// <summary>
        /// Extractors for properties marked as technical key, cached per entity type; filled only
        /// by EntityTypeCheck and guarded by _lock.
        /// </summary>
        static Dictionary<Type, KeyGenerator> _technicalKeyConverters = new Dictionary<Type, KeyGenerator>();
        static Dictionary<Type, KeyGenerator> _businessKeyConverters = new Dictionary<Type, KeyGenerator>();
        static readonly object _lock = new object();
        /// <summary>
        /// Dictionary&lt;string, object&gt; is always listed because GetObjectData stores the
        /// values as that type.
        /// </summary>
        static List<Type> _knowTypes = new List<Type> { typeof(Dictionary<string, object>) };

        private Type _entityType;
        private string _entityTypeName;
        private const string OnEntityTypeNameNotFoundEventName = "OnEntityTypeNameNotFound";

        /// <summary>
        /// Évènement qui se produit lorsque le type d'entité à partir d'une désérialisation n'a pas été trouvé
        /// </summary>
        public static event EventHandler<EntityTypeNameNotFoundEventArgs> OnEntityTypeNameNotFound;

        /// <summary>
        /// Recupere le type de l'objet
        /// </summary>
        internal Type EntityType
        {
            get
            {
                // After deserialization only the type name is known; the type is resolved lazily
                // on first access, so a missing assembly fails late rather than during
                // deserialization.
                if (_entityType == null
                    && !string.IsNullOrEmpty(_entityTypeName))
                {
                    // Handlers get one chance to supply a replacement name; if neither name
                    // resolves, _entityType stays null and the key compares only by its values.
                    GetEntityTypeAfterDeserialization();

                    EntityTypeCheck(_entityType);
                }

                return _entityType;
            }
        }

        /// <summary>
        /// Récupère le type à partir de son nom pendant une désérialisation
        /// </summary>
        private void GetEntityTypeAfterDeserialization()
        {
            _entityType = AssemblyUtils.GetType(_entityTypeName);

            if (_entityType == null)
            {
                var handler = OnEntityTypeNameNotFound;
                if (handler != null)
                {
                    var eventArgs = new EntityTypeNameNotFoundEventArgs { NotFoundTypeName = _entityTypeName };
                    handler(this, eventArgs);
                    if (!string.IsNullOrEmpty(eventArgs.ReplacementTypeName))
                    {
                        _entityType = AssemblyUtils.GetType(eventArgs.ReplacementTypeName);
                    }
                }
            }

            // The name is cleared only once resolution succeeds, so a failed lookup is retried on
            // the next access.
            if (_entityType != null)
            {
                _entityTypeName = string.Empty;
            }
        }

        /// <summary>
        /// Recupere une valeur de la clé à partir du nom de la propriete clé
        /// </summary>
        public object this[string keyPropertyName]
        {
            get
            {
                if (!_values.ContainsKey(keyPropertyName))
                {
                    throw new ArgumentOutOfRangeException("keyPropertyName");
                }
                return _values[keyPropertyName];
            }
        }


        /// <summary>
        /// Keys are ordered and compared ignoring case, so "Code" and "code" are the same entry and
        /// the enumeration order is stable for hashing and serialization.
        /// </summary>
        internal SortedDictionary<string, object> _values = new SortedDictionary<string, object>(StringComparer.Create(CultureInfo.InvariantCulture, true));

        private EntityKey()
        {
        }

        /// <summary>
        /// Creates an EntityKey from the specified information.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The context.</param>
        protected EntityKey(SerializationInfo info, StreamingContext context)
            : this()
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            _entityTypeName = (string)info.GetValue("EntityType", typeof(string));

            Dictionary<string, object> value;
            // The values come back as the plain Dictionary written by GetObjectData; a missing
            // entry makes the cast yield null and the loop below throws.
            value = (info.GetValue("Values", typeof(Dictionary<string, object>))) as Dictionary<string, object>;

            foreach (var kp in value)
            {
                _values.Add(kp.Key, kp.Value);
            }
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="entityType"></param>
        public EntityKey(Type entityType)
        {
            EntityTypeCheck(entityType);
            _entityType = entityType;
        }

        /// <summary>
        /// Add a value for a key propertie name
        /// <remarks>
        /// attention la valeur de la clé doit implementé IEquatable
        /// </remarks>
        /// </summary>
        public void AddValue(string name, object value)
        {
            AddValue(name, value, KeyUsage.Technical);
        }

        /// <summary>
        /// The usage argument is not stored; technical and business values share one dictionary, so
        /// a name present in both throws on the second Add.
        /// </summary>
        private void AddValue(string name, object value, KeyUsage type)
        {
            _values.Add(name, value);
            // Any change to the values invalidates the cached hash.
            _hashCode = null;
        }

        /// <summary>
        /// Creates an entity Key from a given entity
        /// </summary>
        public static EntityKey Create(object entity)
        {
            Type entityType = entity.GetType();

            EntityTypeCheck(entityType);

            // The parameterless constructor is used because the type has just been checked;
            // technical values are loaded before business ones.
            EntityKey key = new EntityKey { _entityType = entityType };

            key.LoadValues(entity, KeyUsage.Technical);

            key.LoadValues(entity, KeyUsage.Business);

            return key;
        }

        /// <summary>
        /// Crée un délégué qui lit la valeur d'une propriété
        /// </summary>
        /// <param name="property">Propriété à lire</param>
        public static Delegate CreateExtractValueHandler(PropertyInfo property)
        {
            // Builds a strongly typed getter delegate; the property must have a public getter,
            // otherwise GetGetMethod returns null and delegate creation fails.
            return Delegate.CreateDelegate(
                        typeof(ExtractValueHandler<,>).MakeGenericType(property.DeclaringType,
                                property.PropertyType),
                        property.GetGetMethod());
        }

        /// <summary>
        /// Verifie si les properties de la clé sont présentes dans l'entité
        /// </summary>
        /// <param name="entity">Entité avec sa clé à verifier</param>
        /// <returns></returns>
        public static bool HasKeyAttribute(object entity)
        {
            bool hasKeyAttribute = false;
            Type entityType = null;
            if (entity != null)
            {
                entityType = entity.GetType();
                EntityTypeCheck(entityType);

                // True when at least one public property carries KeyAttribute, of either usage.
                hasKeyAttribute = _businessKeyConverters.ContainsKey(entityType)
                                  || _technicalKeyConverters.ContainsKey(entityType);
            }
            return hasKeyAttribute;
        }

        /// <summary>
        /// Scans the type once and caches its key extractors. A type with no key properties is
        /// never cached, so it is rescanned on every call.
        /// </summary>
        private static void EntityTypeCheck(Type entityType)
        {
            if (entityType != null)
            {
                lock (_lock)
                {
                    if (_businessKeyConverters.ContainsKey(entityType)
                        || _technicalKeyConverters.ContainsKey(entityType))
                    {
                        return;
                    }

                    var technicalExtractors = new KeyGenerator();
                    var businessExtractors = new KeyGenerator();

                    foreach (PropertyInfo property in entityType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
                    {
                        // Inherited attributes count, so key properties declared on a base class
                        // are picked up too.
                        var attribute = property.GetCustomAttributes(typeof(KeyAttribute), true);

                        if (attribute != null && attribute.Length > 0)
                        {
                            var keyAttribute = attribute[0] as KeyAttribute;

                            var hanlder = CreateExtractValueHandler(property);

                            switch (keyAttribute.Type)
                            {
                                case KeyUsage.Technical:
                                    technicalExtractors.AddExtractor(property.Name, hanlder);
                                    break;
                                case KeyUsage.Business:
                                    businessExtractors.AddExtractor(property.Name, hanlder);
                                    break;
                                default:
                                    throw new System.NotSupportedException();
                            }
                        }
                    }
                    // Only non-empty generators are registered; callers treat an absent entry as
                    // "no key of this usage".
                    if (technicalExtractors.GetExtractors().Count() > 0)
                        _technicalKeyConverters.Add(entityType, technicalExtractors);
                    if (businessExtractors.GetExtractors().Count() > 0)
                        _businessKeyConverters.Add(entityType, businessExtractors);
                }
            }
        }

        /// <summary>
        /// Recupere la methode permettant de récuperer une valeur de la
        /// clé d'une entité donnée
        /// </summary>
        private static Delegate GetExtractValueHandler(Type entityType, string keyPropertyName)
        {

            Delegate d = null;
            // Technical extractors take priority; a name declared as both usages resolves to the
            // technical getter.
            var generator = GetKeyGenerator(entityType, KeyUsage.Technical);
            if (generator != null && generator.GetExtractorNames().Contains(keyPropertyName))
            {
                d = generator.GetExtractor(keyPropertyName);
            }
            else
            {
                generator = GetKeyGenerator(entityType, KeyUsage.Business);
                if (generator != null && generator.GetExtractorNames().Contains(keyPropertyName))
                {
                    d = generator.GetExtractor(keyPropertyName);
                }
            }


            // Thrown when the key holds a name the entity type does not expose as a key property.
            if (d == null)
                throw new ArgumentOutOfRangeException("keyPropertyName");

            return d;
        }

        public static object GetKey(object entity)
        {
            return GetKey(entity, KeyUsage.Technical);
        }

        /// <summary>
        /// Recupere la clé d'une entité
        /// </summary>
        /// <param name="entity">Entité dont on souhaite récuperer la clé</param>
        public static object GetKey(object entity, KeyUsage type)
        {
            //Histoire d'avoir des huses sur les accès aux dictionaries

            lock (_lock)
            {
                // Throws NullReferenceException on a null entity, and KeyNotFoundException when
                // the type has no key of the requested usage.
                Type entityType = entity.GetType();
                EntityTypeCheck(entityType);
                switch (type)
                {
                    case KeyUsage.Technical:
                        return _technicalKeyConverters[entityType].GetKey(entity);
                    case KeyUsage.Business:
                        return _businessKeyConverters[entityType].GetKey(entity);
                    default:
                        throw new System.NotSupportedException();
                }
            }
        }

        private static KeyGenerator GetKeyGenerator(Type entityType, KeyUsage type)
        {
            lock (_lock)
            {
                switch (type)
                {
                    case KeyUsage.Technical:
                        if (_technicalKeyConverters.ContainsKey(entityType))
                        {
                            return _technicalKeyConverters[entityType];
                        }
                        break;
                    case KeyUsage.Business:
                        if (_businessKeyConverters.ContainsKey(entityType))
                        {
                            return _businessKeyConverters[entityType];
                        }
                        break;
                    default:
                        throw new System.NotSupportedException();
                }
            }
            return null;
        }

        /// <summary>
        /// Recupere le nom des properties de l'entité à prendre en compte pour la clé
        /// </summary>
        public static string[] GetKeyPropertyName(Type entityType, KeyUsage usage)
        {
            EntityTypeCheck(entityType);

            var keyGenerator = GetKeyGenerator(entityType, usage);
            if (keyGenerator != null)
            {
                return keyGenerator.GetExtractorNames().ToArray();
            }
            return null;
        }

        internal void LoadValues(object entity, KeyUsage type)
        {
            // Goes through EntityType so a deserialized key resolves its type first; returns
            // silently when no key of this usage exists.
            var generator = GetKeyGenerator(EntityType, type);

            if (generator == null) return;
            
            foreach (var extractor in generator.GetExtractors())
            {
                // DynamicInvoke passes the entity through reflection, so the delegate's declaring
                // type must match the entity's runtime type.
                _values.Add(generator.GetExtractorName(extractor), extractor.DynamicInvoke(entity));
            }
            _hashCode = null;
        }

        /// <summary>
        /// Renvoi true si l'entite passé en paramètre à la meme valeur de clé
        /// </summary>
        public bool Match(object entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            
            // The exact runtime type is compared; a derived-type instance never matches.
            if (EntityType != entity.GetType())
                return false;

            foreach(string temp in _values.Keys)
            {
                object val1 = _values[temp];

                Delegate generator = GetExtractValueHandler(this.EntityType, temp);
                object val2 = generator.DynamicInvoke(entity);

                // Two nulls count as equal; a single null is a mismatch.
                if (val1 != null || val2 != null)
                {
                    if (val1 == null || !val1.Equals(val2))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The type is written by name so it can be resolved, or replaced through
            // OnEntityTypeNameNotFound, when read back.
            info.AddValue("EntityType", AssemblyUtils.GetAlmostFullName(EntityType));
            // Copied into a plain Dictionary because that is the type listed among the known
            // types.
            info.AddValue("Values", _values.ToDictionary(kp=>kp.Key, kp=>kp.Value));
        }

        /// <summary>
        /// Determines whether the specified, System.Object, is equal to this instance.
        /// </summary>
        /// <param name="obj">The System.Object to compare with this instance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified System.Object is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            EntityKey other = obj as EntityKey;

            // Equal counts together with every name of other found here mean both keys hold the
            // same set of names.
            if (other == null || other._values.Count != this._values.Count)
            {
                return false;
            }

            // Both sides go through EntityType, which forces lazy resolution of deserialized keys
            // before the types are compared.
            if (this.EntityType != other.EntityType)
            {
                return false;
            }

            foreach (var pair in other._values)
            {
                if (!this._values.ContainsKey(pair.Key))
                {
                    return false;
                }

                object thisValue = this._values[pair.Key];

                if (thisValue == null)
                {
                    if (pair.Value == null)
                        continue;
                    return false;
                }

                if (!thisValue.Equals(pair.Value))
                {
                    return false;
                }
            }
            return true;
        }

        private int? _hashCode = null;
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // The cached hash is reset by AddValue and LoadValues. Null values are skipped, so a
            // null entry and an absent entry add the same amount.
            if (this._hashCode == null)
            {
                this._hashCode = 17;
                foreach (var value in this._values.Values)
                {
                    if (value != null)
                    {
                        // Values are taken in sorted-name order, e.g. a single value with hash 5
                        // gives 17*23+5 = 396 before the type is mixed in.
                        this._hashCode = this._hashCode * 23 + value.GetHashCode();
                    }
                }

                // The type is hashed by FullName, which stays consistent with Equals because
                // Equals compares the Type itself.
                if (this.EntityType != null)
                {
                    this._hashCode = this._hashCode * 23 + this.EntityType.FullName.GetHashCode();
                }
            }
            return (int)this._hashCode;
        }


        /// <summary>
        /// Create a new EntityKey as an exact copy of the original EntityKey.
        /// </summary>
        /// <returns>A new copy of the EntityKey with the same values as the current instance.</returns>
        public object Clone()
        {
            // The values are shared, not copied; mutable key values stay common to both keys.
            EntityKey clonedKey = new EntityKey(EntityType);
            foreach (var value in this._values)
            {
                clonedKey.AddValue(value.Key, value.Value);
            }
            return clonedKey;
        }


        /// <summary>
        /// For internal use only. Restore this instance to the same values as the specified EntityKey.
        /// </summary>
        /// <param name="clonedValue">EntityKey to use to restore the values of this instance.</param>
        protected void Restore(object clonedValue)
        {
            EntityKey original = (EntityKey)clonedValue;
            // Cleared first so AddValue does not throw on names already present.
            this._values.Clear();
            foreach (var value in original._values)
            {
                this.AddValue(value.Key, value.Value);
            }
        }

        void IDeepRestorable.Restore(object clonedValue)
        {
            this.Restore(clonedValue);
        }

        int IComparable.CompareTo(object obj)
        {
            // Ordering comes from hash codes only: two unequal keys with the same hash both return
            // -1, so the order is not consistent for sorting. A null obj throws.
            if (!this.Equals(obj))
            {
                if (obj.GetHashCode() > this.GetHashCode())
                {
                    return 1;
                }
                return -1;
            }
            return 0;
        }

        [System.Diagnostics.Conditional("DEBUG")]
        static internal void CheckKeyAttribute(object entity)
        {
            if (entity != null)
            {
                Type entityType = entity.GetType();
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static Type[] GetKnownTypes()
        {
            // Resolved by name through KnownType("GetKnownTypes") during data-contract
            // serialization.
            return _knowTypes.ToArray();
        }

        /// <summary>
        /// Register a Type in KnowType of the service
        /// </summary>
        /// <param name="type">Type to Register</param>
        public static void RegisterKnownType(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            // Not locked and not deduplicated; registrations are expected to finish before
            // serialization starts.
            _knowTypes.Add(type);
        }
    }

}
