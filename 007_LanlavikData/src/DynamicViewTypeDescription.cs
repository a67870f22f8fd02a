/*
 * Maps column descriptions to a shape for DynamicEntity objects, then moves data between that
 * shape, data readers and streams. GetOrCreateTypeDescription builds a description from a
 * ColumnDescriptionCollection, resolving child descriptions for object columns first. It then
 * returns an equal description already held in a static cache keyed by business name, or registers
 * the new one. Convert turns each reader row into a DynamicEntity, replacing DBNull with per-type
 * defaults and recursing into nested readers through child descriptions. CreateStream writes
 * entities into a DataContainer over a MemoryStream; the streams for nested columns are tracked in
 * static fields until the outermost call ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Lanlavik.Data
{
    /// <summary>
    /// Instances are compared by reference in the cache, so code that needs a shared description
    /// must go through GetOrCreateTypeDescription instead of constructing one; the debugger shows
    /// the business name.
    /// </summary>
    [DebuggerDisplay("DynamicViewTypeDescription : {BusinessName}")]
    internal sealed class DynamicViewTypeDescription
    {
        #region Propriétés et attributs privés

        /// <summary>
        /// Several descriptions can share one business name when their columns differ, hence a list
        /// per name; entries are only ever added, never removed.
        /// </summary>
        private static readonly Dictionary<string, List<DynamicViewTypeDescription>> _alreadyCreatedByBusinessName = new Dictionary<string, List<DynamicViewTypeDescription>>();
        /// <summary>
        /// Streams created by nested CreateStream calls for reference and collection columns; they
        /// stay open until the outermost call finishes, because the parent container holds readers
        /// over them.
        /// </summary>
        private static readonly List<Stream> _tempStreams = new List<Stream>();

        /// <summary>
        /// Column lookup by name, filled by the constructor; a duplicate column name makes
        /// Dictionary.Add throw ArgumentException there.
        /// </summary>
        private readonly Dictionary<string, ColumnDescription> _propertiesColumnDescriptions = new Dictionary<string, ColumnDescription>();
        /// <summary>
        /// Column order here defines PropertiesName order, the reader column positions Convert
        /// expects, and the cell indexes CreateStream writes.
        /// </summary>
        private readonly ColumnDescriptionCollection _columnDescriptions;
        private readonly ReadOnlyCollection<string> _propertiesName;
        /// <summary>
        /// Stays null until ChildsTypeDescription is first read; GetOrCreateTypeDescription tests
        /// the field directly so it does not allocate an empty dictionary.
        /// </summary>
        private Dictionary<string, DynamicViewTypeDescription> _childsTypeDescription;
        /// <summary>
        /// Stream of the outermost CreateStream call in progress; null when no call is running,
        /// which is how a nested call knows it is not the first.
        /// </summary>
        private static Stream _firstStream;
        #endregion

        #region Contructeurs privés

        private DynamicViewTypeDescription()
        {

        }

        /// <summary>
        /// Copies the column names in collection order into PropertiesName and indexes each column
        /// by name, so both views stay in step for the object's lifetime.
        /// </summary>
        private DynamicViewTypeDescription(ColumnDescriptionCollection columnDescription)
        {
            _columnDescriptions = columnDescription;
            List<string> propertiesName = new List<string>(_columnDescriptions.Count);
            foreach (ColumnDescription columnName in _columnDescriptions)
            {
                propertiesName.Add(columnName.ColumnName);
                _propertiesColumnDescriptions.Add(columnName.ColumnName, columnName);
            }
            _propertiesName = new ReadOnlyCollection<string>(propertiesName);
        }
        #endregion

        #region Propriétés publiques

        public string BusinessName
        {
            get
            {
                return _columnDescriptions.Name;
            }
        }

        public ReadOnlyCollection<string> PropertiesName
        {
            get
            {
                return _propertiesName;
            }
        }

        /// <summary>
        /// Allocates on first read, so even a read of Count, as in
        /// CompareDynamicViewTypeDescription, leaves an empty dictionary behind.
        /// </summary>
        public Dictionary<string, DynamicViewTypeDescription> ChildsTypeDescription
        {
            get
            {
                if (_childsTypeDescription == null)
                {
                    _childsTypeDescription = new Dictionary<string, DynamicViewTypeDescription>();
                }
                return _childsTypeDescription;
            }
        }

        #endregion

        #region Méthodes prublies

        /// <summary>
        /// The child property must have a registered child description, otherwise the dictionary
        /// lookup throws KeyNotFoundException.
        /// </summary>
        public DynamicEntity CreateChildEntity(string childPropertyName)
        {
            DynamicEntity entity = new DynamicEntity();
            InitializeChildEntity(childPropertyName, entity);
            return entity;
        }

        public void InitializeChildEntity(string childPropertyName, DynamicEntity newEntity)
        {
            ChildsTypeDescription[childPropertyName].InitializeEntity(newEntity);
        }

        public DynamicEntity CreateEntity()
        {
            DynamicEntity newEntity = new DynamicEntity();
            InitializeEntity(newEntity);
            return newEntity;
        }

        /// <summary>
        /// Fills every property with its default; a Reference column recurses through
        /// CreateChildEntity, so a whole tree of nested entities is built at once.
        /// </summary>
        private void InitializeEntity(DynamicEntity newEntity)
        {
            newEntity.BusinessName = BusinessName;
            foreach (string propertyName in PropertiesName)
            {
                object value = GetDefaultValue(propertyName, this);
                newEntity.Values.Add(propertyName, value);
            }
        }

        internal ColumnDescription GetColumnDescription(string propertyName)
        {
            return _propertiesColumnDescriptions[propertyName];
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, and NotSupportedException for a
        /// DataReader column via ConvertToInputType.
        /// </summary>
        public Type GetPropertyType(string propertyName)
        {
            return ConvertToInputType(_propertiesColumnDescriptions[propertyName]);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the column carries no attributes.
        /// </summary>
        public IEnumerable<Attribute> GetPropertyAttributes(string propertyName)
        {
            if (_propertiesColumnDescriptions[propertyName] is PropertyWithAttributesDescription propertyWithAttribute)
            {
                return propertyWithAttribute.Attributes;
            }
            return null;
        }

        /// <summary>
        /// Default for one property: the calculated marker for calculated columns, a new child
        /// entity, an empty list, null for Nullable&lt;T&gt;, today's date for DateTime, and zero,
        /// false, Guid.Empty or an empty string otherwise. Any other type throws
        /// NotImplementedException. That includes byte[] and DateTimeOffset, which
        /// ConvertToInputType can return.
        /// </summary>
        private static object GetDefaultValue(string propertyName, DynamicViewTypeDescription typeDescription)
        {
            // Checked before the type, so a calculated column gets the marker string whatever its
            // declared type.
            if (typeDescription.GetColumnDescription(propertyName) is CalculatedValueColumnDescription)
            {
                return CalculatedValueColumnDescription.FieldCalculated.ToString();
            }

            Type type = typeDescription.GetPropertyType(propertyName);
            if (type == typeof(DynamicEntity))
            {
                return typeDescription.CreateChildEntity(propertyName);
            }
            // Only List<> and Nullable<> are handled here; any other generic type falls through
            // every check below and reaches the final throw.
            if (type.IsGenericType)
            {
                Type genericTypeDefinition = type.GetGenericTypeDefinition();
                if (genericTypeDefinition == typeof(List<>))
                {
                    Type argumentType = type.GetGenericArguments()[0];
                    if (argumentType == typeof(DynamicEntity))
                    {
                        return new List<DynamicEntity>();
                    }
                    // Example: a CollectionValues column whose first item description is int gives
                    // List<int>, and this creates an empty List<int>.
                    return Activator.CreateInstance(typeof(List<>).MakeGenericType(argumentType));
                }
                if (genericTypeDefinition == typeof(Nullable<>))
                {
                    return null;
                }
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Today;
            }
            if (type == typeof(Guid))
            {
                return Guid.Empty;
            }
            if (type == typeof(string))
            {
                return String.Empty;
            }
            if (type == typeof(int))
            {
                return 0;
            }
            if (type == typeof(bool))
            {
                return false;
            }
            if (type == typeof(decimal))
            {
                return 0M;
            }
            if (type == typeof(double))
            {
                return 0D;
            }
            if (type == typeof(float))
            {
                return 0F;
            }
            if (type == typeof(long))
            {
                return 0L;
            }
            if (type == typeof(short))
            {
                return (short)0;
            }
            if (type == typeof(uint))
            {
                return 0U;
            }
            if (type == typeof(ulong))
            {
                return 0UL;
            }
            if (type == typeof(ushort))
            {
                return (ushort)0;
            } 
            if (type == typeof(byte))
            {
                return (byte)0;
            }
            // Activator on an enum type yields its zero value, which may not be a declared member.
            if (type.IsEnum)
            {
                return Activator.CreateInstance(type);
            }
            throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture, "Type : {0} is not implemented", type.Name));
        }

        /// <summary>
        /// Scalar column types report their own CLR type; the three structural kinds map to
        /// DynamicEntity or list types.
        /// </summary>
        private static Type ConvertToInputType(ColumnDescription columnDecription)
        {
            switch (columnDecription.ColumnType)
            {
                case ColumnType.ByteArray:
                case ColumnType.AnsiString:
                case ColumnType.String:
                case ColumnType.Integer:
                case ColumnType.Long:
                case ColumnType.Date:
                case ColumnType.Boolean:
                case ColumnType.Byte:
                case ColumnType.Double:
                case ColumnType.Single:
                case ColumnType.DateTimeOffset:
                case ColumnType.Decimal:
                case ColumnType.Guid:
                case ColumnType.Enum:
                    return columnDecription.GetRealType();

                case ColumnType.Reference:
                    return typeof(DynamicEntity);

                case ColumnType.CollectionObjects:
                    return typeof(List<DynamicEntity>);

                case ColumnType.CollectionValues:
                    ListValuesColumnDescription listValueDescription = columnDecription as ListValuesColumnDescription;
                    // A column that is not a ListValuesColumnDescription, or that has no item
                    // description, falls back to List<object>; only the first item description
                    // sets the element type.
                    if (listValueDescription != null && listValueDescription.ColumnDescriptions.Any())
                    {
                        Type itemType = listValueDescription.ColumnDescriptions[0].GetRealType();
                        return typeof(List<>).MakeGenericType(itemType);
                    }
                    return typeof(List<object>);

                case ColumnType.DataReader:
                    throw new NotSupportedException(String.Format(CultureInfo.CurrentCulture, "The child relation {0} is incorrect with relation ColumnType.DataReader. Please use ColumnType : Reference, ListObjects or ListValues", columnDecription.ColumnName));

                default:
                    throw new NotImplementedException(columnDecription.ColumnType.ToString());
            }
        }
        #endregion

        #region Création de l'entity

        public static List<DynamicEntity> ConvertToListOfEntities(IDataReader dataReader, DynamicViewTypeDescription typeDescription)
        {
            return Convert(dataReader, typeDescription);
        }

        /// <summary>
        /// Reads every row of the reader, then returns the first entity, or null when there were no
        /// rows.
        /// </summary>
        public static DynamicEntity ConvertToEntity(IDataReader dataReader, DynamicViewTypeDescription typeDescription)
        {
            IList<DynamicEntity> values = Convert(dataReader, typeDescription);
            if (values.Count == 0)
            {
                return null;
            }
            return values[0];
        }

        /// <summary>
        /// Reader columns are read by position and matched to PropertiesName in order, so the query
        /// must return columns in exactly the description's column order.
        /// </summary>
        static List<DynamicEntity> Convert(IDataReader dataReader, DynamicViewTypeDescription typeDescription)
        {
            List<DynamicEntity> entities = new List<DynamicEntity>();
            while (dataReader.Read())
            {
                DynamicEntity entity = new DynamicEntity(typeDescription.BusinessName);
                int i = 0;
                //Pour chaque propriétés
                foreach (string propertyName in typeDescription.PropertiesName)
                {
                    // The entity key is the reader's column name, while defaults use the
                    // description's property name; they agree only when the names match.
                    string columnName = dataReader.GetName(i);
                    object value = dataReader.GetValue(i);

                    // A DBNull becomes the type default, so a null reference column yields a fresh
                    // child entity rather than null.
                    if (DBNull.Value.Equals(value))
                    {
                        value = GetDefaultValue(propertyName, typeDescription);
                    }

                    // Nested result sets arrive as IDataReader values and are converted through
                    // the child description found under the reader's column name.
                    IDataReader childReader = value as IDataReader;
                    if (childReader != null)
                    {
                        ColumnDescription columnDescription = typeDescription._propertiesColumnDescriptions[propertyName];
                        if (columnDescription.ColumnType == ColumnType.CollectionObjects)
                        {
                            value = ConvertToListOfEntities(childReader, typeDescription.ChildsTypeDescription[columnName]);
                        }
                        else if (columnDescription.ColumnType == ColumnType.CollectionValues)
                        {
                            IList list;
                            ListValuesColumnDescription listValueDescription = columnDescription as ListValuesColumnDescription;
                            if (listValueDescription != null && listValueDescription.ColumnDescriptions.Any())
                            {
                                list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(listValueDescription.ColumnDescriptions[0].GetRealType()));
                            }
                            else
                            {
                                list = new List<object>();
                            }

                            // A value list keeps only the first column of each child row.
                            while (childReader.Read())
                            {
                                list.Add(childReader.GetValue(0));
                            }
                            value = list;
                        }
                        else if (columnDescription.ColumnType == ColumnType.Reference)
                        {
                            value = ConvertToEntity(childReader, typeDescription.ChildsTypeDescription[columnName]);
                        }
                        else
                        {
                            // A nested reader in any other column kind, such as a scalar, is
                            // rejected.
                            throw new NotImplementedException();
                        }
                    }
                    entity.Values.Add(columnName, value);
                    i++;
                }
                entities.Add(entity);
            }
            return entities;
        }

        #endregion

        #region TypeDescription Management

        /// <summary>
        /// Matches cached descriptions with the same name and the same number of properties in any
        /// order; returns null, not an empty list, when none matches.
        /// </summary>
        static IList<DynamicViewTypeDescription> GetTypeDescription(string businessName, ICollection<string> propertiesName)
        {
            IList<DynamicViewTypeDescription> resultList = null;
            List<DynamicViewTypeDescription> listTypeDescription;
            if (_alreadyCreatedByBusinessName.TryGetValue(businessName, out listTypeDescription))
            {
                // Example: cached [A, B, C] matches a query of {C, A, B}; a query of {A, B, D}
                // breaks at D and is skipped.
                foreach (DynamicViewTypeDescription typeDescription in listTypeDescription.Where(i => i.PropertiesName.Count == propertiesName.Count))
                {
                    int currentValueIndex = 0;
                    foreach (string propertyName in propertiesName)
                    {
                        currentValueIndex++;
                        if (!typeDescription.PropertiesName.Contains(propertyName))
                        {
                            break;
                        }
                        // With equal counts, reaching the last index means every queried name was
                        // found; an empty property set never reaches this test and so never
                        // matches.
                        if (currentValueIndex == typeDescription.PropertiesName.Count)
                        {
                            if (resultList == null)
                            {
                                resultList = new List<DynamicViewTypeDescription>();
                            }
                            resultList.Add(typeDescription);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Only names are compared, not children, so the first match in registration order is
        /// returned; null means the shape was never registered.
        /// </summary>
        public static DynamicViewTypeDescription GetTypeDescription(DynamicEntity entity)
        {
            IList<DynamicViewTypeDescription> list = GetTypeDescription(entity.BusinessName, entity.Values.Keys);
            if (list != null)
            {
                return list[0];
            }
            return null;
        }

        public static DynamicViewTypeDescription GetOrCreateTypeDescription(ColumnDescriptionCollection columnDescriptions)
        {
            DynamicViewTypeDescription current = new DynamicViewTypeDescription(columnDescriptions);

            foreach (ColumnDescription columnDescription in columnDescriptions)
            {
                ObjectColumnDescription objectColumnDescription = columnDescription as ObjectColumnDescription;
                if (objectColumnDescription != null)
                {
                    // Child collections are resolved first, so the parent's child entries already
                    // point to cached instances before the parent itself is compared.
                    current.ChildsTypeDescription.Add(columnDescription.ColumnName, GetOrCreateTypeDescription((ColumnDescriptionCollection)objectColumnDescription.ColumnDescriptions));
                }
            }
            // May return an existing equal description and discard the one just built.
            return GetOrCreateTypeDescription(current);
        }

        /// <summary>
        /// Structural equality: same business name by ordinal comparison, same property names in
        /// the same order, and recursively equal children; column types are not compared.
        /// </summary>
        static bool CompareDynamicViewTypeDescription(DynamicViewTypeDescription description1, DynamicViewTypeDescription description2)
        {
            if (ReferenceEquals(description1, description2))
            {
                return true;
            }

            if (description1 == null || description2 == null || !String.Equals(description1.BusinessName, description2.BusinessName, StringComparison.Ordinal)
                || description1.PropertiesName.Count != description2.PropertiesName.Count || description1.ChildsTypeDescription.Count != description2.ChildsTypeDescription.Count)
            {
                return false;
            }


            for (int i = 0; i < description1.PropertiesName.Count; i++)
            {
                string propertyName = description1.PropertiesName[i];

                // Order matters here, unlike in the name lookup, so [A, B] and [B, A] are
                // different shapes.
                if (!propertyName.Equals(description2.PropertiesName[i]))
                {
                    return false;
                }

                DynamicViewTypeDescription typeDescription1;
                DynamicViewTypeDescription typeDescription2;
                // A property must have a child description in both or in neither; when both have
                // one, the two must compare equal.
                if (description1.ChildsTypeDescription.TryGetValue(propertyName, out typeDescription1))
                {
                    if (!description2.ChildsTypeDescription.TryGetValue(propertyName, out typeDescription2))
                    {
                        return false;
                    }
                    if (!CompareDynamicViewTypeDescription(typeDescription1, typeDescription2))
                    {
                        return false;
                    }
                    continue;
                }

                if (description2.ChildsTypeDescription.TryGetValue(propertyName, out typeDescription2))
                {
                    return false;
                }
            }
            return true;

        }
        #endregion

        #region Stream pour DataContainer
        /// <summary>
        /// Resolution order: the same instance already cached, then a structurally equal cached
        /// one, else register this one and its children.
        /// </summary>
        static DynamicViewTypeDescription GetOrCreateTypeDescription(DynamicViewTypeDescription typeDescription)
        {
            DynamicViewTypeDescription result = null;

            // On regarde la 1ère description crée pour le BusinessName
            List<DynamicViewTypeDescription> listTypeDescription;
            // List.Contains uses reference equality here, since this type defines no Equals
            // override.
            if (_alreadyCreatedByBusinessName.TryGetValue(typeDescription.BusinessName, out listTypeDescription) && listTypeDescription.Contains(typeDescription))
            {
                result = typeDescription;
            }

            if (result == null)
            {
                // on cherche dans les descriptions déjà crée (utf 19854)
                IList<DynamicViewTypeDescription> resultList = GetTypeDescription(typeDescription.BusinessName, typeDescription.PropertiesName);

                if (resultList != null)
                {
                    foreach (DynamicViewTypeDescription typeDescription1 in resultList)
                    {
                        // The first structurally equal candidate wins, following registration
                        // order.
                        if (CompareDynamicViewTypeDescription(typeDescription, typeDescription1))
                        {
                            result = typeDescription1;
                            break;
                        }
                    }
                }
            }


            if (result == null)
            {
                if (!_alreadyCreatedByBusinessName.ContainsKey(typeDescription.BusinessName))
                {
                    listTypeDescription = new List<DynamicViewTypeDescription>();
                    _alreadyCreatedByBusinessName.Add(typeDescription.BusinessName, listTypeDescription);
                }
                else
                {
                    listTypeDescription = _alreadyCreatedByBusinessName[typeDescription.BusinessName];
                }
                listTypeDescription.Add(typeDescription);


                if (typeDescription._childsTypeDescription != null)
                {
                    foreach (DynamicViewTypeDescription childTypeDescription in typeDescription.ChildsTypeDescription.Values)
                    {
                        // The returned instance is not written back into the child dictionary;
                        // children built by the collection overload are already cached, so this
                        // only finds them.
                        GetOrCreateTypeDescription(childTypeDescription);
                    }
                }

                result = typeDescription;
            }
            return result;
        }
        #endregion

        #region Un Stream une entity
        /// <summary>
        /// The entity's business name and property names must match a registered description, since
        /// the lookup gives null otherwise.
        /// </summary>
        public static Stream CreateStream(DynamicEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            DynamicViewTypeDescription typeDescription = GetTypeDescription(entity);
            return CreateStream(new List<DynamicEntity>(1) { entity }, typeDescription);
        }
        #endregion

        #region Collection d'enties

        public static Stream CreateStream(IList<DynamicEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException("entities");
            }

            // An empty list yields null rather than an empty stream.
            if (entities.Count == 0)
            {
                return null;
            }

            // Only the first entity sets the description, so every entity in the list must share
            // its shape.
            DynamicViewTypeDescription typeDescription = GetTypeDescription(entities[0]);
            return CreateStream(entities, typeDescription);
        }

        /// <summary>
        /// Each non-null item becomes one row, filled cell by cell between Append and Post; null
        /// items are skipped.
        /// </summary>
        static Stream CreateStream(IEnumerable datas, DynamicViewTypeDescription typeDescription)
        {
            Stream stream = new MemoryStream();
            // Example: one entity with a reference column. The outer call sets S0 here, the nested
            // call adds S1 to the temporary list, and the outer finally disposes S1, then returns
            // S0.
            if (_firstStream == null)
            {
                _firstStream = stream;
            }
            else
            {
                _tempStreams.Add(stream);
            }

            try
            {
                DataContainer container = new DataContainer(stream, typeDescription._columnDescriptions);
                foreach (object data in datas)
                {
                    if (data != null)
                    {
                        container.Append();
                        for (int i = 0; i < typeDescription._columnDescriptions.Count; i++)
                        {
                            // When the item is not a DynamicEntity, as with items of a value list,
                            // the item itself is written to every plain column.
                            object value = data;
                            DynamicEntity propertiesContainer = data as DynamicEntity;
                            ColumnDescription columnDescription = typeDescription._columnDescriptions[i];
                            if (columnDescription.ColumnType == ColumnType.Reference)
                            {
                                // A single child is wrapped in a one-item list and written to its
                                // own stream through the child description, then embedded as a
                                // reader.
                                value = new DataContainerReader(CreateStream(new List<object>(1) { propertiesContainer.Values[columnDescription.ColumnName] }, typeDescription.ChildsTypeDescription[columnDescription.ColumnName]));
                            }
                            else if (columnDescription.ColumnType == ColumnType.CollectionObjects || columnDescription.ColumnType == ColumnType.CollectionValues)
                            {
                                // The column value must be an IList; its items are written with
                                // the child description registered under the column name.
                                value = new DataContainerReader(CreateStream((IList)propertiesContainer.Values[columnDescription.ColumnName], typeDescription.ChildsTypeDescription[columnDescription.ColumnName]));
                            }
                            else if (propertiesContainer != null)
                            {
                                value = propertiesContainer.Values[columnDescription.ColumnName];
                            }

                            container[i] = value;
                        }
                        container.Post();
                    }
                }
            }
            finally
            {
                // Only the outermost call disposes nested streams and resets the shared state, and
                // it does so on failure as well.
                if (_firstStream == stream)
                {
                    foreach (Stream tempStream in _tempStreams)
                    {
                        tempStream.Dispose();
                    }
                    _tempStreams.Clear();
                    _firstStream = null;
                }
            }

            // The outermost stream is returned undisposed and the caller owns it.
            return stream;
        }
        #endregion

    }
}
