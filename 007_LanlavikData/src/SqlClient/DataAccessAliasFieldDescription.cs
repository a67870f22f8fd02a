/*
 * Describes a column reached through a table alias, producing a bracketed, alias-qualified name
 * for use in SQL text.
 */
using System.Globalization;

namespace Lanlavik.Data.SqlClient
{
	public class DataAccessAliasFieldDescription : IDataAccessDBElementDescription
	{
		private readonly string _aliasTableName;

		private readonly string _name;

		private readonly DataAccessTableDescriptionBase _table;

		public DataAccessAliasFieldDescription(string name, string aliasTableName)
		{
			_name = name;
			_aliasTableName = aliasTableName;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string SqlName
		{
			get
			{
				// Alias "o" and name "Id" give "[o].[Id]"; the invariant culture keeps the text
				// identical on every machine.
				return string.Format(CultureInfo.InvariantCulture, "[{0}].[{1}]", _aliasTableName, _name);
			}
		}

		public DataAccessTableDescriptionBase Table
		{
			get
			{
				return _table;
			}
		}
	}
}
