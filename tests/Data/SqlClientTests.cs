/*
 * Tests the SQL data layer against a SqlServerStandIn server, and in parts that need no server.
 * With the server, the tests create a database, write and read it in sessions, roll back a session
 * that is not completed, back it up, and run a script file. Without it, they check connection
 * strings built from a thread-level rule, script splitting, the mapping of SqlException errors to
 * business results, the password helper's round trip, instance keys and progress messages. Every
 * test that sets ConnectBase.ThreadConnectionStringRule runs its body through OnFreshThread and
 * sets the rule back to null in finally. NewSqlException builds exceptions by reflection so that
 * error handling can run without a server.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Transactions;
using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// A database created, a session's command and query, a backup, through the SQL Server stand-in; then
    /// connection strings built by the rules, scripts split on GO, SQL errors turned into violations, password
    /// obfuscation. The rule is set for the test thread only.
    /// </summary>
    public class SqlClientTests
    {
        [Fact]
        public void DatabaseIsCreatedWrittenAndReadInSessionsAndBackedUp()
        {
            // OnFreshThread blocks until its body ends, so the server is disposed only after every
            // connection below has been used.
            using (var server = new SqlServerStandIn())
            {
                OnFreshThread(() =>
                {
                    // These service parameters are written before ConnectionStringRuleBase is
                    // installed and before SqlHelper runs, because the connections below reach
                    // server.DataSource only through them.
                    SetupParameters.Default.Service["DBConnectionWorkLoadMode"] = "Single";
                    SetupParameters.Default.Service["Default_DBConnectionString"] = $"Data Source={server.DataSource};Initial Catalog=master;User ID=app;Password=secret";
                    ConnectBase.ThreadConnectionStringRule = new ConnectionStringRuleBase();
                    try
                    {
                        var helper = new SqlHelper();
                        // CreateBase must run before any ConnectBase names "Sales", since every
                        // connection below opens that catalog.
                        helper.CreateBase("Sales");

                        // One BusinessResult is shared by all three sessions and their commands,
                        // so the IsSuccess check after the query covers every step.
                        var br = new BusinessResult();
                        using (var connection = new ConnectBase("Sales", ConnectionType.Default))
                        using (var session = new DataAccessSessionBase(connection, TransactionScopeOption.Required, br))
                        {
                            // Each command is bound to both the connection and the session, so the
                            // table is created inside the first session's transaction and kept
                            // only when that session completes.
                            using (var create = new DataAccessCommand(connection, br, session) { CommandText = "CREATE TABLE [dbo].[Customer] (Id int NOT NULL PRIMARY KEY, Name nvarchar(50), Since datetime)" })
                            {
                                create.ExecuteNonQuery();
                            }
                            using (var insert = new DataAccessCommand(connection, br, session) { CommandText = "INSERT INTO [dbo].[Customer] (Id, Name, Since) VALUES (@id, @name, @since)" })
                            {
                                // Parameter names are passed without the @ prefix that the SQL
                                // text uses.
                                insert.SetParam("id", 7);
                                insert.SetParam("name", "Dupont");
                                insert.SetParam("since", new DateTime(2020, 5, 1));
                                // CommandResult holds the affected row count, which is 1 for this
                                // single-row insert.
                                Assert.Equal(1, insert.ExecuteNonQuery().CommandResult);
                            }
                            // Complete commits the session. The next block shows what happens
                            // without it.
                            session.Complete();
                        }

                        // A session left without Complete is rolled back.
                        using (var connection = new ConnectBase("Sales", ConnectionType.Default))
                        using (var session = new DataAccessSessionBase(connection, TransactionScopeOption.Required, br))
                        using (var insert = new DataAccessCommand(connection, br, session) { CommandText = "INSERT INTO [dbo].[Customer] (Id, Name) VALUES (8, 'Martin')" })
                        {
                            // Row 8 is written but never committed. The query below matches Id >
                            // 0, so it would return two rows if this insert had been kept.
                            insert.ExecuteNonQuery();
                        }

                        using (var connection = new ConnectBase("Sales", ConnectionType.Default))
                        using (var session = new DataAccessSessionBase(connection, TransactionScopeOption.Required, br))
                        {
                            using (var query = new DataAccessCommand(connection, br, session) { CommandText = "SELECT Id, Name, Since FROM [dbo].[Customer] WHERE Id > @id" })
                            {
                                query.SetParam("id", 0);
                                using (var reader = query.ExecuteReader())
                                {
                                    // Only row 7 comes back: Read succeeds once and then returns
                                    // false, which proves the uncompleted session was rolled back.
                                    Assert.True(reader.Read());
                                    Assert.Equal(7, reader.GetValue<int>("Id"));
                                    Assert.Equal("Dupont", reader.GetStringValue("Name"));
                                    // The datetime written through SetParam comes back equal, so
                                    // the parameter kept its DateTime type.
                                    Assert.Equal(new DateTime(2020, 5, 1), reader.GetValue<DateTime>("Since"));
                                    Assert.False(reader.Read());
                                }
                            }
                            session.Complete();
                        }
                        Assert.True(br.IsSuccess);

                        // The backup procedure ([ZALNETRO-Master].[ZALNETRO].[DatabaseBackup]) is created by the maintenance plan.
                        helper.CreateMaintenancePlan();
                        // The backup folder is placed under server.DataFolder, where the server
                        // writes its files.
                        string backupFolder = Path.Combine(server.DataFolder, "Saves");
                        // BackupDatabase returns the paths it wrote. For one base this is a single
                        // file, named after the base with a .bak extension.
                        string[] files = helper.BackupDatabase("Sales", backupFolder, true);
                        Assert.Equal(new[] { Path.Combine(backupFolder, "Sales.bak") }, files);
                        Assert.True(File.Exists(files[0]));
                        // server.Log records the SQL that was run. Finding DatabaseBackup there
                        // shows the backup went through the procedure created by
                        // CreateMaintenancePlan.
                        Assert.Contains("DatabaseBackup", server.Log);
                    }
                    finally
                    {
                        // The rule is thread-level, so it is cleared even when an assertion fails.
                        ConnectBase.ThreadConnectionStringRule = null;
                    }
                });
            }
        }

        [Fact]
        public void ConnectionStringsComeFromTheRuleCompletedByTheConnectionParameters()
        {
            // On a thread of its own: the connection reads the ambient transaction of its thread, which
            // another test may have left behind.
            OnFreshThread(() =>
            {
                // The rule's string names catalog Sales, and the connection below asks for Stock.
                ConnectBase.ThreadConnectionStringRule = new SettableConnectionStringRule("Data Source=srv1;Initial Catalog=Sales;User ID=app;Password=secret");
                try
                {
                    using (var onOtherBase = new ConnectBase("Stock", ConnectionType.Default))
                    {
                        // Parsing the string back with a builder compares keys one by one,
                        // whatever their order or spelling in the string.
                        var built = new SqlConnectionStringBuilder(onOtherBase.CurrentConnection.ConnectionString);
                        Assert.Equal("srv1", built.DataSource);
                        // Only the catalog is replaced by the base that ConnectBase names. The
                        // server and login come from the rule unchanged.
                        Assert.Equal("Stock", built.InitialCatalog);
                        Assert.Equal("app", built.UserID);
                        Assert.Equal("secret", built.Password);
                        // WorkstationID is added during completion even though the rule's string
                        // has none.
                        Assert.Equal(ConnectionStringRuleBase.WorkStationId, built.WorkstationID);
                    }

                    // A login without a password gets none made from its name.
                    ConnectBase.ThreadConnectionStringRule = new SettableConnectionStringRule("Data Source=srv1;Initial Catalog=Sales;User ID=app");
                    using (var withoutPassword = new ConnectBase("Sales", ConnectionType.Default))
                    {
                        // The password is empty rather than missing or derived from User ID.
                        Assert.Equal("", new SqlConnectionStringBuilder(withoutPassword.CurrentConnection.ConnectionString).Password);
                    }
                }
                finally
                {
                    ConnectBase.ThreadConnectionStringRule = null;
                }
            });
        }

        [Fact]
        public void ScriptsAreSplitOnGoLinesOnly()
        {
            // The script mixes CRLF and LF line ends, "GO", "go" and a "  Go  " line padded with
            // spaces. It also has "go" inside a comment and "GOTO" inside a string, and neither of
            // those lines is a GO line.
            string script = "CREATE TABLE T (Id int)\r\nGO\r\nINSERT INTO T VALUES (1) -- go on\ngo\nSELECT 'GOTO' FROM T\r\n  Go  \r\n";
            // Blank parts are dropped and the rest trimmed, so the check compares batch text only
            // and not line breaks or any empty tail that SplitScript may keep.
            string[] batches = ConnectBase.SplitScript(script).Where(b => b.Trim().Length > 0).Select(b => b.Trim()).ToArray();
            // Three GO lines give three batches. The comment and the 'GOTO' literal stay inside
            // their batches because their lines hold more than GO.
            Assert.Equal(new[] { "CREATE TABLE T (Id int)", "INSERT INTO T VALUES (1) -- go on", "SELECT 'GOTO' FROM T" }, batches);
        }

        [Fact]
        public void ScriptsWithLfLineEndingsRunBatchByBatch()
        {
            using (var server = new SqlServerStandIn())
            {
                OnFreshThread(() =>
                {
                    SetupParameters.Default.Service["DBConnectionWorkLoadMode"] = "Single";
                    SetupParameters.Default.Service["Default_DBConnectionString"] = $"Data Source={server.DataSource};Initial Catalog=master;User ID=app;Password=secret";
                    ConnectBase.ThreadConnectionStringRule = new ConnectionStringRuleBase();
                    try
                    {
                        var helper = new SqlHelper();
                        helper.CreateBase("Stock");
                        // The script uses LF line ends only, with a lowercase go, and CREATE has
                        // to run before INSERT.
                        string script = "CREATE TABLE [dbo].[Item] (Id int NOT NULL PRIMARY KEY)\ngo\nINSERT INTO [dbo].[Item] (Id) VALUES (1)\nGO\n";
                        using (var reader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(script))))
                        {
                            // The empty SqlParameter array runs the script with no parameters.
                            helper.ExecuteScriptStream(reader, "Stock", new SqlParameter[0]);
                        }

                        // This is a plain SqlConnection with Enlist=false, outside the data layer
                        // and any ambient transaction, so it sees only committed rows.
                        using (var connection = new SqlConnection($"Data Source={server.DataSource};Initial Catalog=Stock;User ID=sa;Enlist=false"))
                        using (var count = new SqlCommand("SELECT COUNT(*) FROM [dbo].[Item]", connection))
                        {
                            connection.Open();
                            // A count of 1 needs both batches to have run. If the LF-separated go
                            // lines had not been taken as separators, they would have reached the
                            // server inside the SQL text.
                            Assert.Equal(1, Convert.ToInt32(count.ExecuteScalar()));
                        }
                    }
                    finally
                    {
                        ConnectBase.ThreadConnectionStringRule = null;
                    }
                });
            }
        }

        [Fact]
        public void SqlErrorsBecomeViolations()
        {
            // On a thread of its own: the connection reads the ambient transaction of its thread, which
            // another test may have left behind.
            OnFreshThread(() =>
            {
                ConnectBase.ThreadConnectionStringRule = new SettableConnectionStringRule("Data Source=nowhere;Integrated Security=true");
                try
                {
                    var br = new BusinessResult();
                    // Three errors are carried in one exception, as a server can return several at
                    // once: a unique key, a deadlock and a user error numbered 50001.
                    SqlException exception = NewSqlException(
                        Tuple.Create(2627, (byte)14, "Violation of PRIMARY KEY constraint 'PK_Customer'. Cannot insert duplicate key in object 'dbo.Customer'."),
                        Tuple.Create(1205, (byte)13, "Transaction was deadlocked and has been chosen as the deadlock victim."),
                        Tuple.Create(50001, (byte)16, "The customer is locked."));

                    // Analyze fills both the handler's SqlBusinessViolations and br.
                    SqlExceptionHandler handler = SqlExceptionHandler.Analyze(exception, br);

                    SqlBusinessViolation key = handler.SqlBusinessViolations.Single(v => v.ErrorNumber == 2627);
                    Assert.Equal(SqlExceptionKind.UniqueConstraintViolation, key.Kind);
                    // The constraint and table names are parsed from the quoted parts of the 2627
                    // message: 'PK_Customer' and 'dbo.Customer'.
                    Assert.Equal("PK_Customer", key.ConstraintName);
                    Assert.Equal("dbo.Customer", key.TableName);
                    // User error 50001, of class 16, is classed as BusinessError.
                    Assert.Equal(SqlExceptionKind.BusinessError, handler.SqlBusinessViolations.Single(v => v.ErrorNumber == 50001).Kind);
                    Assert.False(br.IsSuccess);
                    // Single means exactly one violation reaches br: the deadlock, mapped to
                    // DeadLock. Errors 2627 and 50001 appear only in the handler's list.
                    Assert.Equal(BusinessErrorKinds.DatabaseRef.DeadLock, br.AllErrors().Cast<Lanlavik.Data.Internal.BusinessViolation>().Single().ErrorKind);

                    // The common handler reports a unique-constraint violation as a primary-key error.
                    var reported = new BusinessResult();
                    // The key violation's kind, table and constraint are copied into a
                    // DataAccessViolation, which is the shape the common handler takes.
                    new Lanlavik.DataAccessCommonExceptionHandler().OnAnalyze(new DataAccessViolation { Kind = key.Kind, TableName = key.TableName, ConstraintName = key.ConstraintName }, reported);
                    Assert.Equal(BusinessErrorKinds.DatabaseRef.PrimaryKeyError, reported.AllErrors().Cast<Lanlavik.Data.Internal.BusinessViolation>().Single().ErrorKind);

                    // An error of class 24 makes Analyze throw SqlCriticalException instead of
                    // returning a handler.
                    Assert.Throws<SqlCriticalException>(() => SqlExceptionHandler.Analyze(NewSqlException(Tuple.Create(824, (byte)24, "I/O error.")), new BusinessResult()));
                }
                finally
                {
                    ConnectBase.ThreadConnectionStringRule = null;
                }
            });
        }

        [Fact]
        public void ObfuscatedPasswordsComeBackInConnectionStrings()
        {
            // The helper must both change the text and be able to tell the changed form apart from
            // a plain password.
            string obfuscated = SqlPasswordObfuscationHelper.ObfuscatePassword("S3cret!");
            Assert.NotEqual("S3cret!", obfuscated);
            Assert.True(SqlPasswordObfuscationHelper.IsPasswordObfuscated(obfuscated));
            Assert.False(SqlPasswordObfuscationHelper.IsPasswordObfuscated("S3cret!"));
            Assert.Equal("S3cret!", SqlPasswordObfuscationHelper.DeobfuscatePassword(obfuscated));

            // The builder stores the transformed password in the connection string as is. The
            // extension then restores the plain password inside the full string.
            string connectionString = new SqlConnectionStringBuilder { DataSource = "srv1", UserID = "app", Password = obfuscated }.ConnectionString;
            Assert.Equal("S3cret!", new SqlConnectionStringBuilder(connectionString.DeobfuscateConnectionString()).Password);
        }

        [Fact]
        public void TwoNamedInstancesOfOneServerHaveKeysOfTheirOwn()
        {
            // Attributes are matched by type name, so any attribute named KeyAttribute counts
            // without referring to its assembly.
            PropertyInfo[] key = typeof(Instance).GetProperties().Where(p => p.GetCustomAttributes(false).Any(a => a.GetType().Name == "KeyAttribute")).ToArray();
            var first = new Instance("srv1", "IW", new Version(13, 0));
            var second = new Instance("srv1", "IW2", new Version(13, 0));
            // Both instances share a server and a version and differ only in name. The sequences
            // differ only if some key property takes the name into account. With no key property,
            // both sequences are empty and equal, so the test also needs at least one.
            Assert.NotEqual(key.Select(p => p.GetValue(first)), key.Select(p => p.GetValue(second)));
        }

        [Fact]
        public void BackupAndRestoreProgressMessagesGiveTheirPercent()
        {
            // Both errors use number 3211 with class 0, the form of informational messages.
            SqlErrorCollection errors = NewSqlException(
                Tuple.Create(3211, (byte)0, "[Microsoft][SQL Native Client][SQL Server]22% processed."),
                Tuple.Create(3211, (byte)0, "51 percent processed.")).Errors;
            // The percent is read from "22% processed." behind a bracketed prefix, and from "51
            // percent processed." in the second message.
            Assert.Equal(22, new PercentCompleteEventArgs(errors[0]).Percent);
            Assert.Equal(51, new PercentCompleteEventArgs(errors[1]).Percent);
        }

        /// <summary>
        /// Runs body on a new thread and waits for it, so thread-level state such as the connection
        /// string rule and the ambient transaction starts empty. A failure is rethrown on the
        /// calling thread inside an AggregateException. Other test classes use it too.
        /// </summary>
        internal static void OnFreshThread(Action body)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    // Every exception is caught, because one escaping a thread would end the
                    // process instead of failing the test.
                    failure = e;
                }
            });
            thread.Start();
            // Join makes the write to failure visible here before it is checked.
            thread.Join();
            if (failure != null)
            {
                throw new AggregateException(failure);
            }
        }

        /// <summary>SqlException has no public constructor: it is built as SqlClient builds it.</summary>
        private static SqlException NewSqlException(params Tuple<int, byte, string>[] errors)
        {
            // Non-public members are included because the constructors and methods used below are
            // not all public.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            var collection = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            // The SqlError constructor with the most parameters is chosen. Its arguments are
            // matched by parameter name, so their order in that overload does not matter.
            ConstructorInfo errorConstructor = typeof(SqlError).GetConstructors(flags).OrderByDescending(c => c.GetParameters().Length).First();
            foreach (var error in errors)
            {
                // The tuple gives infoNumber, errorClass and errorMessage. Other strings get
                // "srv", other value types their default, and reference types null. For (2627, 14,
                // …) that yields error number 2627 with class 14.
                object[] arguments = errorConstructor.GetParameters().Select(p =>
                    p.Name == "infoNumber" ? error.Item1 :
                    p.Name == "errorClass" ? error.Item2 :
                    p.Name == "errorMessage" ? error.Item3 :
                    p.ParameterType == typeof(string) ? "srv" :
                    p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
                // Errors are added in argument order, so errors[0] is the first tuple, as the
                // progress test relies on.
                typeof(SqlErrorCollection).GetMethod("Add", flags).Invoke(collection, new[] { errorConstructor.Invoke(arguments) });
            }
            // The CreateException overload is chosen by shape: two parameters, the second a
            // string. The call below is static, so its target is null.
            MethodInfo create = typeof(SqlException).GetMethods(flags).First(m => m.Name == "CreateException" && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType == typeof(string));
            return (SqlException)create.Invoke(null, new object[] { collection, "11.0.0" });
        }
    }
}
