using System;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using System.IO;
using System.Data.SqlClient;
using System.Globalization;
using Lanlavik;
using Lanlavik.Diagnostics;
using Lanlavik.Diagnostics.Tracing;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Lanlavik.Data.SqlClient
{

    /// <summary>
    /// Classe de mouchardage des exceptions de type SqlException
    /// </summary>
    public class SqlExceptionHandler
    {
        #region Public Properties

        /// <summary>
        /// Filled by Analyze with one entry per business error (number 50000 and above) and per
        /// listed data error. Critical and busy errors never add here.
        /// </summary>
        public List<SqlBusinessViolation> SqlBusinessViolations { get; set; }

        #endregion

        #region List définissant toutes les erreurs possibles sur les fonctions liées à Sql
        /// <summary>
        /// Lookup table keyed by error number. Find returns the first match, so a number listed
        /// twice only uses its first entry. Critical entries make Analyze throw, busy entries add a
        /// violation to the BusinessResult, and data entries add a SqlBusinessViolation. Unlisted
        /// numbers throw only when their severity is above 10.
        /// </summary>
        private static List<SqlErrorBase> _errorsList = new List<SqlErrorBase>()
        { 
            //Good bye You are out of here
            new SqlCriticalError(-3),
            new SqlBusyError(-2, BusinessErrorKinds.DatabaseRef.Timeout),
            new SqlCriticalError(-1),
            new SqlCriticalError(1),
            new SqlCriticalError(2),
            new SqlBusyError(3, BusinessErrorKinds.DatabaseRef.Timeout),
            new SqlCriticalError(4),
            new SqlCriticalError(5),
            new SqlCriticalError(6),
            new SqlCriticalError(7),
            new SqlCriticalError(8),
            new SqlBusyError(9, BusinessErrorKinds.DatabaseRef.Timeout),
 
            //Some SQL server sevency 10-16 errors(based on level severity)?
            new SqlCriticalError(10),
            new SqlCriticalError(11),
            new SqlCriticalError(12),
            new SqlCriticalError(13),
            new SqlCriticalError(14),
            new SqlCriticalError(15),
            new SqlCriticalError(16),

            //Good bye: you are out of here
            new SqlCriticalError(17),
            new SqlCriticalError(18),
            new SqlCriticalError(19),
            new SqlCriticalError(20),

            //Some known critical errors
            new SqlCriticalError(1814),
            new SqlCriticalError(2706),
            new SqlCriticalError(4060),
            new SqlCriticalError(14063),
            new SqlCriticalError(15390),
            new SqlBusyError(1205, BusinessErrorKinds.DatabaseRef.DeadLock),
            new SqlCriticalError(926),

            // Known user errors
            new SqlDataError(2601, SqlExceptionKind.UniqueConstraintViolation, true),
            new SqlDataError(2627, SqlExceptionKind.UniqueConstraintViolation, true),
            new SqlCriticalError(18456),
            new SqlCriticalError(18458),
            new SqlCriticalError(102),
            new SqlCriticalError(105),
            new SqlCriticalError(151),
            new SqlCriticalError(190),
            new SqlCriticalError(1031),
            new SqlBusyError(1047, BusinessErrorKinds.DatabaseRef.DeadLock),
            new SqlCriticalError(541),
            new SqlCriticalError(542),
            new SqlDataError(547, SqlExceptionKind.ForeignKeyConstraintViolation, true),
            new SqlDataError(681, SqlExceptionKind.NakedClassName),
            new SqlCriticalError(1033),
            new SqlBusyError(1222, BusinessErrorKinds.DatabaseRef.Timeout),
            new SqlCriticalError(1801),
            new SqlCriticalError(1818),
            new SqlCriticalError(2205),
            new SqlCriticalError(2702),
            new SqlCriticalError(3049),
            new SqlCriticalError(3623),
            new SqlDataError(3726, SqlExceptionKind.ForeignKeyConstraintViolation),
            new SqlCriticalError(3902),
            new SqlCriticalError(3903),
            new SqlCriticalError(3970),
            new SqlCriticalError(6365),
            new SqlCriticalError(6600),
            new SqlCriticalError(6611),
            new SqlCriticalError(6621),
            new SqlCriticalError(6717),
            new SqlCriticalError(7420),
            new SqlCriticalError(7621),
            new SqlCriticalError(7665),
            new SqlCriticalError(7666),
            new SqlCriticalError(7830),
            new SqlCriticalError(7969),
            new SqlCriticalError(8152),
            new SqlCriticalError(10011),
            new SqlCriticalError(10028),

            //Sql Server Audit . So don't TRACE nor push a Database violation
            new SqlCriticalError(14661),//-The server audit "%.*ls" has written to the file "%.*ls". DO NOT push violation in BR.

            //Warning Database failed to expand its Data or log file      
            new SqlCriticalError(15274),//-The %s file "%s" for database "%s" has been added, but the database log file is full%. Back up the transaction log for the database to free up some log space
            new SqlCriticalError(17142),//-Database 'xxxxx00'. Warning: Failed to update the database state 2 for database ID 25.%. The database cannot be recovered because the Database Master Key is not open. You must first open the Database Master Key.

            //dead lock no choice but to retry the query 
            new SqlCriticalError(1214),
            new SqlBusyError(8628, BusinessErrorKinds.DatabaseRef.Timeout),
            new SqlCriticalError(9002),

            // Known t-sql errors Invalid object/Type/Column name: what caused the update/delete/select to fail?
            new SqlDataError(10055, SqlExceptionKind.NakedClassName),
            new SqlDataError(10065, SqlExceptionKind.NakedClassName),
            new SqlDataError(11011, SqlExceptionKind.NakedClassName),
            new SqlDataError(11040, SqlExceptionKind.NakedClassName),

            // t-sql syntax error
            new SqlDataError(515, SqlExceptionKind.NakedClassName),
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with an empty list, so callers can read SqlBusinessViolations without a null
        /// check.
        /// </summary>
        public SqlExceptionHandler()
        {
            SqlBusinessViolations = new List<SqlBusinessViolation>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Analyses and reacts depending on the exception raised.
        /// </summary>
        /// <param name="exceptionTraceLevel">If specified, will override the Default SqlErrorTrace Level</param>
        public static SqlExceptionHandler Analyze(SqlException e, BusinessResult br, TraceLevel? exceptionTraceLevel = null)
        {
            SqlHelper sqlHelper = new SqlHelper();
            SqlExceptionHandler handler = new SqlExceptionHandler();
            // A null exception returns an empty handler without tracing, since the try and finally
            // below are never entered.
            if (e == null)
            {
                return handler;
            }

            try
            {
                // Errors are handled in order. The first error that throws (critical, unlisted
                // above severity 10, or a database in maintenance mode) skips the rest, but the
                // finally block still traces the whole exception.
                foreach (SqlError err in e.Errors)
                {
                    //Error msg raised by SqlBackup (== new LanlavikError which number >50000
                    // Case of Lanlavik ERP Exceptions.
                    if (err.Number >= 50000) // Bigger.
                    {
                        // Business errors are recorded before any database state check, so they
                        // never trigger the access-mode query.
                        handler.SqlBusinessViolations.Add(
                           new SqlBusinessViolation()
                           {
                               Kind = SqlExceptionKind.BusinessError,
                               ErrorNumber = err.Number,
                               ErrorMessage = err.Message
                           }
                           );

                        // Only fills the level when nothing set it yet. The caller's value or an
                        // earlier default is kept.
                        if (exceptionTraceLevel == null)
                        {
                            exceptionTraceLevel = TraceLevel.Info;
                        }
                        continue;
                    }

                    // Special heading for common severe exceptions
                    if (err.Number == 3621 && e.Errors.Count > 1)
                    {
                        // Error 3621 is skipped only when other errors came with it. On its own it
                        // goes through the normal lookup below.
                        continue;
                    }

                    string dataBaseName;                   

                    // A new connection is opened for every remaining error just to read the
                    // database name.
                    using (ConnectBase connection = ConnectBase.Create())
                    {
                        dataBaseName = connection.CurrentConnection.Database;
                    }

                    // Check if the database is not in an user mode that prevents downloading
                    if (!string.IsNullOrEmpty(dataBaseName))
                    {
                        // Single-user and restricted-user modes throw DataBaseMaintenanceException
                        // before the error is classified. Any other mode falls through.
                        switch (sqlHelper.GetDataBaseAccessMode(dataBaseName))
                        {
                            // ERP database Single User
                            case DataBaseAccessStatus.SingleUser :
                            {
                                throw new DataBaseMaintenanceException(FrameworkResources.Instance.GetString("Errors.DataBaseSingleUser", dataBaseName), e);
                            }
                            case DataBaseAccessStatus.RestrictedUser :
                            {
                                throw new DataBaseMaintenanceException(FrameworkResources.Instance.GetString("Errors.DataBaseRestrictedUser", dataBaseName), e);
                            }
                        }
                    }

                    // Unknown errors above severity 10 are raised as critical
                    if (!_errorsList.Any(SQLerr => SQLerr.Number == err.Number))
                    {
                        // Unlisted errors of severity 10 or lower are neither thrown nor recorded,
                        // only traced.
                        if (err.Class > 10)
                        {
                            throw new SqlCriticalException(e.Message, e);
                        }
                    }
                    else
                    {
                        // Never null here, because Any just found the same number.
                        SqlErrorBase cErr = _errorsList.Find(
                        SQLerr => SQLerr.Number == err.Number);

                        //If Critical error then raise an ERP Critical Exception probably related to Connection.
                        if (cErr is SqlCriticalError)
                        {
                            // Thrown inside the try, so the finally block logs the exception
                            // before it propagates.
                            SqlCriticalException critEx = new SqlCriticalException(e.Message, e);
                            throw critEx;
                        }

                        //if Busy error then add a business violation to the BusinessResult.
                        if (cErr is SqlBusyError)
                        {
                            // When br is null, a new instance is created locally. The caller's
                            // reference is not updated.
                            if (br == null) br = new BusinessResult();
                            br.Violations.Add(
                                ((SqlBusyError)cErr).BusyErrorKind
                                , BusinessViolationLevel.Error
                                , ResourceTypes.UserError
                                , "Errors.SqlBusyError");
                        }

                        //if Data error handles depending on the kind of Violation.
                        else if (cErr is SqlDataError)
                        {
                            // For SQLServer Constraint violation the exception message contains error become lost 
                            // current inner exception cannot provide any information the SqlError can.

                            //Every SQLError that requires an entry into the BusinessResult should also provide a trace of the error.
                            if (exceptionTraceLevel == null)
                            {
                                exceptionTraceLevel = TraceLevel.Info;
                            }
                            
                            // The parsing helpers can throw on unexpected message text. Each
                            // extraction is wrapped, so a failed parse leaves its field empty
                            // instead of stopping the analysis.
                            string constraint = String.Empty;
                            try
                            {
                                if (((SqlDataError)cErr).HasConstraint)
                                {
                                    constraint = getConstraint(err.Message);
                                }
                            }
                            catch (Exception)
                            { }
                            
                            // Only when e.Number (the first error's number) is 515 or 681 does an
                            // empty constraint become null. Otherwise it stays String.Empty.
                            if (String.IsNullOrEmpty(constraint)) // Could Find Regex that captures name of Constraint? <> 
                            {
                                // t-sql syntax error foreign key constraint with no constraint info.
                                if (e.Number == 515 || e.Number == 681)
                                {
                                    constraint = null;
                                }
                            }

                            string tablename = string.Empty;
                            try
                            {
                                tablename = getTableName(err.Message);
                            }
                            catch (Exception)
                            { }

                            string columnname = string.Empty;
                            try
                            {
                                columnname = getColumnName(err.Message);
                            }
                            catch (Exception)
                            { }

                            // Table and column names are attempted for every data error, even when
                            // HasConstraint is false.
                            handler.SqlBusinessViolations.Add(
                            new SqlBusinessViolation()
                            {
                                Kind = ((SqlDataError)cErr).Kind,
                                ConstraintName = constraint,
                                ErrorNumber = err.Number,
                                ErrorMessage = err.Message,
                                ColumnName = columnname,
                                TableName = tablename
                            }
                            );
                        }
                    }
                }
            }
            finally
            {
                //Determines global exception trace level if not specified
                if (exceptionTraceLevel == null)
                {
                    // Error is the fallback when no business or data error set a level, for
                    // example for critical or unlisted errors.
                    exceptionTraceLevel = TraceLevel.Error;
                }

                // Runs even while a critical or maintenance exception is propagating, so every
                // analysed exception is traced exactly once.
                LogSqlException(e, exceptionTraceLevel.Value);
            }

            return handler;
        }


        // Extracts the text found after one of the given lower bounds, up to the closing quote
        private static string getRegEx(string errorMessage, string[] ListeBornesInf)
        {
            // Closing delimiter: a double quote, a single quote, or a non-breaking space followed
            // by a closing guillemet.
            string Latin = "(\"|'|\u00A0»)";
            string resultat = string.Empty;
            // Starts at -1 because the index is pre-incremented in the loop. Afterwards i points
            // at the pattern that matched.
            int i = -1;

            // Prefixes are tried in list order and the first non-empty match wins, so earlier,
            // more general prefixes take precedence.
            while (string.IsNullOrEmpty(resultat) && i < ListeBornesInf.Length - 1)
            {
                StringBuilder pattern = new StringBuilder();
                // The lazy .*? stops at the first closing delimiter. Example: prefix "table
                // ('|\")" on "table 'T1', column 'C'" yields "table 'T1'", which the replacements
                // below reduce to "T1".
                pattern.AppendFormat("({0}).*?({1})", ListeBornesInf[++i], Latin);

                resultat = Regex.Match(errorMessage, pattern.ToString()).Value;
            }

            if (!string.IsNullOrEmpty(resultat))
            {
                if (i >= 0)
                {
                    // The prefix is itself a regex, so removing it also removes the opening quote
                    // it matched.
                    resultat = Regex.Replace(resultat, ListeBornesInf[i], string.Empty);
                }
                // Removes every remaining delimiter, including any inside the name itself.
                resultat = Regex.Replace(resultat, Latin, string.Empty);
            }
            return resultat;
        }

        // Pour récupérer le nom de la contrainte qui a fait échouer la requête (virgules handled pour SQL)
        private static string getConstraint(string errorMessage)
        {
            // Covers English and French message wording. The plain "constraint" forms come first,
            // so "FOREIGN KEY constraint '...'" is already caught by the first entry.
            string[] constraintRegEx = new[]                               {
                                                                @"constraint (""|'|«\u00A0)", 
                                                                @"contrainte (""|'|«\u00A0)", 
                                                                @"index unique (""|'|«\u00A0)", 
                                                                @"unique index (""|'|«\u00A0)", 
                                                                @"constraint (REFERENCE|PRIMARY KEY|FOREIGN KEY|SAME TABLE REFERENCE|CHECK) (""|'|«\u00A0)", 
                                                                @"contrainte (REFERENCE|PRIMARY KEY|FOREIGN KEY|SAME TABLE REFERENCE|CHECK) (""|'|«\u00A0)", 
                                                                @"(REFERENCE|PRIMARY KEY|FOREIGN KEY|SAME TABLE REFERENCE|CHECK) constraint (""|'|«\u00A0)",
                                                                @"(REFERENCE|PRIMARY KEY|FOREIGN KEY|SAME TABLE REFERENCE|CHECK) constrainte (""|'|«\u00A0)"
                                                            };

            return getRegEx(errorMessage, constraintRegEx);
        }

            /// <summary>
            /// Tries "table", then "object", then "objet". Returns empty when none match.
            /// </summary>
            private static string getTableName(string errorMessage)
        {
            //Pour SQL Server , recupérer le nom de la Table qui a fait échouer la requête
            string[] tableNameRegEx = new[]            
                                                    {
                                                        @"table (""|'|«\u00A0)",
                                                        @"object (""|'|«\u00A0)", 
                                                        @"objet (""|'|«\u00A0)"
                                                    };
            return getRegEx(errorMessage, tableNameRegEx);
        }

        /// <summary>
        /// Pour SQL Server , recupérer le nom de la colonne qui a fait échouer la requête
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private static string getColumnName(string errorMessage)
        {
            // Unlike the other lists, only straight quotes open a column name here.
            string[] columnNameRegEx = new[]            
                                                    {
                                                        @"column (""|')",
                                                        @"colonne (""|')"
                                                    };
            return getRegEx(errorMessage, columnNameRegEx);
        }

        /// <summary>
        /// Prepares the object exception (including stack trace of the processed command)
        /// and traces it with the details of each SqlError.
        /// </summary>
        /// <param name="exception">the original exception</param>
        private static void LogSqlException(SqlException exception, TraceLevel exceptionTraceLevel)
        {            
            // Captures the current call stack as text, so the trace shows where Analyze was called
            // from, not only where the SqlException arose.
            var ex = new SqlHelperException(exception.Message, exception, new System.Diagnostics.StackTrace().ToString());
            var parameters = new TraceExceptionParameters();
            parameters.Properties.Add("CallerStackTrace", ex.StackTrace);
            Trace.TrackException(ex, parameters);

            foreach (SqlError sqlError in exception.Errors)
            {
                // One trace line per SqlError, all at the single level chosen by Analyze.
                Trace.WriteLine(GetSqlErrorDetail(sqlError), exceptionTraceLevel);
            }
        }

        private static string GetSqlErrorDetail(SqlError error)
        {
            StringBuilder details = new StringBuilder("SqlError Detail : ");
            // Formatted with CurrentCulture, so numbers in traces follow the thread culture.
            details.Append(String.Format(CultureInfo.CurrentCulture, " [Number = {0}]", error.Number));
            details.Append(String.Format(CultureInfo.CurrentCulture, " [Severity = {0}]", error.Class));
            details.Append(String.Format(CultureInfo.CurrentCulture, " [Message = {0}]", error.Message));

            return details.ToString();
        }

        #endregion
    }
}
