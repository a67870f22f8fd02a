/*
 * Describes a stored-procedure parameter by its bare name and derives the SQL form from it on each
 * read.
 */
namespace Lanlavik.Data.SqlClient
{
    public class DataAccessParameterDescription : IDataAccessDBParameterDescription
    {
        public DataAccessParameterDescription(string name)
        {
            Name = name;
        }

        #region IDataAccessDBParameterDescription Membres

        /// <inheritdoc />
        public string ParameterName
        {
            // The prefix is added on every read and not stored, so Name "Id" gives "@Id", and
            // changing Name changes this too.
            get { return "@" + Name; }
        }

        /// <inheritdoc />
        public string Name
        {
            get;
            set;
        }

        #endregion
    }
}
