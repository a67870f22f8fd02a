/*
 * Describes a column of a described table and builds its SQL reference and a parameter name from
 * the owning table and schema. The constructor rejects an empty name or a null table. It then
 * registers the new field with that table through Add.
 */
using System;
using System.Globalization;

namespace Lanlavik.Data.SqlClient
{
	public class DataAccessFieldDescription : IDataAccessDBElementDescription, IDataAccessDBParameterDescription
	{
		private readonly string _name;

		private DataAccessTableDescriptionBase _table;

		public DataAccessFieldDescription(string name, DataAccessTableDescriptionBase table)
		{
			if (string.IsNullOrEmpty(name) || table == null)
			{
				throw new ArgumentException("FieldDescription constructor : incorrect parameter");
			}
			_name = name;
			_table = table;
			_table.Add(this);
		}

		public string SqlName
		{
			get
			{
				return string.Format(CultureInfo.InvariantCulture, "{0}.[{1}]", _table.SqlName, _name);
			}
		}

		public string ParameterName
		{
			get
			{
				// Schema dbo, table Orders and field Id give "@dbo_Orders_Id", so the parameter
				// name carries schema and table as well as the column.
				return string.Format(CultureInfo.InvariantCulture, "@{0}_{1}_{2}", _table.Schema.Name, _table.Name, _name);
			}
		}

		public string Name
		{
			get
			{
				return _name;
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
