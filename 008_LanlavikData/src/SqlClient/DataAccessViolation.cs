using System;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Nom: DataAccessViolation .
	/// </summary>
	/// <remarks>
	/// <para  style="font-weight: bold;">Objet:</para>
	///		Classe gérant la liste des erreurs sur le SQL
	/// </remarks>
	public class DataAccessViolation
	{
		#region Variables Statiques
		/// <summary>
		/// Constante remplacant la valeur Null des chaines de carractères
		/// </summary>
		public const string Null = null;
		#endregion Variables Statiques

		#region Constructeurs

		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessViolation"/> class.
		/// </summary>
		public DataAccessViolation()
		{
		}

		#endregion Constructeurs

		#region Propriétés
		/// <summary>
		/// Gets or sets the kind.
		/// </summary>
		/// <value>The kind.</value>
		public SqlExceptionKind Kind
		{
			// Fields copied from the SQL violation by the exception handler.
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the name of the constraint.
		/// </summary>
		/// <value>The name of the constraint.</value>
		public String ConstraintName
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the error number.
		/// </summary>
		/// <value>The error number.</value>
		public Int32 ErrorNumber
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the error message.
		/// </summary>
		/// <value>The error message.</value>
		public String ErrorMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the table.
		/// </summary>
		/// <value>The name of the table.</value>
		public String TableName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the column.
		/// </summary>
		/// <value>The name of the column.</value>
		public String ColumnName
		{
			get;
			set;
		}
		#endregion Propriétés
	}
}
