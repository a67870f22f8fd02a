using System.Data.SqlClient;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Paramètre de requête.
	/// </summary>
	public class DataAccessParameter<TValue>
	{
		private readonly string _parameterName;
		private readonly TValue _value;
		
		/// <summary>
		/// Constructeur à partir des valeurs souhaitées.
		/// </summary>
		/// <param name="parameterName">Nom du paramètre.</param>
		/// <param name="value">Valeur du paramètre.</param>
		public DataAccessParameter(string parameterName, TValue value)
		{
			// The value is stored as given; the SQL parameter is built only when
			// CreateSqlParameter is called.
			_value = value;
			_parameterName = parameterName;
		}

		/// <summary>
		/// Constructeur à partir d'un champ et d'une valeur.
		/// </summary>
		/// <param name="field">Champ sur lequel construire le paramètre.</param>
		/// <param name="value">Valeur du paramètre.</param>
		public DataAccessParameter(DataAccessFieldDescription field, TValue value)
		{
			_value = value;
			// The field must not be null; its parameter name is used as is.
			_parameterName = field.ParameterName;
		}

		/// <summary>
		/// Création du paramètre à mettre dans la requête.
		/// </summary>
		/// <returns>Un paramètre sql contenant les informations de <see cref="DataAccessParameter&lt;TValue&gt;">Paramètre</see></returns>
		public SqlParameter CreateSqlParameter()
		{
			// The same instance can produce a fresh SqlParameter on each call.
			return SqlParameterHelper.GetParameter(_parameterName, _value);
		}
	}
}
