using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using Lanlavik.Data.MetaData;

namespace Lanlavik.Data
{
    /// <summary>
    /// Provides a proxy of an <see cref="Lanlavik.Data.MetaData.Entity"/>
    /// The proxy is an generic data holder for entity which does not have in-memory tied <see cref="Type"/>
    /// It provides a generic access of the data of an instance of a given <see cref="EntityRecord"/>
    /// </summary>
	[DebuggerDisplay("DynamicEntity : {BusinessName}")]
	public sealed class DynamicEntity
    {
        private string _businessName;
        /// <summary>
        /// Each instance gets a new Guid, so the key reflects identity, not content. Two entities
        /// holding the same values still have different keys.
        /// </summary>
        private readonly Guid _dynamicEntityKey = Guid.NewGuid();
        /// <summary>
        /// Keys use the default ordinal comparer, so property names are case-sensitive.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public DynamicEntity()
        { }


        public DynamicEntity(string name)
            : this()
        {
            _businessName = name;
        }

        /// <summary>
        /// Key in this dictionary cannot be the database column name of this property as this is specific to db
        /// But may be the name of the property
        /// </summary>
        [Key]
        [NotifyPropertyChangedOptions(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Guid DynamicEntityKey
        {
            get { return _dynamicEntityKey; }
        }

        

        /// <summary>
        /// In case of an entity provider at higher layer (e.g : ORM), this class would be used just to
        /// fetch and map a rowset from database (Refer to IDataReader) to a concrete type of entity. Use of BusinssName
        /// will be useless at this time since all the possible entity types can be resolved at hadnd. Once this entities are loaded,
        /// their type description can also be built atruntime. At this time, we may even implement an unmapped assembly
        /// which would encapsule these rerootypes not yet implemented, and this will contain members descriptions to allow embeeded 
        /// the type into a winforms content and visualize it
        /// </summary>
        public string BusinessName
        {
            get { return _businessName; }
            internal set { _businessName = value; }
        }
        

        /// <summary>
        /// This returns the live dictionary, and changes made through it are seen by GetValue.
        /// </summary>
        internal Dictionary<string, object> Values
        {
            get { return _values; }
        }

        public TType GetValue<TType>(string propertyName)
        {
            // An unknown property name throws KeyNotFoundException. A stored null, or a value of
            // another type, returns default(TType) with no conversion; for example, an int read as
            // long gives 0.
            var value = Values[propertyName];
            if (value is TType)
            {
                return (TType)value;
            }

            return default(TType);
        }

        public void SetValue(string propertyName, object value)
        {
            // This adds a new value or overwrites an existing one, and null is stored as is.
            Values[propertyName] = value;
        }

        /// <summary>
        /// Creates a bound child entity for scpecified property
        /// </summary>
        /// <remarks>
        /// Since the childPropertyName denotes a relationship, this method will not create a completly empty
        /// child entity, but it will set its freign key on this property with values of parent item 
        /// </remarks>
        /// <param name="childPropertyName"></param>
        /// <returns></returns>
        public DynamicEntity CreateChildEntity(string childPropertyName)
        {
            var description = DynamicViewTypeDescription.GetTypeDescription(this);

            // GetType() here is always DynamicEntity, so the message differs only by BusinessName.
            if (description == null)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "The {0} has failed to retrieve the description for the business concept '{1}'.", GetType(), BusinessName));
            }
            return description.CreateChildEntity(childPropertyName);
        }
    }
}
