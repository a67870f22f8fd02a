// Stand-in for SQL Server: what a batch or an RPC does. Server-level statements that the back end sends are
// recognised by their shape and done on the data folder (databases created, dropped, backed up, restored; the
// instance's registry values and properties read from the settings; procedure and function definitions, schemas,
// keys and logins kept by name; extended properties of databases and schemas; IF ... [ELSE ...] on EXISTS, OBJECT_ID,
// SCHEMA_ID, COL_LENGTH or DB_ID evaluated, the due statement or BEGIN ... END block run; local variables declared and
// set from literals or by SELECT @variable = ...; sp_executesql of a variable's or a literal statement, its OUTPUT
// arguments given back; the work of the procedures DatabaseBackup, GetApplicationDomains, PSGetApplicationDomains,
// GetDataBasesList and DatabaseCheckpoint). Everything else is T-SQL
// on tables, handed to SQLite with a few T-SQL forms put in SQLite's words.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Stubs.SqlServer
{
    internal sealed class Sql : IDisposable
    {
        private const RegexOptions I = RegexOptions.IgnoreCase;
        private const string Name = @"(?:\[[^\]]+\]|[\w\-#@]+)";
        private static readonly string Qualified = $@"(?<name>{Name}(?:\s*\.\s*{Name}?)*)";
        private readonly Server _server;
        private readonly Session _session;
        private SqliteConnection _connection;
        private string _connectedTo;
        private SqliteTransaction _transaction;

        public Sql(Server server, Session session)
        {
            _server = server;
            _session = session;
        }

        /// <summary>Creates the SQLite file of a database, with its tables of procedure and function definitions and of
        /// extended properties.</summary>
        public static void Create(Server server, string database)
        {
            using (var connection = Open(server.FileOf(database)))
            using (var command = new SqliteCommand("CREATE TABLE IF NOT EXISTS __objects (name TEXT PRIMARY KEY COLLATE NOCASE, type TEXT, definition TEXT); "
                + "CREATE TABLE IF NOT EXISTS __properties (class INTEGER NOT NULL DEFAULT 0, major_id INTEGER NOT NULL DEFAULT 0, name TEXT NOT NULL, value TEXT, PRIMARY KEY (class, major_id, name))", connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private static SqliteConnection Open(string file)
        {
            var connection = new SqliteConnection($"Data Source={file};Pooling=False");
            connection.Open();
            using (var command = new SqliteCommand("PRAGMA foreign_keys = ON", connection)) command.ExecuteNonQuery();
            return connection;
        }

        private SqliteConnection Connection
        {
            get
            {
                if (_connection == null || (_connectedTo != _session.Database && _transaction == null))
                {
                    _connection?.Dispose();
                    _connection = Open(_server.FileOf(_session.Database));
                    _connectedTo = _session.Database;
                }
                return _connection;
            }
        }

        public void Begin() => _transaction = _transaction ?? Connection.BeginTransaction();

        public void Commit()
        {
            _transaction?.Commit();
            _transaction = null;
        }

        public void Rollback()
        {
            _transaction?.Rollback();
            _transaction = null;
        }

        /// <summary>Runs a batch (or the statement of sp_executesql) with its parameters: one outcome per
        /// result set (ResultSet) or count of rows (long).</summary>
        public List<object> Execute(string text, Dictionary<string, object> parameters)
        {
            text = Regex.Replace(text, @"--[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline);
            Match use = Regex.Match(text, $@"^\s*USE\s+(?<db>{Name})\s*;?", I);
            if (use.Success)
            {
                string database = Unquote(use.Groups["db"].Value);
                if (!_server.Exists(database)) throw new SqlError(911, $"Database '{database}' does not exist. Make sure that the name is entered correctly.");
                _session.Database = _server.Canonical(database);
                text = text.Substring(use.Length);
                if (text.Trim().Length == 0) return new List<object>();
            }
            var none = new List<object>();
            Match define = Regex.Match(text, $@"^\s*(?<verb>CREATE|ALTER)(\s+OR\s+ALTER)?\s+(?<type>PROCEDURE|PROC|FUNCTION)\s+{Qualified}", I);
            if (define.Success) { Define(define.Groups["name"].Value, define.Groups["type"].Value.ToUpperInvariant(), text); return none; }
            if (Regex.IsMatch(text, @"xp_instance_regread", I)) return Registry(text, parameters);
            if (Regex.IsMatch(text, @"xp_msver", I)) return MsVer();
            // IF DB_ID(...) IS [NOT] NULL: the creation or deletion is done only where it is due.
            bool guarded = Regex.IsMatch(text, @"\bIF\s+DB_ID\s*\(", I);
            if (Regex.IsMatch(text, @"\bCREATE\s+DATABASE\b", I))
            {
                string database = DatabaseName(text, "CREATE DATABASE", parameters);
                if (!(_server.Exists(database) && guarded)) CreateDatabase(database);
                return none;
            }
            if (Regex.IsMatch(text, @"\bDROP\s+DATABASE\b", I))
            {
                string database = DatabaseName(text, "DROP DATABASE", parameters);
                if (_server.Exists(database) || !guarded) DropDatabase(database);
                return none;
            }
            string Value(Group g) => g.Value.StartsWith("@") ? parameters.TryGetValue(g.Value, out object v) ? v as string : null : Unquote(g.Value.TrimStart('N').Trim('\''));
            const string file = @"(?<file>N?'[^']*'|@\w+)";
            Match backup = Regex.Match(text, $@"\bBACKUP\s+DATABASE\s+(?<db>{Name})\s+TO\s+DISK\s*=\s*{file}", I);
            if (backup.Success) { Backup(Value(backup.Groups["db"]), Value(backup.Groups["file"])); return none; }
            Match restore = Regex.Match(text, $@"\bRESTORE\s+DATABASE\s+(?<db>{Name})\s+FROM\s+DISK\s*=\s*{file}", I);
            if (restore.Success) { Restore(Value(restore.Groups["db"]), Value(restore.Groups["file"])); return none; }
            // Local variables (DECLARE without a value, SET from a literal) are kept among the parameters.
            const string declared = @"(?<variable>@\w+)\s+(AS\s+)?\w+\b(\s*\(\s*(\d+|MAX)\s*\))?";
            Match declare = Regex.Match(text, $@"^\s*DECLARE\s+{declared}(\s*,\s*{declared})*(?!\s*[=(,])\s*;?", I);
            Match set = Regex.Match(text, @"^\s*SET\s+(?<variable>@\w+)\s*=\s*N?'(?<text>(''|[^'])*)'(?!\s*\+)\s*;?", I);
            if (declare.Success || set.Success)
            {
                Match m = declare.Success ? declare : set;
                foreach (Capture variable in m.Groups["variable"].Captures) parameters[variable.Value] = set.Success ? m.Groups["text"].Value.Replace("''", "'") : null;
                text = text.Substring(m.Length);
                return text.Trim().Length == 0 ? none : Execute(text, parameters);
            }
            Match block = Regex.Match(text, $@"^\s*BEGIN\b{NotTransaction}(?<body>.*)\bEND\s*;?\s*$", I | RegexOptions.Singleline);
            if (block.Success) return Execute(block.Groups["body"].Value, parameters);
            Match branch = Regex.Match(text, $@"^\s*IF\s+({Condition})\s*", I);
            if (branch.Success) return If(branch, text.Substring(branch.Length), parameters);
            Match dynamic = Regex.Match(text, @"^\s*EXEC(UTE)?\s*\(\s*N?'(?<sql>(''|[^'])*)'\s*\)\s*;?\s*$", I);
            if (dynamic.Success) return Execute(dynamic.Groups["sql"].Value.Replace("''", "'"), parameters);
            object Argument(Match a) => a.Groups["text"].Success ? a.Groups["text"].Value.Replace("''", "'") : parameters.TryGetValue(a.Groups["value"].Value, out object v) ? v : a.Groups["value"].Value;
            // sp_executesql @statement or N'statement', N'@inner type [OUTPUT], ...', arguments: by position, or by name
            // (@inner = ...); an OUTPUT argument's variable takes the inner variable's value back.
            Match nested = Regex.Match(text, @"^\s*EXEC(UTE)?\s+(\S*\.)?sp_executesql\s+(?<statement>@\w+|N?'(?<literal>(''|[^'])*)')\s*(,\s*N?'(?<declared>[^']*)'(?<arguments>.*?))?;?\s*$", I | RegexOptions.Singleline);
            if (nested.Success)
            {
                string[] names = Regex.Matches(nested.Groups["declared"].Value, @"@\w+").Select(n => n.Value).ToArray();
                Match[] values = Regex.Matches(nested.Groups["arguments"].Value, @",\s*((?<name>@\w+)\s*=\s*)?(N?'(?<text>(''|[^'])*)'|(?<value>[^,\s]+))(?<output>\s+OUT(PUT)?\b)?", I).ToArray();
                string Inner(int i) => values[i].Groups["name"].Success ? values[i].Groups["name"].Value : names[i];
                var inner = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < names.Length && i < values.Length; i++) inner[Inner(i)] = Argument(values[i]);
                string statement = nested.Groups["literal"].Success ? nested.Groups["literal"].Value.Replace("''", "'") : (string)parameters[nested.Groups["statement"].Value];
                List<object> outcomes = Execute(statement, inner);
                for (int i = 0; i < names.Length && i < values.Length; i++)
                    if (values[i].Groups["output"].Success) parameters[values[i].Groups["value"].Value] = inner.TryGetValue(Inner(i), out object v) ? v : null;
                return outcomes;
            }
            // SELECT @variable = expression ...: the variable takes the first row's value.
            Match assign = Regex.Match(text, @"^\s*SELECT\s+(?<variable>@\w+)\s*=\s*(?<select>.*?);?\s*$", I | RegexOptions.Singleline);
            if (assign.Success)
            {
                var result = (ResultSet)OnSqlite(Translate("SELECT " + assign.Groups["select"].Value, parameters), parameters)[0];
                parameters[assign.Groups["variable"].Value] = result.Rows.Count > 0 ? result.Rows[0][0] : null;
                return none;
            }
            Match principal = Regex.Match(text, $@"^\s*CREATE\s+(?<type>ASYMMETRIC\s+KEY|LOGIN)\s+{Qualified}", I);
            if (principal.Success) { Define(principal.Groups["name"].Value, Regex.Replace(principal.Groups["type"].Value.ToUpperInvariant(), @"\s+", " "), text); return none; }
            Match schema = Regex.Match(text, $@"^\s*CREATE\s+SCHEMA\s+{Qualified}", I);
            if (schema.Success) { Define(schema.Groups["name"].Value, "SCHEMA", text); return none; }
            Match property = Regex.Match(text, @"\bsp_(?<verb>add|update|drop)extendedproperty\s+@name\s*=\s*N?'(?<name>[^']*)'(\s*,\s*@value\s*=\s*N?'(?<value>(''|[^'])*)')?(\s*,\s*@level0type\s*=\s*N?'SCHEMA'\s*,\s*@level0name\s*=\s*N?'(?<schema>[^']*)')?", I);
            if (property.Success) { Property(property.Groups["name"].Value, property.Groups["verb"].Value == "drop" ? null : property.Groups["value"].Value.Replace("''", "'"), property.Groups["schema"].Success ? property.Groups["schema"].Value : null); return none; }
            Match drop = Regex.Match(text, $@"\bDROP\s+(PROCEDURE|PROC|FUNCTION)\s+(IF\s+EXISTS\s+)?{Qualified}", I);
            if (drop.Success) { Drop(drop.Groups["name"].Value); return none; }
            Match exec = Regex.Match(text, $@"^\s*EXEC(UTE)?\s+(@\w+\s*=\s*)?{Qualified}\s*(?<arguments>[^;]*);?\s*$", I);
            if (exec.Success && !exec.Groups["name"].Value.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var arguments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (Match a in Regex.Matches(exec.Groups["arguments"].Value, @"(?<key>@\w+)\s*=\s*(N?'(?<text>(''|[^'])*)'|(?<value>[^,\s]+))"))
                    arguments[a.Groups["key"].Value] = Argument(a);
                return Call(exec.Groups["name"].Value, arguments, out _);
            }
            return OnSqlite(Translate(text, parameters), parameters);
        }

        /// <summary>The conditions of IF that are evaluated here: [NOT] EXISTS (select), OBJECT_ID / SCHEMA_ID / COL_LENGTH / DB_ID (...) IS [NOT] NULL.</summary>
        private const string Condition = @"(?<not>NOT\s+)?EXISTS\s*(?<select>\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\))|(?<function>OBJECT_ID|SCHEMA_ID|COL_LENGTH|DB_ID)\s*\(\s*N?'(?<name>[^']*)'(\s*,\s*N?'(?<second>\w+)')?\s*\)\s+IS\s+(?<not>NOT\s+)?NULL";

        /// <summary>After BEGIN: not BEGIN TRANSACTION, which opens no block.</summary>
        private const string NotTransaction = @"(?!\s+(DISTRIBUTED\s+)?TRAN)";

        /// <summary>IF condition statement [ELSE statement], then the rest of the batch: the statement that is due runs on its own.</summary>
        private List<object> If(Match branch, string rest, Dictionary<string, object> parameters)
        {
            bool holds;
            if (branch.Groups["function"].Value.Equals("DB_ID", StringComparison.OrdinalIgnoreCase))
            {
                holds = !_server.Exists(Unquote(branch.Groups["name"].Value));
            }
            else if (branch.Groups["select"].Success)
            {
                var result = (ResultSet)OnSqlite(Translate("SELECT EXISTS " + branch.Groups["select"].Value, parameters), parameters)[0];
                holds = System.Convert.ToInt64(result.Rows[0][0], CultureInfo.InvariantCulture) != 0;
            }
            else
            {
                // Schemas are the prefix of the table names ([IP].[Licence] is the table "IP.Licence"); procedures and
                // functions are kept by their last name; COL_LENGTH looks for the column among the table's.
                string[] parts = Parts(branch.Groups["name"].Value);
                string name = string.Join(".", parts.Length == 2 && parts[0].Equals("dbo", StringComparison.OrdinalIgnoreCase) ? parts.Skip(1) : parts);
                string function = branch.Groups["function"].Value.ToUpperInvariant();
                string sql = function == "SCHEMA_ID" ? "SELECT @name IN ('dbo', 'sys') OR EXISTS (SELECT 1 FROM sqlite_master WHERE name LIKE @name || '.%') OR EXISTS (SELECT 1 FROM __objects WHERE type = 'SCHEMA' AND name = @name)"
                    : function == "COL_LENGTH" ? "SELECT EXISTS (SELECT 1 FROM pragma_table_info(@name) WHERE name = @second COLLATE NOCASE)"
                    : "SELECT EXISTS (SELECT 1 FROM sqlite_master WHERE name = @name COLLATE NOCASE) OR EXISTS (SELECT 1 FROM __objects WHERE name = @last)";
                using (var command = new SqliteCommand(sql, Connection, _transaction))
                {
                    command.Parameters.AddWithValue("@name", name);
                    command.Parameters.AddWithValue("@last", parts[parts.Length - 1]);
                    command.Parameters.AddWithValue("@second", branch.Groups["second"].Value);
                    holds = (long)command.ExecuteScalar() == 0; // IS NULL
                }
            }
            if (branch.Groups["not"].Success) holds = !holds;
            string then = Statement(ref rest);
            string otherwise = null;
            Match @else = Regex.Match(rest, @"^\s*ELSE\b", I);
            if (@else.Success)
            {
                rest = rest.Substring(@else.Length);
                otherwise = Statement(ref rest);
            }
            var outcomes = new List<object>();
            if (holds || otherwise != null) outcomes.AddRange(Execute(holds ? then : otherwise, parameters));
            if (rest.Trim().Length > 0) outcomes.AddRange(Execute(rest, parameters));
            return outcomes;
        }

        /// <summary>Takes one statement off the batch: up to its ';' or an ELSE, outside quotes, brackets, parentheses and
        /// CASE or BEGIN ... END; a block, up to its END.</summary>
        private static string Statement(ref string batch)
        {
            int depth = 0;
            bool block = Regex.IsMatch(batch, $@"^\s*BEGIN\b{NotTransaction}", I);
            for (int i = 0; i < batch.Length; i++)
            {
                char c = batch[i];
                if (c == '\'' || c == '[') i = batch.IndexOf(c == '[' ? ']' : '\'', i + 1) is int end && end < 0 ? batch.Length : end;
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (char.IsLetter(c) && (i == 0 || !char.IsLetterOrDigit(batch[i - 1]) && batch[i - 1] != '_'))
                {
                    string word = Regex.Match(batch.Substring(i), @"^\w+").Value.ToUpperInvariant();
                    if (word == "CASE" || word == "BEGIN" && Regex.IsMatch(batch.Substring(i), $"^BEGIN{NotTransaction}", I)) depth++;
                    else if (word == "END" && --depth == 0 && block) { string statement = batch.Substring(0, i + 3); batch = batch.Substring(i + 3); return statement; }
                    else if (word == "ELSE" && depth == 0) { string statement = batch.Substring(0, i); batch = batch.Substring(i); return statement; }
                    i += word.Length - 1;
                }
                else if (c == ';' && depth == 0) { string statement = batch.Substring(0, i + 1); batch = batch.Substring(i + 1); return statement; }
            }
            string last = batch;
            batch = "";
            return last;
        }

        /// <summary>An RPC of a procedure whose definition is kept: the maintenance backup, the domain lookups, the list of
        /// the databases and the checkpoint are done here; any other answers its return status 0.</summary>
        public List<object> Call(string name, Dictionary<string, object> parameters, out int status)
        {
            status = 0;
            string[] parts = Parts(name);
            string procedure = parts[parts.Length - 1];
            string database = parts.Length == 3 && parts[0].Length > 0 ? parts[0] : _session.Database;
            if (_server.Exists(database))
            {
                using (var connection = Open(_server.FileOf(database)))
                using (var command = new SqliteCommand("SELECT COUNT(*) FROM __objects WHERE name = @name", connection))
                {
                    command.Parameters.AddWithValue("@name", procedure);
                    if ((long)command.ExecuteScalar() > 0)
                    {
                        if (procedure.Equals("GetApplicationDomains", StringComparison.OrdinalIgnoreCase)) return new List<object> { ApplicationDomains(parameters, "@") };
                        if (procedure.Equals("PSGetApplicationDomains", StringComparison.OrdinalIgnoreCase)) return new List<object> { ApplicationDomains(parameters, "@e") };
                        if (procedure.Equals("GetDataBasesList", StringComparison.OrdinalIgnoreCase)) return new List<object> { DataBasesList() };
                        if (procedure.Equals("DatabaseCheckpoint", StringComparison.OrdinalIgnoreCase)) { Checkpoint(parameters.TryGetValue("@eDatabases", out object named) ? named as string : null); return new List<object>(); }
                        return procedure.Equals("DatabaseBackup", StringComparison.OrdinalIgnoreCase) ? new List<object> { DatabaseBackup(parameters) } : new List<object>();
                    }
                }
            }
            throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        }

        private List<object> Registry(string text, Dictionary<string, object> parameters)
        {
            string key = parameters.TryGetValue("@SqlKeyName", out object k) ? k as string : null;
            string value = parameters.TryGetValue("@SqlParameterName", out object v) ? v as string : null;
            Match literal = Regex.Match(text, @"xp_instance_regread\s+N?'[^']*'\s*,\s*N?'(?<key>[^']*)'\s*,\s*N?'(?<value>[^']*)'", I);
            if (literal.Success)
            {
                key = literal.Groups["key"].Value.Split('\\').Last();
                value = literal.Groups["value"].Value;
            }
            string folder = _server.Folder($@"{key}\{value}");
            return new List<object> { Single("", ColumnKind.String, folder) };
        }

        private List<object> MsVer()
        {
            var result = new ResultSet { Names = { "Name", "Value" }, Kinds = { ColumnKind.String, ColumnKind.String } };
            foreach (var setting in _server.Settings.Where(s => s.Key.StartsWith("msver.", StringComparison.OrdinalIgnoreCase)))
                result.Rows.Add(new object[] { setting.Key.Substring(6), setting.Value });
            return new List<object> { result };
        }

        private string DatabaseName(string text, string verb, Dictionary<string, object> parameters)
        {
            Match literal = Regex.Match(text, verb.Replace(" ", @"\s+") + $@"\s+(?<db>{Name})", I);
            if (literal.Success) return Unquote(literal.Groups["db"].Value);
            if (parameters.TryGetValue("@SqlDatabaseName", out object name)) return (string)name;
            Match declared = Regex.Match(text, @"DECLARE\s+@\w+\s+sysname\s*=\s*N?'(?<db>(''|[^'])*)'", I);
            if (declared.Success) return declared.Groups["db"].Value.Replace("''", "'");
            throw new SqlError(102, $"Incorrect syntax near '{verb}'.");
        }

        private void CreateDatabase(string database)
        {
            if (_server.Exists(database)) throw new SqlError(1801, $"Database '{database}' already exists. Choose a different database name.");
            Create(_server, database);
        }

        private void DropDatabase(string database)
        {
            if (!_server.Exists(database)) throw new SqlError(3701, $"Cannot drop the database '{database}', because it does not exist or you do not have permission.", 11);
            if (string.Equals(_connectedTo, database, StringComparison.OrdinalIgnoreCase)) Dispose();
            File.Delete(_server.FileOf(database));
        }

        /// <summary>[ZALNETRO].[DatabaseBackup]: a full backup of each database named, one CurrentFilePath row per file.</summary>
        private ResultSet DatabaseBackup(Dictionary<string, object> parameters)
        {
            string Text(string key) => parameters.TryGetValue(key, out object v) ? v as string : null;
            string directory = Text("@Directory");
            if (string.IsNullOrEmpty(directory)) directory = _server.Folder(@"MSSQLServer\BackupDirectory");
            directory = directory.Replace("''", "'");
            var result = new ResultSet { Names = { "CurrentFilePath" }, Kinds = { ColumnKind.String } };
            foreach (string database in (Text("@Databases") ?? "").Split(',').Select(d => Unquote(d.Trim())).Where(d => d.Length > 0))
            {
                if (!_server.Exists(database)) throw new SqlError(50000, $"The database {database} does not exist.");
                string file = Text("@FileName");
                if (string.IsNullOrEmpty(file))
                    file = Text("@UseDataBaseNameOnlyForBackupName") == "Y" ? database + ".bak" : $"{database}_FULL_{DateTime.Now:yyyyMMdd_HHmmss}.bak";
                string path = Path.Combine(PathOf(directory), file);
                Backup(database, path);
                result.Rows.Add(new object[] { path });
            }
            return result;
        }

        /// <summary>[IW].[GetApplicationDomains] (parameters @ApplicationName ...) and [IW].[PSGetApplicationDomains]
        /// (@eApplicationName ..., and @esCheckSum, the checksum of the rows, given back), as the deploy script defines
        /// them: one row per domain ([IP].[Domain]) of the databases of GetDataBasesList, filtered by the parameters given
        /// (a client id keeps the domains that one of its licences in [IP].[Licence] names).</summary>
        private ResultSet ApplicationDomains(Dictionary<string, object> parameters, string prefix)
        {
            object Parameter(string key) => parameters.TryGetValue(prefix + key.Substring(1), out object v) && v != null && v != DBNull.Value ? v : null;
            var result = new ResultSet
            {
                Names = { "DataBaseName", "ApplicationName", "DataSetLabel", "VersionBase", "DomainId", "DomainName", "IsDisabled" },
                Kinds = { ColumnKind.String, ColumnKind.String, ColumnKind.String, ColumnKind.String, ColumnKind.Int, ColumnKind.String, ColumnKind.Bit }
            };
            foreach (object[] database in DataBasesList().Rows)
            {
                if (Parameter("@ApplicationName") is object application && !application.Equals(database[1])
                    || Parameter("@DataSetLabelParam") is object label && !label.Equals(database[2])) continue;
                using (var connection = Open(_server.FileOf((string)database[0])))
                using (var command = new SqliteCommand("SELECT EXISTS (SELECT 1 FROM sqlite_master WHERE name = 'IP.Domain'), EXISTS (SELECT 1 FROM sqlite_master WHERE name = 'IP.Licence')", connection))
                {
                    bool licences;
                    using (var reader = command.ExecuteReader())
                    {
                        reader.Read();
                        if (reader.GetInt64(0) == 0) continue;
                        licences = reader.GetInt64(1) != 0;
                    }
                    command.CommandText = "SELECT d.Id, d.Name, d.IsActivated = 0 FROM [IP.Domain] AS d WHERE (@domain IS NULL OR d.Id = @domain)"
                        + (licences ? " AND (@client IS NULL OR EXISTS (SELECT 1 FROM [IP.Licence] AS c WHERE c.DomainId = d.Id AND c.ClientId = @client))" : " AND @client IS NULL");
                    command.Parameters.AddWithValue("@domain", Parameter("@DomainId") ?? DBNull.Value);
                    command.Parameters.AddWithValue("@client", Parameter("@ClientId") ?? DBNull.Value);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            result.Rows.Add(new object[] { database[0], database[1], database[2], database[3], (int)reader.GetInt64(0), reader.GetString(1), reader.GetInt64(2) != 0 });
                }
            }
            if (parameters.ContainsKey("@esCheckSum"))
            {
                // As CHECKSUM_AGG: NULL for no row.
                byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(string.Join("\n", result.Rows.Select(r => string.Join("\t", r)))));
                parameters["@esCheckSum"] = result.Rows.Count == 0 ? null : (object)(long)BitConverter.ToInt32(hash, 0);
            }
            return result;
        }

        /// <summary>[IW].[GetDataBasesList]: one row per user database that carries an ApplicationName extended property,
        /// with its data set label and version ('' when it has none) and its state (0, online).</summary>
        private ResultSet DataBasesList()
        {
            var result = new ResultSet
            {
                Names = { "DataBaseName", "ApplicationName", "DataSetLabel", "VersionBase", "DataBaseState" },
                Kinds = { ColumnKind.String, ColumnKind.String, ColumnKind.String, ColumnKind.String, ColumnKind.Int }
            };
            foreach (string database in _server.Databases.Skip(1))
            {
                using (var connection = Open(_server.FileOf(database)))
                using (var command = new SqliteCommand("SELECT a.value, IFNULL(l.value, ''), IFNULL(v.value, '') FROM __properties AS a "
                    + "LEFT JOIN __properties AS l ON l.class = 0 AND l.name = 'DataSetLabel' LEFT JOIN __properties AS v ON v.class = 0 AND v.name = 'VersionBase' "
                    + "WHERE a.class = 0 AND a.name = 'ApplicationName'", connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        result.Rows.Add(new object[] { database, reader.GetString(0), reader.GetString(1), reader.GetString(2), 0 });
            }
            return result;
        }

        /// <summary>[ZALNETRO].[DatabaseCheckpoint]: CHECKPOINT in the database named (which must exist), or in each user database.
        /// SQLite writes a committed transaction to the file; what a checkpoint has left to do is that of its write-ahead log.</summary>
        private void Checkpoint(string named)
        {
            if (named != null && !_server.Exists(named)) throw new SqlError(50000, $"The database {named} does not exist.");
            foreach (string database in named != null ? new[] { named } : _server.Databases.Skip(1))
            {
                using (var connection = Open(_server.FileOf(database)))
                using (var command = new SqliteCommand("PRAGMA wal_checkpoint(TRUNCATE)", connection))
                    command.ExecuteNonQuery();
            }
        }

        private void Backup(string database, string file)
        {
            if (!_server.Exists(database)) throw new SqlError(911, $"Database '{database}' does not exist. Make sure that the name is entered correctly.");
            file = PathOf(file);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.Delete(file);
            using (var source = Open(_server.FileOf(database)))
            using (var target = Open(file))
            {
                source.BackupDatabase(target);
            }
        }

        private void Restore(string database, string file)
        {
            file = PathOf(file);
            if (!File.Exists(file)) throw new SqlError(3201, $"Cannot open backup device '{file}'. Operating system error 2(The system cannot find the file specified.).");
            if (string.Equals(_connectedTo, database, StringComparison.OrdinalIgnoreCase)) Dispose();
            File.Copy(file, Path.Combine(_server.DataFolder, database + ".db"), true);
        }

        /// <summary>Another database, attached to this connection under its name (for its [database].sys.* views).</summary>
        private string Attach(string database)
        {
            if (!_server.Exists(database)) throw new SqlError(911, $"Database '{database}' does not exist. Make sure that the name is entered correctly.");
            using (var command = new SqliteCommand("SELECT COUNT(*) FROM pragma_database_list WHERE name = @name", Connection, _transaction))
            {
                command.Parameters.AddWithValue("@name", database);
                command.Parameters.AddWithValue("@file", _server.FileOf(database));
                if ((long)command.ExecuteScalar() == 0)
                {
                    command.CommandText = "ATTACH DATABASE @file AS @name";
                    command.ExecuteNonQuery();
                }
            }
            return database;
        }

        private void Define(string name, string type, string text)
        {
            string[] parts = Parts(name);
            // A schema stays as it was created: its rowid is its schema_id.
            using (var command = new SqliteCommand($"INSERT OR {(type == "SCHEMA" ? "IGNORE" : "REPLACE")} INTO __objects (name, type, definition) VALUES (@name, @type, @definition)", Connection, _transaction))
            {
                command.Parameters.AddWithValue("@name", parts[parts.Length - 1]);
                command.Parameters.AddWithValue("@type", type.StartsWith("PROC") ? "P" : type == "FUNCTION" ? "FN" : type);
                command.Parameters.AddWithValue("@definition", (object)text ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>An extended property of the database, or of one of its schemas (sp_addextendedproperty,
        /// sp_updateextendedproperty; null: sp_dropextendedproperty).</summary>
        private void Property(string name, string value, string schema = null)
        {
            if (schema != null) Define(schema, "SCHEMA", null);
            string major = schema == null ? "0" : "(SELECT rowid FROM __objects WHERE type = 'SCHEMA' AND name = @schema)";
            string sql = value == null ? $"DELETE FROM __properties WHERE class = @class AND major_id = {major} AND name = @name"
                : $"INSERT OR REPLACE INTO __properties (class, major_id, name, value) VALUES (@class, {major}, @name, @value)";
            using (var command = new SqliteCommand(sql, Connection, _transaction))
            {
                command.Parameters.AddWithValue("@class", schema == null ? 0 : 3);
                command.Parameters.AddWithValue("@schema", (object)schema ?? DBNull.Value);
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@value", (object)value ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        private void Drop(string name)
        {
            string[] parts = Parts(name);
            using (var command = new SqliteCommand("DELETE FROM __objects WHERE name = @name", Connection, _transaction))
            {
                command.Parameters.AddWithValue("@name", parts[parts.Length - 1]);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Puts the T-SQL forms that SQLite does not know in its words; server functions become their values.</summary>
        private string Translate(string text, Dictionary<string, object> parameters)
        {
            string Quote(string s) => s == null ? "NULL" : "'" + s.Replace("'", "''") + "'";
            string Argument(Match m) => m.Groups["text"].Success ? m.Groups["text"].Value : m.Groups["parameter"].Success && parameters.TryGetValue(m.Groups["parameter"].Value, out object v) ? v as string : null;
            const string argument = @"\(\s*(N?'(?<text>[^']*)'|(?<parameter>@\w+))?\s*\)";
            string[] databases = _server.Databases;
            text = Regex.Replace(text, @"SERVERPROPERTY\s*" + argument, m => Quote(_server.Settings.TryGetValue(Argument(m) ?? "", out string v) ? v : null), I);
            text = Regex.Replace(text, @"\bDB_ID\s*" + argument, m =>
            {
                int index = Array.FindIndex(databases, d => string.Equals(d, m.Groups[1].Success ? Argument(m) : _session.Database, StringComparison.OrdinalIgnoreCase));
                return index < 0 ? "NULL" : Id(index).ToString();
            }, I);
            text = Regex.Replace(text, @"\bDB_NAME\s*\(\s*\)", Quote(_session.Database), I);
            text = Regex.Replace(text, @"@@VERSION\b", Quote($"Microsoft SQL Server {_server.Version} (SQL Server stand-in on SQLite)"), I);
            text = Regex.Replace(text, @"@@SERVERNAME\b", Quote(_server.Name), I);
            text = Regex.Replace(text, @"@@TRANCOUNT\b", _transaction == null ? "0" : "1", I);
            text = Regex.Replace(text, @"(SCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b)", "last_insert_rowid()", I);
            text = Regex.Replace(text, @"@@ROWCOUNT\b", "changes()", I);
            string list = string.Join(" UNION ALL ", databases.Select((d, i) => $"SELECT {Quote(d)} AS name, {Id(i)} AS database_id, {Id(i)} AS dbid, {Quote(_server.FileOf(d))} AS filename, 0 AS state, 'ONLINE' AS state_desc, 0 AS user_access, 'MULTI_USER' AS user_access_desc, "
                + "0 AS is_read_only, 3 AS recovery_model, 'SIMPLE' AS recovery_model_desc, 130 AS compatibility_level, 'Latin1_General_CI_AS' AS collation_name"));
            text = Regex.Replace(text, @"(\[?master\]?\s*\.\s*)?(\[?(sys|dbo)\]?\s*\.\s*\[?(sys)?databases\]?|\.\s*\[?sysdatabases\]?)", $"({list})", I);
            text = Regex.Replace(text, @"(\[?master\]?\s*\.\s*)?\[?sys\]?\s*\.\s*\[?(?<view>asymmetric_keys|syslogins)\]?", m =>
                $"(SELECT name FROM __objects WHERE type = '{(m.Groups["view"].Value.Equals("syslogins", StringComparison.OrdinalIgnoreCase) ? "LOGIN" : "ASYMMETRIC KEY")}')", I);
            text = Regex.Replace(text, $@"(?<db>{Name})\s*\.\s*\[?sys\]?\s*\.\s*\[?extended_properties\]?", m =>
                $"(SELECT class, major_id, 0 AS minor_id, name, value FROM \"{Attach(Unquote(m.Groups["db"].Value))}\".__properties)", I);
            text = Regex.Replace(text, @"(\[?sys\]?\s*\.\s*)?\[?extended_properties\]?", "(SELECT class, major_id, 0 AS minor_id, name, value FROM __properties)", I);
            text = Regex.Replace(text, @"\[?sys\]?\s*\.\s*\[?schemas\]?", "(SELECT rowid AS schema_id, name FROM __objects WHERE type = 'SCHEMA')", I);
            text = Regex.Replace(text, @"\bSCHEMA_ID\s*\(\s*N?'(?<schema>[^']*)'\s*\)", "(SELECT rowid FROM __objects WHERE type = 'SCHEMA' AND name = '${schema}')", I);
            text = Regex.Replace(text, @"\bSET\s+(NOCOUNT|XACT_ABORT|ANSI_\w+|QUOTED_IDENTIFIER|ARITHABORT|CONCAT_NULL_YIELDS_NULL|NUMERIC_ROUNDABORT|IMPLICIT_TRANSACTIONS)\s+(ON|OFF)\s*;?", "", I);
            text = Regex.Replace(text, @"\bSET\s+(TRANSACTION\s+ISOLATION\s+LEVEL\s+(READ\s+\w+|REPEATABLE\s+READ|SNAPSHOT|SERIALIZABLE)|DATEFORMAT\s+\w+|LANGUAGE\s+\w+|LOCK_TIMEOUT\s+-?\d+|DEADLOCK_PRIORITY\s+\w+)\s*;?", "", I);
            text = Regex.Replace(text, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", I);
            text = Regex.Replace(text, @"(\[dbo\]|\bdbo)\s*\.\s*(?=[\[\w])", "", I);
            text = Regex.Replace(text, @"\b(?<keyword>FROM|JOIN|INTO|UPDATE|TABLE|REFERENCES)\s+\[?(?<schema>\w+)\]?\s*\.\s*\[?(?<table>\w+)\]?(?!\s*\.)", "${keyword} [${schema}.${table}]", I);
            // Columns named with their schema and table (IP.Domain.Id) follow their table's name.
            foreach (string table in Regex.Matches(text, @"\[(\w+\.\w+)\]").Select(t => t.Groups[1].Value).Distinct().ToList())
                text = Regex.Replace(text, $@"(?<![\w.\]])\[?{table.Replace(".", @"\]?\s*\.\s*\[?")}\]?\s*\.\s*(?=[\[\w])", $"[{table}].", I);
            text = Regex.Replace(text, @"\b(INT|BIGINT)\s+((NOT\s+NULL\s+)?)IDENTITY\s*(\(\s*\d+\s*,\s*\d+\s*\))?", "INTEGER $2", I);
            text = Regex.Replace(text, @"\(\s*MAX\s*\)", "", I);
            text = Regex.Replace(text, @"\bIF\s+OBJECT_ID\s*\(\s*N?'[^']*'(\s*,\s*N?'U')?\s*\)\s+IS\s+NULL\s+CREATE\s+TABLE\b", "CREATE TABLE IF NOT EXISTS", I);
            text = Regex.Replace(text, @"\bGETDATE\s*\(\s*\)|\bSYSDATETIME\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')", I);
            text = Regex.Replace(text, @"\bGETUTCDATE\s*\(\s*\)|\bSYSUTCDATETIME\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f', 'now')", I);
            text = Regex.Replace(text, @"\bOFFSET\s+(?<skip>\d+|@\w+)\s+ROWS?\s+FETCH\s+(NEXT|FIRST)\s+(?<take>\d+|@\w+)\s+ROWS?\s+ONLY", "LIMIT ${take} OFFSET ${skip}", I);
            text = Regex.Replace(text, @"\bISNULL\s*\(", "IFNULL(", I);
            text = Regex.Replace(text, @"\bLEN\s*\(", "LENGTH(", I);
            text = Regex.Replace(text, @"(?<![\w'])N'", "'");
            Match top = Regex.Match(text, @"^\s*SELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(?<count>\d+|@\w+)\s*\)?", I);
            if (top.Success && text.IndexOf(';', top.Length) < 0)
                text = Regex.Replace(text.Substring(0, top.Length), @"TOP\s*\(?\s*(\d+|@\w+)\s*\)?", "", I) + text.Substring(top.Length) + " LIMIT " + top.Groups["count"].Value;
            return text;
        }

        private List<object> OnSqlite(string text, Dictionary<string, object> parameters)
        {
            var outcomes = new List<object>();
            try
            {
                using (var command = new SqliteCommand(text, Connection, _transaction))
                {
                    foreach (var parameter in parameters)
                    {
                        string name = parameter.Key.StartsWith("@") ? parameter.Key : "@" + parameter.Key;
                        if (Regex.IsMatch(text, Regex.Escape(name) + @"\b", I)) command.Parameters.AddWithValue(name, parameter.Value ?? DBNull.Value);
                    }
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0) outcomes.Add(Read(reader));
                        }
                        while (reader.NextResult());
                        if (reader.RecordsAffected >= 0 && !Regex.IsMatch(text, @"^\s*(CREATE|DROP|ALTER)\b", I)) outcomes.Add((long)reader.RecordsAffected);
                    }
                }
            }
            catch (SqliteException e)
            {
                throw Error(e.Message);
            }
            catch (InvalidOperationException e) when (e.Message.Contains("parameters"))
            {
                string missing = Regex.Matches(text, @"(?<![@\w])@\w+").Select(m => m.Value).FirstOrDefault(n => !parameters.ContainsKey(n) && !parameters.ContainsKey(n.Substring(1)));
                throw new SqlError(137, $"Must declare the scalar variable \"{missing}\".", 15);
            }
            return outcomes;
        }

        private static ResultSet Read(SqliteDataReader reader)
        {
            var result = new ResultSet();
            var types = new string[reader.FieldCount];
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    if (types[i] == null && row[i] != null) types[i] = reader.GetDataTypeName(i);
                }
                result.Rows.Add(row);
            }
            for (int i = 0; i < types.Length; i++)
            {
                string name = reader.GetName(i);
                result.Names.Add(Regex.IsMatch(name, @"^[\w ]+$") ? name : "");
                if (types[i] == null)
                {
                    try { types[i] = reader.GetDataTypeName(i); } catch (Exception) { types[i] = "text"; }
                }
                string type = Regex.Replace(types[i].ToLowerInvariant(), @"\s*\(.*", "");
                // Text whose values are all dates as GETDATE() writes them is a datetime (an expression has no declared type).
                if (type == "text" && result.Rows.Any(r => r[i] != null) && result.Rows.All(r => r[i] == null || Regex.IsMatch(r[i] as string ?? "", @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d+$"))) type = "datetime";
                ColumnKind kind =
                    type == "int" || type == "integer" ? (result.Rows.All(r => r[i] == null || r[i] is long l && l >= int.MinValue && l <= int.MaxValue) ? ColumnKind.Int : ColumnKind.BigInt) :
                    type == "bigint" ? ColumnKind.BigInt :
                    type == "smallint" ? ColumnKind.SmallInt :
                    type == "tinyint" ? ColumnKind.TinyInt :
                    type == "bit" ? ColumnKind.Bit :
                    type == "float" || type == "real" || type == "double" ? ColumnKind.Float :
                    type == "decimal" || type == "numeric" || type == "money" || type == "smallmoney" ? ColumnKind.Decimal :
                    type.StartsWith("date") || type == "smalldatetime" ? ColumnKind.DateTime :
                    type == "uniqueidentifier" ? ColumnKind.Guid :
                    type.Contains("binary") || type == "image" || type == "blob" || type == "rowversion" || type == "timestamp" ? ColumnKind.Binary :
                    ColumnKind.String;
                result.Kinds.Add(kind);
                foreach (object[] row in result.Rows)
                {
                    if (row[i] != null) row[i] = Convert(kind, row[i]);
                }
            }
            return result;
        }

        private static object Convert(ColumnKind kind, object value)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (kind)
            {
                case ColumnKind.Decimal: return System.Convert.ToDecimal(value, c);
                case ColumnKind.Float: return System.Convert.ToDouble(value, c);
                case ColumnKind.DateTime: return value is string s ? DateTime.Parse(s, c) : value;
                case ColumnKind.Guid: return value is byte[] b ? new Guid(b) : Guid.Parse(value.ToString());
                case ColumnKind.String: return System.Convert.ToString(value, c);
                case ColumnKind.Binary: return value as byte[] ?? System.Text.Encoding.UTF8.GetBytes(value.ToString());
                default: return value is string t ? long.Parse(t, c) : value;
            }
        }

        /// <summary>SQLite's error in SQL Server's numbers and words.</summary>
        private static SqlError Error(string message)
        {
            Match m;
            if ((m = Regex.Match(message, @"no such table: (?<t>[\w\.]+)")).Success) return new SqlError(208, $"Invalid object name '{m.Groups["t"].Value}'.");
            if ((m = Regex.Match(message, @"no such column: (?<c>[\w\.]+)")).Success) return new SqlError(207, $"Invalid column name '{m.Groups["c"].Value}'.");
            if ((m = Regex.Match(message, @"UNIQUE constraint failed: (?<t>\w+)\.")).Success)
                return new SqlError(2627, $"Violation of PRIMARY KEY constraint 'PK_{m.Groups["t"].Value}'. Cannot insert duplicate key in object 'dbo.{m.Groups["t"].Value}'.", 14);
            if ((m = Regex.Match(message, @"NOT NULL constraint failed: (?<t>\w+)\.(?<c>\w+)")).Success)
                return new SqlError(515, $"Cannot insert the value NULL into column '{m.Groups["c"].Value}', table 'dbo.{m.Groups["t"].Value}'; column does not allow nulls. INSERT fails.");
            if (message.Contains("FOREIGN KEY constraint failed")) return new SqlError(547, "The statement conflicted with a FOREIGN KEY constraint.");
            if ((m = Regex.Match(message, @"table (?<t>\S+) already exists")).Success) return new SqlError(2714, $"There is already an object named '{m.Groups["t"].Value}' in the database.");
            if ((m = Regex.Match(message, @"near ""(?<near>[^""]*)"": syntax error")).Success) return new SqlError(102, $"Incorrect syntax near '{m.Groups["near"].Value}'.", 15);
            return new SqlError(50000, message);
        }

        /// <summary>The id of the i-th database (master first): master is 1, the others come after the system databases (1 to 4).</summary>
        private static int Id(int index) => index == 0 ? 1 : index + 4;

        private static ResultSet Single(string name, ColumnKind kind, object value) =>
            new ResultSet { Names = { name }, Kinds = { kind }, Rows = { new[] { value } } };

        private static string Unquote(string name) => name.Trim().Trim('[', ']');

        private static string[] Parts(string name) => Regex.Split(name, @"\s*\.\s*").Select(Unquote).ToArray();

        /// <summary>A path that the client wrote for Windows, on this machine.</summary>
        private static string PathOf(string path) => path.Replace("''", "'").Replace('\\', Path.DirectorySeparatorChar);

        public void Dispose()
        {
            _transaction = null;
            _connection?.Dispose();
            _connection = null;
            _connectedTo = null;
        }
    }
}
