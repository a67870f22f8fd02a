using System;
using System.Data.SqlClient;
using Lanlavik.Diagnostics;



namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Classe de base pour l'analyse des exceptions SqlException.
	/// </summary>
	public class DataAccessExceptionHandlerBase
	{
		#region Constructeur

		/// <summary >
		/// Initializes a new instance of the <see cref="DataAccessExceptionHandlerBase"/> class.
		/// </summary>
		public DataAccessExceptionHandlerBase()
		{
		}

		#endregion Constructeur

		#region Methodes Public

		/// <summary>
		/// Traite les contraintes de la sql exception.
		/// </summary>
		/// <param name="e">The sql exception.</param>
		/// <param name="result">The result.</param>
		/// <param name="exceptionTraceLevel">The exception trace level.</param>
		public void Analyse(SqlException e, DataAccessResultBase result, TraceLevel? exceptionTraceLevel = null)
		{
			Requires.NotNull(e, "e");
			Requires.NotNull(result, "result");

			// The SQL error is first analysed into business violations for the result's business
			// result.
			SqlExceptionHandler sqlHandler = SqlExceptionHandler.Analyze(e, result.BusinessResult, exceptionTraceLevel);

			// A derived class returning true from OnAnalyzes takes over the whole error, and no
			// violation is added.
			if(!OnAnalyzes(sqlHandler, result.BusinessResult))
				foreach(SqlBusinessViolation item in sqlHandler.SqlBusinessViolations)
				{
					// Each SQL violation is copied field by field into a DataAccessViolation.
					DataAccessViolation violation = new DataAccessViolation();
					violation.ColumnName = item.ColumnName;
					violation.ConstraintName = item.ConstraintName;
					violation.ErrorNumber = item.ErrorNumber;
					violation.ErrorMessage = item.ErrorMessage;
					violation.Kind = item.Kind;
					violation.TableName = item.TableName;
					// Returning true from OnAnalyze drops that one violation from the result.
					if(!OnAnalyze(violation, result.BusinessResult))
						result.Violations.Add(violation);
				}
		}
		#endregion Methodes Public

		#region Méthodes protected

		/// <summary>
		/// Méthode appelée lors de l'analyse de la contrainte.
		/// Elle est appelée avant l'ajout de celle-ci dans le tableau d'erreurs.
		/// </summary>
		/// <param name="violation"></param>
		/// <param name="br"></param>
		/// <returns>Retourner true pour ne pas détecter d'exception</returns>
		public virtual Boolean OnAnalyze(DataAccessViolation violation, BusinessResult br)
		{
			// Default: every violation is kept.
			return false;
		}
		/// <summary>
		/// Méthode appelée lors de l'analyse de l'erreur SQL avec possibilité de traiter toutes les exceptions
		/// </summary>
		/// <param name="exceptionHandler"></param>
		/// <param name="br"></param>
		/// <returns></returns>
		public virtual Boolean OnAnalyzes(SqlExceptionHandler exceptionHandler, BusinessResult br)
		{
			// Default: the per-violation copy runs.
			return false;
		}

		#endregion Méthodes protected
	}
}
