/*
 * Base for a database element that belongs to a schema: subclasses supply Name, and SqlName
 * qualifies it with the SqlName of the assigned Schema.
 */
namespace Lanlavik.Data.SqlClient
{
    using System.ComponentModel;
    using System.Globalization;

    public abstract class DataAccessSchemaElementDescriptionBase : IDataAccessDBElementDescription, IDataAccessSchemaElementDescription
    {
        #region IDataAccessSchemaElementDescription Membres

        /// <summary>
        /// Hidden from editor completion lists but still public and settable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IDataAccessDBElementDescription Schema
        {
            get;
            set;
        }

        /// <inheritdoc />
        public abstract string Name
        {
            get;
        }

        /// <inheritdoc />
        public string SqlName
        {
            get
            {
                // With a Schema whose SqlName is "[dbo]" and Name "Orders", this gives
                // "[dbo].[Orders]"; Schema must be set before reading, or the access throws a
                // NullReferenceException.
                return string.Format(CultureInfo.InvariantCulture, "{0}.[{1}]", Schema.SqlName, Name);
            }
        }

        #endregion
    }
}
