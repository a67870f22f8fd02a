/*
 * Turns a classified SQL failure into a business violation on the caller's result. OnAnalyze
 * checks both arguments, picks an error kind and message resource key from the violation's kind,
 * and adds one Error-level entry carrying the table, constraint and column names. Every kind,
 * listed or not, is recorded, so the method returns true whenever its arguments are non-null.
 */
using System;
using Lanlavik.Data.SqlClient;

namespace Lanlavik
{
    internal sealed class DataAccessCommonExceptionHandler : DataAccessExceptionHandlerBase
    {
        public override bool OnAnalyze(DataAccessViolation violation, Data.BusinessResult br)
        {
            // A null argument throws before anything is added to br.
            if (violation == null)
            {
                throw new ArgumentNullException("violation");
            }
            if (br == null)
            {
                throw new ArgumentNullException("br");
            }

            bool handled = false;
            // Primary key, foreign key and other constraint failures each get their own message
            // key.
            switch (violation.Kind)
            {
                case SqlExceptionKind.PrimaryKeyConstraintError:
                    br.Violations.Add(Data.BusinessErrorKinds.DatabaseRef.PrimaryKeyError, Data.BusinessViolationLevel.Error, Data.Internal.ResourceTypes.Common, "Errors.DatabasePrimaryKeyError", violation.TableName, violation.ConstraintName, violation.ColumnName);
                    handled = true;
                    break;
                case SqlExceptionKind.ForeignKeyConstraintError:
                    br.Violations.Add(Data.BusinessErrorKinds.DatabaseRef.ForeignKeyError, Data.BusinessViolationLevel.Error, Data.Internal.ResourceTypes.Common, "Errors.DatabaseForeignKeyError", violation.TableName, violation.ConstraintName, violation.ColumnName);
                    handled = true;
                    break;
                case SqlExceptionKind.OtherConstraintError:
                    br.Violations.Add(Data.BusinessErrorKinds.DatabaseRef.ConstraintError, Data.BusinessViolationLevel.Error, Data.Internal.ResourceTypes.Common, "Errors.DatabaseConstraintError", violation.TableName, violation.ConstraintName, violation.ColumnName);
                    handled = true;
                    break;
                // Unmatched kinds still add an entry and count as handled, so no kind leaves br
                // without a violation.
                default:
                    br.Violations.Add(Data.BusinessErrorKinds.DatabaseRef.OtherSqlErrors, Data.BusinessViolationLevel.Error, Data.Internal.ResourceTypes.Common, "Errors.DatabaseUnknownError", violation.TableName, violation.ConstraintName, violation.ColumnName);
                    handled = true;
                    break;
            }
            return handled;
        }
    }
}
