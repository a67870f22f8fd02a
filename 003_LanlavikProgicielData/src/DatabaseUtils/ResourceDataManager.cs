/*
 * Copies localized text strings in both directions between SQL Server tables and resource files,
 * and collects any failures in the public Errors list instead of throwing. The export reads a
 * project's resources through ResourceDataReader and bulk-copies them into a uniquely named
 * staging table in tempdb. It then merges those rows into IW.Resource, IW.ResourceString and, when
 * allowed, into per-module tables, through DataSets and SqlDataAdapters. The import reads
 * IW.ResourceString for one language and country and writes each string into a resource file
 * chosen from the dotted parts of its ResourceId. Both entry points first clear the static writer,
 * module and DataSet caches, so those caches only hold state for the call that filled them.
 */
namespace Lanlavik.Progiciel.Data.DatabaseUtils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Resources;

    using Lanlavik.Data;
    using Lanlavik.Data.SqlClient;
    using Lanlavik.Progiciel.Data.Language;

    using global::System.Data.SqlClient;
    using Lanlavik.Data.DatabaseUtils;

    /// <summary>
    /// Classe de manipulation des resources dans les ressources dans les bases de donnees et les fichiers de ressources (.resX ou .resources).
    /// </summary>
    public static class ResourceDataManager
    {
        /// <summary>
        /// Le domaine IW.
        /// </summary>
        private const string IW_Domaine = "IW";

        /// <summary>
        /// Le type qui permet d'ecrire la ressource.
        /// </summary>
        private static Type _resourceWriterType;

        /// <summary>
        /// Chargement des ressources d'un fichier .dll vers la base de donnees.
        /// </summary>
        /// <param name="resDll">Resource du projet.</param>
        /// <param name="language">Langue des ressources.</param>
        /// <param name="country">Pays des ressources.</param>
        /// <param name="schema">Module des ressources a charger.</param>
        /// <param name="loadTables">If true, charge aussi les tables de correspondances.</param>
        public static void ExportToDataBase(string resDll, string language, string country, string schema, bool loadTables)
        {
            // Passing null makes the full overload fall back to the default administration
            // connection.
            ExportToDataBase(resDll, language, country, schema, loadTables, null);
        }

        /// <summary>
        /// Chargement des ressources d'un fichier .dll vers la base de donnees.
        /// </summary>
        /// <param name="resDll">Resource du projet.</param>
        /// <param name="language">Langue des ressources.</param>
        /// <param name="country">Pays des ressources.</param>
        /// <param name="schema">Module des ressources a charger.</param>
        /// <param name="loadTables">If true, charge aussi les tables de correspondances.</param>
        /// <param name="connectionString">La chaine de connection.</param>
        public static void ExportToDataBase(string resDll, string language, string country, string schema, bool loadTables, string connectionString)
        {
            // Errors is shared static state, so each export starts with an empty list and the
            // caller reads only the failures of this call.
            Errors.Clear();

            try
            {
                // These caches are keyed by module name or file path and would otherwise carry
                // adapters, DataSets and table-existence results bound to a connection that is
                // already disposed.
                _resourceWriterList.Clear();
                _moduleExcludedList.Clear();
                _moduleAutorizedList.Clear();
                _moduleList.Clear();
                _moduleDataSetList.Clear();

                // An empty or null connectionString uses the default administration connection;
                // otherwise BuildAdminConnection keeps the admin settings but retargets the server
                // and database.
                using (Connect connect = string.IsNullOrEmpty(connectionString) ? new Connect(ConnectionType.Administration) : BuildAdminConnection(connectionString))
                {
                    connect.Open();
                    // A fresh Guid with its dashes removed gives a 32-character suffix, so
                    // concurrent exports never collide on the staging table name.
                    string tableName = "tempDB.dbo.Resources_" + Guid.NewGuid().ToString().Replace("-", "");
                    var req = string.Format(
                        CultureInfo.InvariantCulture,
                        "CREATE TABLE {0} (ModuleName nvarchar(200), ResourceName nvarchar(200), ResourceId varchar(100), LanguageId varchar(2), CountryId varchar(2), Text nvarchar(max), Target varchar(20))",
                        tableName);
                    // This try is tied to the finally below, so the staging table is dropped even
                    // when its creation or the merge fails.
                    try
                    {
                        // Creation d'une table temporaire.
                        var cmd = connect.CreateSqlCommand(req);
                        cmd.ExecuteNonQuery();

                        // The constructor takes country before language, unlike this method's
                        // parameter order.
                        var reader = new ResourceDataReader(resDll, country, language);
                        reader.Schema = schema;
                        // These four entries in the reader's Schemas map each point to the "IW"
                        // constant.
                        reader.Schemas.Add("Country", IW_Domaine);
                        reader.Schemas.Add("Language", IW_Domaine);
                        reader.Schemas.Add("Currency", IW_Domaine);
                        reader.Schemas.Add("CurrencySymbol", IW_Domaine);

                        // The bulk copy runs on the same connection as the later adapters, so all
                        // the work happens against the same server and database.
                        using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connect.CurrentConnection))
                        {
                            sqlBulkCopy.DestinationTableName = tableName;
                            // The mappings map the reader's column ordinals to staging columns: 0
                            // ResourceId, 1 LanguageId, 2 CountryId, 3 Text, 4 ModuleName, 5
                            // ResourceName and 6 Target.
                            sqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, "ModuleName"));
                            sqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, "ResourceName"));
                            sqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, "ResourceId"));
                            sqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, "LanguageId"));
                            sqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, "CountryId"));
                            sqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, "Text"));
                            sqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, "Target"));
                            try
                            {
                                // After this call the staging table holds every resource the
                                // reader produced, and the merge below works only from that table.
                                sqlBulkCopy.WriteToServer(reader);

                                // The staging rows are loaded into memory as table "tResources",
                                // so the loop can compare each of them with the current database
                                // contents.
                                var adapterProgiciel = new SqlDataAdapter();
                                adapterProgiciel.TableMappings.Add("Table", "tResources");
                                var cmdProgiciel = connect.CreateSqlCommand("SELECT * FROM " + tableName);
                                adapterProgiciel.SelectCommand = cmdProgiciel;
                                var dataSetProgiciel = new DataSet("tResources");
                                adapterProgiciel.Fill(dataSetProgiciel);

                                // IW.Resource is loaded with only its Id column, and its adapter
                                // gets an INSERT command so that new ids can be written back later
                                // by Update.
                                var adapterResource = new SqlDataAdapter();
                                adapterResource.TableMappings.Add("Table", "IW.Resource");
                                var cmdResource = connect.CreateSqlCommand("SELECT Id FROM IW.Resource");
                                adapterResource.SelectCommand = cmdResource;
                                var cmdResourceInsert =
                                    connect.CreateSqlCommand("INSERT INTO IW.Resource (Id) Values (@ResourceId)");
                                // The fourth argument binds the parameter to the DataRow column
                                // "Id" when the adapter runs its inserts.
                                cmdResourceInsert.Parameters.Add("@ResourceId", SqlDbType.VarChar, 100, "Id");
                                adapterResource.InsertCommand = cmdResourceInsert;

                                var dataSetResource = new DataSet("IW.Resource");
                                adapterResource.Fill(dataSetResource);

                                // With a primary key on Id, Rows.Contains can do keyed lookups,
                                // and those lookups also find rows added earlier in the loop.
                                var clPrimaryKey = new DataColumn[1];
                                clPrimaryKey[0] = dataSetResource.Tables["IW.Resource"].Columns["Id"];
                                dataSetResource.Tables["IW.Resource"].PrimaryKey = clPrimaryKey;

                                // ResourceString
                                var adapterRessourceString = new SqlDataAdapter();
                                adapterRessourceString.TableMappings.Add("Table", "IW.ResourceString");
                                var cmdRessourceString =
                                    connect.CreateSqlCommand(
                                        "SELECT ResourceId, LanguageId, CountryId, Text, Target FROM IW.ResourceString");
                                adapterRessourceString.SelectCommand = cmdRessourceString;
                                // The parameter sizes repeat the column widths of the staging
                                // table, except Text, which is bound as NVarChar 1000.
                                var cmdRessourceStringInsert =
                                    connect.CreateSqlCommand(
                                        "INSERT INTO IW.ResourceString (ResourceId, LanguageId, CountryId, Text, Target) VALUES (@ResourceId, @LanguageId, @CountryId, @Text, @Target)");
                                cmdRessourceStringInsert.Parameters.Add("@ResourceId", SqlDbType.VarChar, 100, "ResourceId");
                                cmdRessourceStringInsert.Parameters.Add("@LanguageId", SqlDbType.VarChar, 2, "LanguageId");
                                cmdRessourceStringInsert.Parameters.Add("@CountryId", SqlDbType.VarChar, 2, "CountryId");
                                cmdRessourceStringInsert.Parameters.Add("@Text", SqlDbType.NVarChar, 1000, "Text");
                                cmdRessourceStringInsert.Parameters.Add("@Target", SqlDbType.VarChar, 20, "Target");

                                adapterRessourceString.InsertCommand = cmdRessourceStringInsert;
                                // Only Text is ever changed on existing rows, so the UPDATE sets
                                // that one column and finds the row by its four key columns.
                                var cmdRessourceStringUpdate =
                                    connect.CreateSqlCommand(
                                        "UPDATE IW.ResourceString SET Text=@Text WHERE ResourceId=@OldResourceId AND LanguageId=@OldLanguageId AND CountryId=@OldCountryId AND Target=@OldTarget");
                                SqlParameter param = cmdRessourceStringUpdate.Parameters.Add(
                                    "@OldResourceId",
                                    SqlDbType.VarChar,
                                    100,
                                    "ResourceId");
                                // With DataRowVersion.Original, the WHERE clause matches the row
                                // as it was read from the database rather than its edited values.
                                param.SourceVersion = DataRowVersion.Original;
                                param = cmdRessourceStringUpdate.Parameters.Add("@OldLanguageId", SqlDbType.VarChar, 2, "LanguageId");
                                param.SourceVersion = DataRowVersion.Original;
                                param = cmdRessourceStringUpdate.Parameters.Add("@OldCountryId", SqlDbType.VarChar, 2, "CountryId");
                                param.SourceVersion = DataRowVersion.Original;
                                param = cmdRessourceStringUpdate.Parameters.Add("@OldTarget", SqlDbType.VarChar, 20, "Target");
                                param.SourceVersion = DataRowVersion.Original;
                                cmdRessourceStringUpdate.Parameters.Add("@Text", SqlDbType.NVarChar, 1000, "Text");
                                adapterRessourceString.UpdateCommand = cmdRessourceStringUpdate;

                                var dataSetRessourceString = new DataSet("IW.ResourceString");
                                adapterRessourceString.Fill(dataSetRessourceString);

                                // The composite key (ResourceId, LanguageId, CountryId, Target)
                                // lets Rows.Find locate the one translation for a given target.
                                var clPrimaryKeyStr = new DataColumn[4];
                                clPrimaryKeyStr[0] = dataSetRessourceString.Tables["IW.ResourceString"].Columns["ResourceId"];
                                clPrimaryKeyStr[1] = dataSetRessourceString.Tables["IW.ResourceString"].Columns["LanguageId"];
                                clPrimaryKeyStr[2] = dataSetRessourceString.Tables["IW.ResourceString"].Columns["CountryId"];
                                clPrimaryKeyStr[3] = dataSetRessourceString.Tables["IW.ResourceString"].Columns["Target"];
                                dataSetRessourceString.Tables["IW.ResourceString"].PrimaryKey = clPrimaryKeyStr;

                                string moduleName;
                                var dtProgiciel = dataSetProgiciel.Tables["tResources"];
                                // For each staged row, the loop registers the id, optionally the
                                // module mapping, and then inserts or updates the text, all in
                                // memory until the Update calls that follow.
                                foreach (DataRow drProgiciel in dtProgiciel.Rows)
                                {
                                    moduleName = drProgiciel["ModuleName"].ToString();

                                    // Several languages for one id add only one IW.Resource row;
                                    // for example, fr/FR and en/GB rows for "A.B.C" give one Id
                                    // row and two ResourceString rows.
                                    if (!dataSetResource.Tables["IW.Resource"].Rows.Contains(drProgiciel["ResourceId"]))
                                    {
                                        dataSetResource.Tables["IW.Resource"].Rows.Add(new[] { drProgiciel["ResourceId"] });
                                    }

                                    // A module table is filled only when loadTables is true, or
                                    // when the module name starts with "IW.", whatever loadTables
                                    // says.
                                    if (loadTables || moduleName.StartsWith("IW."))
                                    {
                                        if (TableModuleExists(moduleName, connect))
                                        {
                                            // ModuleDataSet caches per module name, so the second
                                            // call on the next line returns the same DataSet, and
                                            // its primary key on the first column means each
                                            // ResourceName is added once.
                                            if (!ModuleDataSet(moduleName, connect).Tables["Module"].Rows.Contains(drProgiciel["ResourceName"]))
                                            {
                                                ModuleDataSet(moduleName, connect).Tables["Module"].Rows.Add(new[] { drProgiciel["ResourceName"], drProgiciel["ResourceId"] });
                                            }
                                        }
                                    }

                                    // Find returns null when no row has this key, and the loop
                                    // then inserts the row; an existing row is changed only when
                                    // its text differs.
                                    var drRessourceString = dataSetRessourceString.Tables["IW.ResourceString"].Rows.Find(new[] { drProgiciel["ResourceId"], drProgiciel["LanguageId"], drProgiciel["CountryId"], drProgiciel["Target"] });
                                    if (drRessourceString == null)
                                    {
                                        dataSetRessourceString.Tables["IW.ResourceString"].Rows.Add(new[] { drProgiciel["ResourceId"], drProgiciel["LanguageId"], drProgiciel["CountryId"], drProgiciel["Text"], drProgiciel["Target"] });
                                    }
                                    else if (!drRessourceString["Text"].ToString().Equals(drProgiciel["Text"].ToString()))
                                    {
                                        // Assigning Text marks the row Modified, which makes
                                        // adapterRessourceString.Update run the UPDATE command for
                                        // it.
                                        drRessourceString["Text"] = drProgiciel["Text"];
                                    }
                                }

                                // The new IW.Resource ids are written first, before the module
                                // tables and IW.ResourceString rows that carry the same
                                // ResourceId.
                                adapterResource.Update(dataSetResource);
                                // Each module adapter is paired with its cached DataSet under the
                                // same module name.
                                foreach (DictionaryEntry table in _moduleList)
                                {
                                    ((SqlDataAdapter)table.Value).Update(_moduleDataSetList[table.Key] as DataSet);
                                }

                                // Update sends Added rows through the INSERT command and Modified
                                // rows through the UPDATE command; unchanged rows are skipped.
                                adapterRessourceString.Update(dataSetRessourceString);
                            }
                            catch (Exception ex)
                            {
                                // A failure in the bulk copy or merge is recorded as Source,
                                // Message and a "-----" separator, and the export goes no further.
                                Errors.Add(ex.Source);
                                Errors.Add(ex.Message);
                                Errors.Add("-----");
                            }
                            finally
                            {
                                // The reader is closed whether the merge succeeds or fails.
                                reader.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Errors.Add(ex.Source);
                        Errors.Add(ex.Message);
                        Errors.Add("-----");
                    }
                    finally
                    {
                        // Suppression de la table temporaire.
                        try
                        {
                            // Errors from the drop are ignored, so a table that was never created
                            // does not add an entry to Errors.
                            string sql = string.Format(CultureInfo.InvariantCulture, "DROP TABLE {0}", tableName);
                            var cmdDelete = connect.CreateSqlCommand(sql);
                            cmdDelete.ExecuteNonQuery();
                        }
                        catch (SqlException)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Crée une connection d'administrateur à partir d'une ConnectionString fournit.
        /// La connection d'admin est identique à la connection de base de donnée, à la différence près qu'elle utilise les paramètres d'identité
        /// de la connexion d'administration.
        /// </summary>
        /// <param name="connectionString">La ConnexionString à utiliser</param>
        /// <returns>La connection vers la base de données.</returns>
        private static Connect BuildAdminConnection(string connectionString)
        {
            // Only InitialCatalog and DataSource are taken from the caller's string; its
            // credentials and other settings are not used.
            SqlConnectionStringBuilder userConStrBuilder = new SqlConnectionStringBuilder(connectionString);
            Connect connect = new Connect(ConnectionType.Administration, connectionString);
            // The admin connection's own string supplies every other setting, such as the
            // identity, before the two values are overwritten.
            SqlConnectionStringBuilder confBuilder = new SqlConnectionStringBuilder(connect.CurrentConnection.ConnectionString);
            confBuilder.InitialCatalog = userConStrBuilder.InitialCatalog;
            confBuilder.DataSource = userConStrBuilder.DataSource;
            // The connection is returned unopened; the caller opens it inside its using block.
            connect.CurrentConnection.ConnectionString = confBuilder.ConnectionString;

            return connect;
        }

        /// <summary>
        /// Importation des resources d'une base de donnees vers un fichier ".resx".
        /// </summary>
        /// <param name="directory">Repertoire cible.</param>
        /// <param name="language">Langue des ressources.</param>
        /// <param name="country">Pays des ressources.</param>
        /// <param name="schema">Module des ressources a genérer, ou string.Empty pour tous les modules.</param>
        public static void ImportFromDataBase(string directory, string language, string country, string schema)
        {
            // Passing null leaves the choice of connection to Connect.Create.
            ImportFromDataBase(directory, language, country, schema, null);
        }

        /// <summary>
        /// Importation des resources d'une base de donnees vers un fichier ".resx".
        /// </summary>
        /// <param name="directory">Repertoire cible.</param>
        /// <param name="language">Langue des ressources.</param>
        /// <param name="country">Pays des ressources.</param>
        /// <param name="schema">Module des ressources a genérer, ou string.Empty pour tous les modules.</param>
        /// <param name="connectionString">La chaîne de connection</param>
        public static void ImportFromDataBase(string directory, string language, string country, string schema, string connectionString)
        {
            // As in the export, errors and caches are reset so that this call only reports and
            // uses its own state.
            Errors.Clear();

            try
            {
                _resourceWriterList.Clear();
                _moduleExcludedList.Clear();
                _moduleAutorizedList.Clear();
                _moduleList.Clear();
                _moduleDataSetList.Clear();

                using (Connect connect = Connect.Create(connectionString))
                {
                    connect.Open();

                    var adapter = new SqlDataAdapter();
                    adapter.TableMappings.Add("Table", "ResourceString");
                    // Every row for the given language and country is read, and the schema filter
                    // is applied in memory in the loop below.
                    string resource = "SELECT * FROM IW.ResourceString WHERE languageId=@Language AND countryId=@Country";
                    var cmd = connect.CreateSqlCommand(resource);
                    adapter.SelectCommand = cmd;
                    cmd.Parameters.Add("@Language", SqlDbType.VarChar, 2).Value = language;
                    cmd.Parameters.Add("@Country", SqlDbType.VarChar, 2).Value = country;

                    var dataSet = new DataSet("ResourceString");
                    adapter.Fill(dataSet);

                    var dtResourceString = dataSet.Tables["ResourceString"];

                    foreach (DataRow drResource in dtResourceString.Rows)
                    {
                        // The ResourceId parts give the output path: the first part is the module,
                        // the second part the file name, and the last part the key.
                        var resourceTree = drResource["ResourceId"].ToString().Split('.');
                        var module = resourceTree[0]; // Domaine

                        // When schema is empty all modules are written; otherwise the match is
                        // ordinal and case-sensitive.
                        if (!string.IsNullOrEmpty(schema) && !string.Equals(schema, module, StringComparison.Ordinal))
                        {
                            continue;
                        }

                        // For example, directory "out", ResourceId "Sales.Format.Date" and Target
                        // "Web" give module "out/Sales/Web", file "out/Sales/Web/Format.resx" and
                        // key "Date".
                        if (!string.IsNullOrEmpty(directory))
                        {
                            module = directory + '/' + module; // Domaine
                        }

                        // Target
                        var target = drResource["Target"].ToString();
                        // Rows whose Target equals DatabaseUtilsConst.TARGET_VIDE (in any case) go
                        // directly into the module folder, with no target subfolder.
                        if (!string.Equals(target, DatabaseUtilsConst.TARGET_VIDE, StringComparison.OrdinalIgnoreCase))
                        {
                            module = module + '/' + target;
                        }

                        // Without a dot there is no resource file name, so the row is skipped.
                        if (resourceTree.Length < 2)
                        {
                            continue;
                        }

                        // Any parts between the second and the last are dropped: "A.B.C.D" is
                        // written to file B with key D, and "A.B" to file B with key B.
                        var folder = resourceTree[1];  // Nature : Dimension, Format
                        var key = string.Empty;  // Name
                        if (resourceTree.Length > 1)
                        {
                            key = resourceTree[resourceTree.Length - 1];  // puisque le name est le dernier élément
                        }

                        var writer = ResourceWriter(module, folder);

                        // A later row with the same key for the same file is passed to the same
                        // writer again.
                        writer.AddResource(key, drResource["Text"]);
                    }

                    // The files are written only when their writers are closed, so this loop must
                    // run after every row has been added.
                    foreach (DictionaryEntry writer in _resourceWriterList)
                    {
                        ((IResourceWriter)writer.Value).Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Type de l'instance utilisee pour ecrire les ressources.
        /// Ex : _resourceWriterType = typeof(ResourceWriter);
        /// </summary>
        public static Type ResourceWriterType
        {
            // A null or unset value falls back to System.Resources.ResourceWriter; any other type
            // is built with one string argument, the file path.
            get { return _resourceWriterType ?? typeof(ResourceWriter); }
            set { _resourceWriterType = value; }
        }

        /// <summary>
        /// Contient les erreurs produites par les fonctions Import/Export.
        /// </summary>
        public static List<string> Errors = new List<string>();

        // Liste des .resx
        private static readonly Hashtable _resourceWriterList = new Hashtable();

        // Liste des modules non autorisés.
        private static readonly ArrayList _moduleExcludedList = new ArrayList();

        // Liste des modules autorisés.
        private static readonly ArrayList _moduleAutorizedList = new ArrayList();

        // Lste des Adapters des modules.
        private static readonly Hashtable _moduleList = new Hashtable();

        // Liste des DataSet des modules.
        private static readonly Hashtable _moduleDataSetList = new Hashtable();

        /// <summary>
        /// Retourne une instance qui permet d'ecrire la ressource.
        /// </summary>
        /// <param name="resxdirectory">Nom du répertoire.</param>
        /// <param name="moduleName">Nom du module.</param>
        /// <returns>Type de l'instance utilisee pour ecrire les ressources.</returns>
        private static IResourceWriter ResourceWriter(string resxdirectory, string moduleName)
        {
            // The cache key is the full path without its extension, so all rows for one module,
            // target and file share a single writer.
            string key = resxdirectory + '/' + moduleName;
            if (!_resourceWriterList.Contains(key))
            {
                // Missing directories, including nested ones such as "out/Sales/Web", are created
                // before the writer opens its file.
                var directory = new DirectoryInfo(resxdirectory);
                if (!directory.Exists)
                {
                    directory.Create();
                }

                // The `as` cast stores null when the configured type does not implement
                // IResourceWriter.
                var writer = Activator.CreateInstance(ResourceWriterType, key + ".resx") as IResourceWriter;
                _resourceWriterList.Add(key, writer);
            }

            return _resourceWriterList[key] as IResourceWriter;
        }

        /// <summary>
        /// Retourne vrai si la table du module existe.
        /// </summary>
        /// <param name="moduleName">Nom du module.</param>
        /// <param name="connect">La connexion a la base de donnee.</param>
        /// <returns>Le résultat du test.</returns>
        private static bool TableModuleExists(string moduleName, Connect connect)
        {
            // Both lists cache the result of the query for the rest of the call, so each module
            // name reaches sys.objects at most once.
            if (_moduleExcludedList.Contains(moduleName))
            {
                return false;
            }

            if (_moduleAutorizedList.Contains(moduleName))
            {
                return true;
            }

            // OBJECT_ID resolves a schema-qualified name such as "IW.X", and type 'u' restricts
            // the match to user tables.
            const string Sql = "SELECT 1 FROM sys.objects WHERE type in (N'u') and object_id = OBJECT_ID(@moduleName)";
            var cmd = connect.CreateSqlCommand(Sql);
            SqlParameter paraTable = SqlParameterHelper.GetParameter("moduleName", moduleName);
            cmd.Parameters.Add(paraTable);
            // ExecuteScalar returns null when no row matches, which means no user table has that
            // name.
            if (cmd.ExecuteScalar() != null)
            {
                _moduleAutorizedList.Add(moduleName);
                return true;
            }

            _moduleExcludedList.Add(moduleName);
            return false;
        }

        /// <summary>
        /// Retourne l'adapter vers la table.
        /// </summary>
        /// <param name="moduleName">Nom du module.</param>
        /// <param name="connect">La connexion a la base de donnee.</param>
        /// <returns>Le SqlDataAdapter du module.</returns>
        private static SqlDataAdapter ModuleAdapter(string moduleName, Connect connect)
        {
            // One adapter is built per module and cached, because ModuleDataSet later completes
            // its INSERT command and Update uses it again.
            if (!_moduleList.Contains(moduleName))
            {
                var adapter = new SqlDataAdapter();
                adapter.TableMappings.Add("Table", "Module");
                var selectCmd = connect.CreateSqlCommand("SELECT * FROM " + moduleName);
                adapter.SelectCommand = selectCmd;
                // {0} and {1} are placeholders for column names that are only known after the
                // table is loaded; ModuleDataSet fills them in, so this adapter must not run an
                // insert before that.
                var cmdInsert = connect.CreateSqlCommand("INSERT INTO " + moduleName + " ({0}, {1}) VALUES (@ResourceName, @ResourceId)");
                cmdInsert.Parameters.Add("@ResourceName", SqlDbType.NVarChar, 1000, "ResourceName");
                cmdInsert.Parameters.Add("@ResourceId", SqlDbType.VarChar, 100, "ResourceId");
                adapter.InsertCommand = cmdInsert;
                _moduleList.Add(moduleName, adapter);
            }

            return _moduleList[moduleName] as SqlDataAdapter;
        }

        /// <summary>
        /// Retourne le dataset vers la table du module.
        /// </summary>
        /// <param name="moduleName">Nom du module.</param>
        /// <param name="connect">La connexion à la base de données.</param>
        /// <returns>Le DataSet du module.</returns>
        private static DataSet ModuleDataSet(string moduleName, Connect connect)
        {
            // The first call for a module fills its DataSet and completes the adapter; later calls
            // return the cached DataSet unchanged.
            if (!_moduleDataSetList.Contains(moduleName))
            {
                var dataSet = new DataSet("Module");

                var adapter = ModuleAdapter(moduleName, connect);
                // Fill creates the "Module" table from SELECT *, so its column order is the
                // table's own column order.
                adapter.Fill(dataSet);

                // The first two columns are taken as ResourceName and ResourceId; a table whose
                // first two columns are Name and Key gives "INSERT INTO IW.X (Name, Key) VALUES
                // (@ResourceName, @ResourceId)".
                adapter.InsertCommand.CommandText = string.Format(
                    CultureInfo.InvariantCulture,
                    adapter.InsertCommand.CommandText,
                    dataSet.Tables["Module"].Columns[0].ColumnName,
                    dataSet.Tables["Module"].Columns[1].ColumnName);
                // The parameters are re-bound to the real column names, so Update reads the right
                // values from each added row.
                adapter.InsertCommand.Parameters["@ResourceName"].SourceColumn = dataSet.Tables["Module"].Columns[0].ColumnName;
                adapter.InsertCommand.Parameters["@ResourceId"].SourceColumn = dataSet.Tables["Module"].Columns[1].ColumnName;

                // The key on the first column makes Rows.Contains in the export loop a lookup by
                // resource name.
                var column = new DataColumn[1];
                column[0] = dataSet.Tables["Module"].Columns[0];
                dataSet.Tables["Module"].PrimaryKey = column;

                _moduleDataSetList.Add(moduleName, dataSet);
            }

            return _moduleDataSetList[moduleName] as DataSet;
        }
    }
}
