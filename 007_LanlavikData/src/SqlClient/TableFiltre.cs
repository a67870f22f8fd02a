namespace Lanlavik.Data.SqlClient {
	/// <summary>
	/// Permet de décrire la clause WHERE sur une table
	/// Pratique quand on souhaite par exemple ne réinitialiser que les paramètres fonctionnels d'une table
	/// TableName=CP_PARAM_FCT, FilterClause=TYPCARD='GESMVT'
	/// </summary>
	public class TableFiltre {
		/// <summary>
		///  Nom de la table
		/// </summary>
		public string TableName { get; set; }	
		/// <summary>
		/// clause WHERE sur cette table
		/// </summary>
		public string FilterClause { get; set; }
	}
}
