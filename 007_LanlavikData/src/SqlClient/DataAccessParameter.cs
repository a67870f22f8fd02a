/*
 * Pairs a parameter name with a typed value and builds a SqlParameter through SqlParameterHelper
 * on demand; the field constructor takes the name from ParameterName, e.g. "@dbo_Orders_Id".
 */
using System.Data.SqlClient;

namespace Lanlavik.Data.SqlClient
{
	public class DataAccessParameter<TValue>
	{
		private readonly TValue _value;
		private readonly string _parameterName;

		public DataAccessParameter(string parameterName, TValue value)
		{
			_value = value;
			_parameterName = parameterName;
		}

		public DataAccessParameter(DataAccessFieldDescription field, TValue value)
		{
			_value = value;
			_parameterName = field.ParameterName;
		}

		public SqlParameter CreateSqlParameter()
		{
			return SqlParameterHelper.GetParameter(_parameterName, _value);
		}
	}
}
