using System;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Version interne SQLServer.
	/// </summary>
	/// <remarks>Les valeurs sont issues de l'algorithme de comparaison de versions permettant de faire la correspondance entre les numéro d'assembly et les numéros de versions internes (voir des gens).</remarks>
    public enum SqlDataBaseInternalVersion : int
	{
		/// <summary>
		/// Aucune valeur définie.
		/// </summary>
		None = 0, 
		/// <summary>
		/// Version interne de SQL SERVER 6.5.
		/// </summary>
		[SuppressMessage("Microsoft.Naming","CA1707:IdentifiersShouldNotContainUnderscores")]
		SqlServer6_5 = 408,
		/// <summary>
		/// Version interne de SQL SERVER 7.0.
		/// </summary>
		[SuppressMessage("Microsoft.Naming","CA1707:IdentifiersShouldNotContainUnderscores")]
		SqlServer7_0 = 515,
		/// <summary>
		/// Version interne de SQL SERVER 2000.
		/// </summary>
		SqlServer2000 = 539,
		/// <summary>
		/// Version interne de SQL SERVER 2005.
		/// </summary>
		SqlServer2005 = 611,
		/// <summary>
		/// Version interne de SQL SERVER 2005, SP2 avec variable decimal.
		/// </summary>
		SqlServer2005SP2VarDecimal = 612,
		/// <summary>
		/// Version interne de SQL SERVER 2008.
		/// </summary>
		SqlServer2008 = 655,
        /// <summary>
        /// Version interne de SQL SERVER 2008R2.
        /// </summary>
        SqlServer2008R2 = 661,
        /// <summary>
        /// Version interne de SQL SERVER 2012 Ctp1.
        /// </summary>
        SqlServer2012Ctp1 = 684,
        /// <summary>
        /// Version interne de SQL SERVER 2012.
        /// </summary>
        SqlServer2012 = 706,
        /// <summary>
        /// Version interne de SQL SERVER 2014.
        /// </summary>
        SqlServer2014 = 782,
        /// <summary>
        /// Version interne de SQL SERVER 2016.
        /// </summary>
        SqlServer2016 = 852
    }
}
