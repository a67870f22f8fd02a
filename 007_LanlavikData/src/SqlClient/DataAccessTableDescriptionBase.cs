/*
 * A table description that gathers its field descriptions in one collection created with the
 * object.
 */
using System.Collections.ObjectModel;

namespace Lanlavik.Data.SqlClient
{
    public abstract class DataAccessTableDescriptionBase : DataAccessSchemaElementDescriptionBase
    {
        public Collection<DataAccessFieldDescription> FieldDescriptions
        {
            get { return _fieldDescriptions; }
        }

        /// <summary>
        /// Appends with no duplicate check. Public code can also add entries through
        /// FieldDescriptions, which returns the live collection.
        /// </summary>
        internal void Add(DataAccessFieldDescription fieldDescription)
        {
            _fieldDescriptions.Add(fieldDescription);
        }

        Collection<DataAccessFieldDescription> _fieldDescriptions = new Collection<DataAccessFieldDescription>();
    }
}
