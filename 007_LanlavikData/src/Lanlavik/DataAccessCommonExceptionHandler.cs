/*
 * Turns a SQL constraint violation into one error-level business violation on the given result.
 * The violation's kind picks the error kind and the resource message key, and the table,
 * constraint and column names are passed as message arguments. This is the handler that the
 * internal admin session creates.
 */
using System;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.SqlClient;

namespace Lanlavik
{
    /// <summary>
    /// Gère les exceptions sur les contraintes SQL pendant l'exécution d'une requête.
    /// </summary>
    internal sealed class DataAccessCommonExceptionHandler : DataAccessExceptionHandlerBase
    {
        #region DataAccessExceptionHandlerBase Members

        /// <summary>
        /// Converti une <see cref="SqlException"/> en un message d'erreur.
        /// </summary>
        /// <param name="violation">Contient <see cref="SqlException"/> à convertir.</param>
        /// <param name="br">Le résultat d'opération où la violation doit être ajoutée.</param>
        /// <returns>La valeur <see langword="true"/> si l'exception est convertie; sinon, <see langword="false"/>.</returns>
        public override Boolean OnAnalyze(DataAccessViolation violation, BusinessResult br)
        {
            // Both arguments are checked before anything is added, so a null leaves the result
            // unchanged.
            if (violation == null)
            {
                throw new ArgumentNullException("violation");
            }
            if (br == null)
            {
                throw new ArgumentNullException("br");
            }

            Boolean handled = false;
            switch (violation.Kind)
            {
                // Primary key and unique constraint breaches share one error kind and message key.
                case SqlExceptionKind.PrimaryKey:
                case SqlExceptionKind.UniqueConstraintViolation:
                    br.Violations.Add(BusinessErrorKinds.DatabaseRef.PrimaryKeyError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Errors.DatabasePrimaryKeyError", violation.TableName, violation.ConstraintName, violation.ColumnName);
                    handled = true;
                    break;
                // Both foreign key kinds map to the same error.
                case SqlExceptionKind.ForeignKey:
                case SqlExceptionKind.ForeignKeyConstraintViolation:
                    br.Violations.Add(BusinessErrorKinds.DatabaseRef.ForeignKeyError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Errors.DatabaseForeignKeyError", violation.TableName, violation.ConstraintName, violation.ColumnName);
                    handled = true;
                    break;
                // A general constraint breach gets its own error kind.
                case SqlExceptionKind.Constraint:
                    br.Violations.Add(BusinessErrorKinds.DatabaseRef.ConstraintError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Errors.DatabaseConstraintError", violation.TableName, violation.ConstraintName, violation.ColumnName);
                    handled = true;
                    break;
                // Any other kind falls back to the generic unknown-error message, so every
                // violation is reported.
                default:
                    br.Violations.Add(BusinessErrorKinds.DatabaseRef.OtherSqlErrors, BusinessViolationLevel.Error, ResourceTypes.Framework, "Errors.DatabaseUnknownError", violation.TableName, violation.ConstraintName, violation.ColumnName);
                    handled = true;
                    break;
            }
            // Every branch sets handled, so a call that passes the null checks always returns
            // true.
            return handled;
        }

        #endregion
    }
}
