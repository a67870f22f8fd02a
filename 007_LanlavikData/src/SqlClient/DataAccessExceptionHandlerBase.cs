/*
 * Turns a SqlException into DataAccessViolation entries on a result, with two virtual hooks a
 * subclass can override. Returning true from OnAnalyzes stops the whole copy, and returning true
 * from OnAnalyze drops a single violation. The base versions return false, so every violation
 * found is added to result.Violations.
 */
using System.Data.SqlClient;
using Lanlavik.Diagnostics;

namespace Lanlavik.Data.SqlClient
{
    public class DataAccessExceptionHandlerBase
    {
        public void Analyse(SqlException e, DataAccessResultBase result, TraceLevel? exceptionTraceLevel = null)
        {
            Requires.NotNull(e, "e");
            Requires.NotNull(result, "result");
            SqlExceptionHandler sqlExceptionHandler = SqlExceptionHandler.Analyze(e, result.BusinessResult, exceptionTraceLevel);
            //Vérifie s'il faut que l'on continue l'analyze de la violation SQL.
            if (!this.OnAnalyzes(sqlExceptionHandler, result.BusinessResult))
            {
                DataAccessViolation violation;
                // Each SqlBusinessViolation is copied field by field into a new
                // DataAccessViolation before the per-violation hook sees it.
                foreach (SqlBusinessViolation sqlViolation in sqlExceptionHandler.SqlBusinessViolations)
                {
                    violation = new DataAccessViolation();
                    violation.ColumnName = sqlViolation.ColumnName;
                    violation.ConstraintName = sqlViolation.ConstraintName;
                    violation.ErrorNumber = sqlViolation.ErrorNumber;
                    violation.ErrorMessage = sqlViolation.ErrorMessage;
                    violation.Kind = sqlViolation.Kind;
                    violation.TableName = sqlViolation.TableName;
                    //Vérifie s'il faut que l'on ajoute la violation en cours au DataAccessResult
                    if (!this.OnAnalyze(violation, result.BusinessResult))
                    {
                        result.Violations.Add(violation);
                    }
                }
            }
        }

        /// <summary>
        /// Returning true keeps this violation out of result.Violations.
        /// </summary>
        public virtual bool OnAnalyze(DataAccessViolation violation, BusinessResult br)
        {
            return false;
        }

        /// <summary>
        /// Returning true skips the loop, so no violation is added.
        /// </summary>
        public virtual bool OnAnalyzes(SqlExceptionHandler exceptionHandler, BusinessResult br)
        {
            return false;
        }
    }
}
