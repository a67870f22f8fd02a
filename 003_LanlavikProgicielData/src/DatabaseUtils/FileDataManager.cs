using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Lanlavik;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Globalization;
using Lanlavik.IO;

namespace Lanlavik.Progiciel.Data.DatabaseUtils
{
	public static class FileDataManager
	{
		#region Membres
		private static Type _readerType;
		private static Type _writerType;
		private static int _tempTableUniqueId = 0;
		public static List<string> Errors = new List<string>();
		#endregion membres

		#region Accesseurs
		public static Type ReaderType
		{
			set { _readerType = value; }
			get { return _readerType; }
		}

		public static Type WriterType
		{
			set { _writerType = value; }
			get { return _writerType; }
		}
		#endregion accesseurs

		/// <summary>
		/// Maps each column of desiredReader to the column of originalReader with the same name,
		/// matched case-sensitively, using their ordinals. The first match wins, and columns with
		/// no match get no mapping. If no mapping is added at all, SqlBulkCopy falls back to
		/// mapping columns by position.
		/// </summary>
		private static void SetColumnsMapping(SqlBulkCopy copier, IDataReader originalReader, IDataReader desiredReader)
		{
			int originalPosition;
			int desiredPosition;
			DataTable origSchemaTable = originalReader.GetSchemaTable();
			DataTable desiredSchemaTable = desiredReader.GetSchemaTable();
			foreach (DataRow desiredRow in desiredSchemaTable.Rows)
			{
				foreach (DataRow originalRow in origSchemaTable.Rows)
				{
					if (string.Equals(originalRow[SchemaTableColumn.ColumnName].ToString(),
						              desiredRow[SchemaTableColumn.ColumnName].ToString(), StringComparison.Ordinal))
					{
						if (int.TryParse(originalRow[SchemaTableColumn.ColumnOrdinal].ToString(), out originalPosition) &&
						    int.TryParse(desiredRow[SchemaTableColumn.ColumnOrdinal].ToString(), out desiredPosition))
						{
							copier.ColumnMappings.Add(new SqlBulkCopyColumnMapping(originalPosition, desiredPosition));
						}

						// Stops at the first original column with this name, so a duplicate name
						// in the source is mapped only once.
						break;
					}
				}
			}
		}

		public static void FileToDataBase(string xmlFileList)
		{
			// Errors is one static list shared by every entry point. Each public call clears it
			// first, so it holds only the last call's problems.
			Errors.Clear();
			try
			{
				using (Connect cnt = new Connect())
				{
					cnt.Open();
					FileToDataBaseInternal(xmlFileList, cnt);
				}
			}
			catch (Exception excep)
			{
				Errors.Add(excep.Source);
				Errors.Add(excep.Message);
				Errors.Add("-----");
			}
		}

		public static void FileToDataBase(string xmlFileList, string connectionString)
		{
			Errors.Clear();
			try
			{
				using (Connect cnt = new Connect(connectionString, (object)null))
				{
					cnt.Open();
					FileToDataBaseInternal(xmlFileList, cnt);
				}
			}
			catch (Exception excep)
			{
				Errors.Add(excep.Source);
				Errors.Add(excep.Message);
				Errors.Add("-----");
			}
		}

		/// <summary>
		/// A missing file is logged and skipped. An exception stops the remaining files and is
		/// logged once.
		/// </summary>
		private static void FileToDataBaseInternal(string xmlFileList, Connect connection)
		{
			List<string> xmlFileNameSansExtToImportList = new List<string>();

			try
			{
				if (xmlFileNameSansExtToImportList.Capacity == 0)
				{
					FileStream fichText = null;
					try
					{
						fichText = File.Open(xmlFileList, FileMode.Open, FileAccess.Read);
						using (StreamReader sReaderLibellesTables = new StreamReader(fichText))
						{
							// The StreamReader now owns the file stream, so the local is cleared
							// to stop the finally block from disposing it a second time. It stays
							// set only if the StreamReader constructor throws, and then the
							// finally block closes the file.
							fichText = null;
							string sLibelleInfo;

							while ((sLibelleInfo = sReaderLibellesTables.ReadLine()) != null)
							{
								xmlFileNameSansExtToImportList.Add(sLibelleInfo);
							}

							Console.WriteLine(FrameworkResources.Instance.GetString("GetXMLFileSucces"));
						}
					}
					finally
					{
						if (fichText != null)
						{
							fichText.Dispose();
						}
					}
				}
				foreach (string sNomFic in xmlFileNameSansExtToImportList)
				{
					// The XML files must sit next to the list file, named as each line plus
					// ".XML".
					string fileName = (Path.GetDirectoryName(xmlFileList) + "\\" + sNomFic + ".XML");
					// rechercher si le fichier existe dans le répertoire
					if (File.Exists(fileName))
					{
						using (Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
						{
							// Files in the list are always merged without deleting rows missing
							// from the file, and with no extra clause.
							StreamToDataBase(stream, sNomFic, connection, false, null);
						}
					}
					else
					{
						Errors.Add("Fichier " + fileName + " non trouvé");
						Errors.Add("-----");
					}
				}

				Console.WriteLine(FrameworkResources.Instance.GetString("ImportSucces"));
			}
			catch (Exception excep)
			{
				Errors.Add(excep.Source);
				Errors.Add(excep.Message);
				Errors.Add("-----");
			}
		}

		/// <summary>
		/// Générique : import d'un fichier XML dans une table
		/// </summary>
		/// <param name="stream">Flux source</param>
		/// <param name="tableName">Nom de la table dans laquelle importer les données (peut contenir schéma.nomtable)</param>
		/// <param name="connection">Informations de connexion à la base de données</param>
		/// <param name="deleteWhenNotMachedBySource">
		/// Valeur par défaut = False
		/// Permet de spécifier si les données de la table sont supprimées lorsqu'elles ne sont pas présentes dans la source de données
		/// Attention!! Cette propriété ne doit être renseignée que seulement si la table possède une clé primaire valide.
		/// </param>
		/// <param name="additionalClauseAfterWhenNotMatchedBySource">
		/// Valeur par défaut = null
		/// Permet d'indiquer une condition addtionnelle dans le cas de la suppression si la données est non présente dans la source
		/// </param>
		public static void StreamToDataBase(
			Stream stream,
			string tableName,
			ConnectBase connection,
			bool deleteWhenNotMachedBySource = false,
			string additionalClauseAfterWhenNotMatchedBySource = null)
		{
			if (tableName == null)
			{
				throw new ArgumentNullException("tableName");
			}

			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			string tableSansSchema = tableName.Replace(".", "_");
			// The counter is shared by every call in the process, so each import gets its own temp
			// table name. For example, "dbo.Client" on the third call gives "#tdbo_Client_3".
			_tempTableUniqueId++;
			string tmpTable = string.Format(CultureInfo.InvariantCulture, "#t{0}_{1}", tableSansSchema,
			                                _tempTableUniqueId.ToString(CultureInfo.InvariantCulture));

			//Copie de la structure de la table vers la base du container
			string commandInsertText = String.Empty;
			using (SqlCommand command = connection.CreateSqlCommand("IW.PSCreateTemporaryTable"))
			{
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add(new SqlParameter("@eTableSource", tableName));
				command.Parameters.Add(new SqlParameter("@eTableDest", tmpTable));
				// The stored procedure only returns the SQL text that creates the temp table; the
				// next command runs it. The temp table exists only for this connection's session,
				// so the bulk copy and the merge below must use the same connection.
				commandInsertText = (string) command.ExecuteScalar();
			}

			using (SqlCommand insertCommand = connection.CreateSqlCommand(commandInsertText))
			{
				insertCommand.ExecuteNonQuery();
			}

			var insertNodesXmlXmlReaderSettings = new XmlReaderSettings
				                                      {
					                                      IgnoreComments = true,
					                                      IgnoreProcessingInstructions = true,
					                                      IgnoreWhitespace = true
				                                      };
			using (XmlReader insertNodesXmlReader = XmlReader.Create(stream, insertNodesXmlXmlReaderSettings))
			{
				using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection.CurrentConnection))
				{
					// Moves the XML reader onto its first node before the reader instance is built
					// on it.
					insertNodesXmlReader.Read();
					if (ReaderType != null)
					{
						// ReaderType needs a constructor that takes an XmlReader. If ReaderType is
						// null, or the instance is not an IDataReader, no rows are copied, but the
						// temp table is still created.
						using (IDataReader dataReader = Activator.CreateInstance(ReaderType, insertNodesXmlReader) as IDataReader)
						{
							if (dataReader != null)
							{
								// This SELECT on the target table is only read for its schema. The
								// temp table is created from the same table, so the target's
								// column ordinals also serve as the temp table's ordinals.
								using (IDbCommand commandSelect =
									connection.CreateSqlCommand(string.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}", QuoteTableName(tableName))))
								{
									using (IDataReader tempSchemaTableReader = commandSelect.ExecuteReader())
									{
										SetColumnsMapping(bulkCopy, dataReader, tempSchemaTableReader);
									}
								}

								// The timeout is in seconds: 600 gives 10 minutes for a large
								// file.
								bulkCopy.BulkCopyTimeout = 600;
								bulkCopy.DestinationTableName = tmpTable;
								bulkCopy.WriteToServer(dataReader);
							}

							//Import dans la table IW
							// dans le cas où la source de donnée contient une clé primaire de type simple ou composée
							// on fait un UPDATE / INSERT / DELETE pour mettre à jour à 100% la table cible avec les nouvelles données.
							if (HasPrimaryKey(connection, tableName))
							{
								string schemaName = "dbo";
								string simpleTableName = string.Empty;
								// gestion pour les requêtes de type schema.table
								if (tableName.Contains("."))
								{
									// Only the first two dot-separated parts are used, as schema
									// and table. A name without a dot uses the dbo schema.
									string[] emplacement = tableName.Split('.');
									schemaName = emplacement[0];
									simpleTableName = emplacement[1];
								}
								else
								{
									simpleTableName = tableName;
								}
								List<string> columnNames = GetColumnNames(connection, schemaName, simpleTableName);
								List<string> pkColumnNames = GetPrimaryKeyColumnNames(connection, schemaName, simpleTableName);
								StringBuilder fieldList = new StringBuilder();
								StringBuilder fieldListWithSource = new StringBuilder();
								StringBuilder fieldsToUpdate = new StringBuilder();
								BuildRequestParts(columnNames, pkColumnNames, fieldList, fieldListWithSource, fieldsToUpdate);
								StringBuilder juncture = new StringBuilder();
								BuildJuncture(pkColumnNames, juncture);
								StringBuilder mergeRequest = new StringBuilder();
								BuildMergeRequest(
									fieldList,
									fieldListWithSource,
									fieldsToUpdate,
									juncture,
									mergeRequest,
									deleteWhenNotMachedBySource,
									additionalClauseAfterWhenNotMatchedBySource);

								using (SqlCommand mergeCommand = connection.CreateSqlCommand(mergeRequest.ToString()))
								{
									AddParametersForMergeRequest(
										mergeCommand,
										tableName,
										tmpTable,
										deleteWhenNotMachedBySource,
										additionalClauseAfterWhenNotMatchedBySource);
									mergeCommand.ExecuteNonQuery();
								}
							}
							// sinon on met à jour avec la méthode des Delete/Insert
							else
							{
								ReplaceTableByTemporaryTable(connection, tableName, tmpTable);
							}
						}
					}
				}
			}
		}

		#region Méthodes de construction de requêtes

		/// <summary>
		/// Permet de construire la requête de Merge (Update/Insert/Delete) en se basant
		/// sur les éléments passés en entrée.
		/// </summary>
		/// <remarks>
		/// Exemple de requête construite est la suivante :
		///		MERGE INTO FILE2 AS Target 
		///			USING (SELECT [COLUMN1],[COLUMN3],[COLUMN2] FROM #t_FILE2_XR681z1aURS2Tsj8akNr55q_217) AS Source ([COLUMN1],[COLUMN3],[COLUMN2]) 
		///			ON (Source.[COLUMN1] = Target.[COLUMN1] AND Source.[COLUMN2] = Target.[COLUMN2]) 
		///			WHEN MATCHED THEN UPDATE SET Target.[COLUMN1] = Source.[COLUMN1],Target.[COLUMN3] = Source.[COLUMN3],Target.[COLUMN2] = Source.[COLUMN2]
		///			WHEN NOT MATCHED BY TARGET THEN INSERT ([COLUMN1],[COLUMN3],[COLUMN2]) VALUES (Source.[COLUMN1],Source.[COLUMN3],Source.[COLUMN2])
		///		;
		/// </remarks>
		/// <param name="fieldList"></param>
		/// <param name="fieldListWithSource"></param>
		/// <param name="fieldsToUpdate"></param>
		/// <param name="juncture"></param>
		/// <param name="mergeRequest"></param>
		private static void BuildMergeRequest(StringBuilder fieldList, StringBuilder fieldListWithSource, StringBuilder fieldsToUpdate, StringBuilder juncture, StringBuilder mergeRequest, bool deleteWhenNotMachedBySource = false, string additionalClauseAfterWhenNotMatchedBySource = null)
		{
			// The table names come in as parameters already wrapped in brackets and are pasted
			// into the dynamic Execute string. The varchar(250) declaration cuts off any longer
			// quoted name.
			mergeRequest.Append("declare @tablename varchar(250) = @FullTableName; ");
			mergeRequest.Append("declare @temporaryTableName varchar(250) = @TempTableName; ");

			if (deleteWhenNotMachedBySource && !string.IsNullOrWhiteSpace(additionalClauseAfterWhenNotMatchedBySource))
			{
				mergeRequest.Append("declare @additionalClause varchar(250) = @AddlClause; ");
			}

			mergeRequest.Append("Execute(' ");
			mergeRequest.Append("MERGE INTO  ' + @tablename + ' AS Target ");
			mergeRequest.Append(string.Format(CultureInfo.InvariantCulture, "USING (SELECT {0} FROM ' + @temporaryTableName + ') ", fieldList));
			mergeRequest.Append(string.Format(CultureInfo.InvariantCulture, "AS Source ({0}) ", fieldList));
			mergeRequest.Append(string.Format(CultureInfo.InvariantCulture, "ON ({0}) ", juncture));
			// When every column is part of the key there is nothing to update, so the WHEN MATCHED
			// branch is left out. The MERGE then only inserts, and deletes if asked.
			if (fieldsToUpdate.Length > 0)
			{
				mergeRequest.Append("WHEN MATCHED ");
				mergeRequest.Append(string.Format(CultureInfo.InvariantCulture, "THEN UPDATE SET {0} ", fieldsToUpdate));
			}

			mergeRequest.Append("WHEN NOT MATCHED BY TARGET ");
			mergeRequest.Append(string.Format(CultureInfo.InvariantCulture, "THEN INSERT ({0}) ", fieldList));
			mergeRequest.Append(string.Format(CultureInfo.InvariantCulture, "VALUES ({0}) ", fieldListWithSource));

			// Rows in the target that are missing from the file are deleted only when the caller
			// asks for it. FileToDataBase never asks.
			if (deleteWhenNotMachedBySource)
			{
				mergeRequest.Append("WHEN NOT MATCHED BY SOURCE ");
				if (!string.IsNullOrWhiteSpace(additionalClauseAfterWhenNotMatchedBySource))
				{
					// The extra clause is concatenated into the dynamic SQL as condition text, not
					// compared as a value.
					mergeRequest.Append("AND ' + @AddlClause + ' ");
				}
				mergeRequest.Append("THEN DELETE");
			}
			
			// Closes both the MERGE statement and the string literal opened by Execute(' above.
			mergeRequest.Append(";')");
		}

		private static void AddParametersForMergeRequest(SqlCommand mergeCommand, string tableName, string temporaryTableName, bool deleteWhenNotMachedBySource = false, string additionalClauseAfterWhenNotMatchedBySource = null)
		{
			mergeCommand.Parameters.AddWithValue("@FullTableName", QuoteTableName(tableName));
			mergeCommand.Parameters.AddWithValue("@TempTableName", QuoteTableName(temporaryTableName));

			if (deleteWhenNotMachedBySource && !string.IsNullOrWhiteSpace(additionalClauseAfterWhenNotMatchedBySource))
			{
				mergeCommand.Parameters.AddWithValue("@AddlClause", additionalClauseAfterWhenNotMatchedBySource);
			}
		}

		/// <summary>
		/// Permet de construire la liaison de la requete de Merge (Update/Insert/Delete) en se basant
		/// sur les éléments optenus par la requête de constuciton de mergerequest.
		/// </summary>
		/// <remarks>
		/// La requête constuite est de la forme :
		///		Source.[COLUMN1] = Target.[COLUMN1] AND Source.[COLUMN2] = Target.[COLUMN2]
		/// </remarks>
		/// <param name="pkColumnNames"></param>
		/// <param name="juncture"></param>
		private static void BuildJuncture(List<string> pkColumnNames, StringBuilder juncture)
		{
			bool isFirst = true;
			foreach (var pkColumnName in pkColumnNames)
			{
				string field = new StringBuilder().Append('[').Append(pkColumnName).Append(']').ToString();

				// The separator is left out only for the first key of a builder that starts empty.
				// If the builder already holds text, the first key also gets " AND ".
				if (isFirst && juncture.Length <= 0)
				{
					isFirst = false;
				}
				else
				{
					juncture.Append(" AND ");
				}

				juncture.Append("Source.");
				juncture.Append(field);
				juncture.Append(" = Target.");
				juncture.Append(field);
			}
		}

		/// <summary>
		/// Permet de construire les différentes parties de la requête de Merge.
		/// </summary>
		/// <param name="columnNames"></param>
		/// <param name="primaryKeyColumnNames"></param>
		/// <param name="fieldList"></param>
		/// <param name="fieldListWithSource"></param>
		/// <param name="fieldsToUpdate"></param>
		private static void BuildRequestParts(List<string> columnNames, List<string> primaryKeyColumnNames, StringBuilder fieldList, StringBuilder fieldListWithSource, StringBuilder fieldsToUpdate)
		{
			bool isColumnFirst = true;
			bool isFieldToUpdateFirst = true;
			foreach (string columnName in columnNames)
			{
				// List.Contains compares case-sensitively, so the key names must match the column
				// names exactly as the catalog returns them.
				bool isPrimaryKeyField = primaryKeyColumnNames.Contains(columnName);
				string field = new StringBuilder().Append('[').Append(columnName).Append(']').ToString();

				// Commas follow the same rule as in BuildJuncture. fieldList and
				// fieldListWithSource always get the same separators, so they stay in the same
				// column order.
				if (isColumnFirst && fieldList.Length <= 0)
				{
					isColumnFirst = false;
				}
				else
				{
					fieldList.Append(",");
					fieldListWithSource.Append(",");
				}

				fieldList.Append(field);
				fieldListWithSource.Append("Source.");
				fieldListWithSource.Append(field);

				if (!isPrimaryKeyField)
				{
					if (isFieldToUpdateFirst && fieldsToUpdate.Length <= 0)
					{
						isFieldToUpdateFirst = false;
					}
					else
					{
						fieldsToUpdate.Append(",");
					}

					fieldsToUpdate.Append("Target.");
					fieldsToUpdate.Append(field);
					fieldsToUpdate.Append(" = Source.");
					fieldsToUpdate.Append(field);
				}
			}
		}
		#endregion Méthodes de construction de requêtes

		#region Methodes de récupération d'information en base
		/// <summary>
		/// Permet de récupérer la liste des noms des colonnes formant la clé primaire d'une table à l'aide d'une requête ADO.NET.
		/// </summary>
		/// <param name="connection">Informations de connexion à la base de donnée</param>
		/// <param name="schemaName">Schéma de la table dont on veut récupérer la clé primaire</param>
		/// <param name="simpleTableName">Nom de la table à laquelle on veut récupérer la clé primaire</param>
		/// <returns>Nom des colonnes regroupant la clé primaire</returns>
		private static List<string> GetPrimaryKeyColumnNames(ConnectBase connection, string schemaName, string simpleTableName)
		{
			List<string> primaryKeyColumnNames = new List<string>();
			string sqlQuery = string.Empty;
			StringBuilder tableName = new StringBuilder();

			// pour les tables temporaires on utilise une requête en fonction de la base TEMPDB
			if (simpleTableName.StartsWith("#", StringComparison.OrdinalIgnoreCase))
			{
				// Temp tables live in tempdb under a longer internal name. OBJECT_ID on
				// "tempdb..#name" resolves this session's table, and OBJECT_NAME returns that
				// internal name to match against.
				tableName.Append("tempdb..");
				sqlQuery = "SELECT COLUMN_NAME\r\n" +
									"                        FROM tempdb.INFORMATION_SCHEMA.KEY_COLUMN_USAGE \r\n" +
									"                        WHERE (TABLE_NAME = OBJECT_NAME(\r\n" +
									"                                OBJECT_ID(@TableName),\r\n" +
									"                                (SELECT database_id FROM sys.databases WHERE name = 'tempdb')))";
			}
			// on utilise une requête de constructuion de requêtes en base
			else
			{
				sqlQuery = @"SELECT COLUMN_NAME 
                        FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE 
                        WHERE OBJECTPROPERTY(OBJECT_ID(CONSTRAINT_SCHEMA + '.' + 
                            QUOTENAME(CONSTRAINT_NAME)), 'IsPrimaryKey') = 1 AND TABLE_SCHEMA = @TableSchema AND TABLE_NAME = @TableName";
			}

			tableName.Append(simpleTableName);
			using (IDbCommand cmd = connection.CreateSqlCommand(sqlQuery)) 
			{
				// The tempdb query does not use @TableSchema; it is added anyway, so both queries
				// get the same parameters.
				AddParameter(cmd, "@TableSchema", schemaName);
				AddParameter(cmd, "@TableName", tableName.ToString());
				using (IDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						// The cast to string assumes COLUMN_NAME is never null, which holds for
						// catalog views.
						primaryKeyColumnNames.Add((string) reader[0]);
					}
				}
			}

			return primaryKeyColumnNames;
		}

		/// <summary>
		/// Permet de récupérer la liste des noms des colonnes formant une table à l'aide d'une requête ADO.NET.
		/// </summary>
		/// <param name="connection">Informations de connexion à la base de donnée</param>
		/// <param name="schemaName">Schéma de la table dont on veut récupérer les colonnes</param>
		/// <param name="simpleTableName">Nom de la table à laquelle on veut récupérer les colonnes</param>
		/// <returns>Nom des colonnes de la table</returns>
		private static List<string> GetColumnNames(ConnectBase connection, string schemaName, string simpleTableName)
		{
			List<string> columnNames = new List<string>();
			string sqlQuery = string.Empty;
			StringBuilder tableName = new StringBuilder();

			// pour les tables temporaires on utilise une requête en fonction de la base TEMPDB
			if (simpleTableName.StartsWith("#", StringComparison.OrdinalIgnoreCase))
			{
				tableName.Append("tempdb..");
				sqlQuery = "SELECT COLUMN_NAME \r\n" +
									"                        FROM tempdb.INFORMATION_SCHEMA.COLUMNS \r\n" +
									"                        WHERE TABLE_NAME = OBJECT_NAME(\r\n" +
									"                            OBJECT_ID(@TableName),\r\n" +
									"                            (SELECT database_id FROM sys.databases WHERE name = 'tempdb'))";
			}
			// on utilise une requête de constructuion de requêtes en base
			else
			{
				sqlQuery = @"SELECT COLUMN_NAME 
                        FROM INFORMATION_SCHEMA.COLUMNS 
                        WHERE TABLE_SCHEMA = @TableSchema AND TABLE_NAME = @TableName";
			}

			tableName.Append(simpleTableName);
			using (IDbCommand cmd = connection.CreateSqlCommand(sqlQuery))
			{
				AddParameter(cmd, "@TableSchema", schemaName);
				AddParameter(cmd, "@TableName", tableName.ToString());
				using (IDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						columnNames.Add((string) reader[0]);
					}
				}
			}

			return columnNames;
		}

		/// <summary>
		/// Retourne vrai si la table passée en entrée contient une clé primaire
		/// </summary>
		/// <param name="connection">Informations de connexion à la base de donnée</param>
		/// <param name="tableName">Nom de la table à laquelle on veut vérifier la clé primaire</param>
		/// <returns>True ou False si la table possède une clé primaire</returns>
		private static bool HasPrimaryKey(ConnectBase connection, string tableName)
		{
			bool hasPrimaryKey = false;
			string schemaName = "dbo";
			// gestion pour les requêtes de type schema.table
			if (tableName.Contains("."))
			{
				string[] emplacement = tableName.Split('.');
				schemaName = emplacement[0];
				tableName = emplacement[1];
			}
			string sqlQuery;
			if (tableName.StartsWith("#", StringComparison.OrdinalIgnoreCase))
			{
				sqlQuery =
					"SELECT column_name FROM tempdb.information_schema.key_column_usage WHERE TABLE_SCHEMA = @TableSchema AND TABLE_NAME LIKE @TableName";
				using (IDbCommand cmd = connection.CreateSqlCommand(sqlQuery))
				{
					AddParameter(cmd, "@TableSchema", schemaName);
					// The name in tempdb has padding and a suffix added, so it is matched with
					// LIKE '%name%'. In LIKE, "_" matches any single character, so the underscores
					// in generated names are wildcards here.
					AddParameter(cmd, "@TableName", "%" + tableName + "%");
					using (IDataReader dataReader = cmd.ExecuteReader())
					{
						hasPrimaryKey = dataReader.Read();
					}
				}
			}
			else
			{
				sqlQuery =
					"SELECT column_name FROM information_schema.key_column_usage WHERE OBJECTPROPERTY(OBJECT_ID(CONSTRAINT_SCHEMA + '.' + QUOTENAME(CONSTRAINT_NAME)), 'IsPrimaryKey') = 1 AND TABLE_SCHEMA = @TableSchema AND TABLE_NAME = @TableName";
				using (IDbCommand cmd = connection.CreateSqlCommand(sqlQuery))
				{
					AddParameter(cmd, "@TableSchema", schemaName);
					AddParameter(cmd, "@TableName", tableName);
					using (IDataReader dataReader = cmd.ExecuteReader())
					{
						// Only rows of a primary key constraint count, so a table with only a
						// unique or foreign key takes the delete/insert path.
						hasPrimaryKey = dataReader.Read();
					}
				}
			}

			return hasPrimaryKey;
		}

		/// <summary>
		/// Ajoute un paramètre à la commande sql avec le nom et la valeur spécifié.
		/// </summary>
		/// <param name="tableCommand">Commande SQL</param>
		/// <param name="parameterName">Nom du paramètre</param>
		/// <param name="parameterValue">Valeur du paramètre</param>
		private static void AddParameter(IDbCommand tableCommand, string parameterName, string parameterValue)
		{
			IDbDataParameter parameter = tableCommand.CreateParameter();
			parameter.ParameterName = parameterName;
			parameter.Value = parameterValue;
			tableCommand.Parameters.Add(parameter);
		}

		/// <summary>
		/// Encadre chaque partie d'un nom de table (schéma.nomtable) par des crochets.
		/// </summary>
		/// <param name="tableName">Nom de la table</param>
		/// <returns>Nom de la table délimité</returns>
		private static string QuoteTableName(string tableName)
		{
			string[] parts = tableName.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				// Each part is bracketed and any "]" inside it is doubled. For example,
				// "dbo.My]Tab" becomes "[dbo].[My]]Tab]". Brackets already in the input are quoted
				// again rather than kept.
				parts[i] = "[" + parts[i].Replace("]", "]]") + "]";
			}

			return string.Join(".", parts);
		}
		#endregion Méthodes de récupération d'information en base

		#region Methodes de mise à jour de table en base
		/// <summary>
		/// Permet de remplacer les données de la table originale par les données d'une nouvelle temporaire en utilisant un DELETE/INSERT
		/// </summary>
		/// <param name="connection">Informations de connection à la base de données</param>
		/// <param name="tableName">Nom de la table à remplacer</param>
		/// <param name="temporaryTableName">Nom de la table temporaire de remplacement</param>
		private static void ReplaceTableByTemporaryTable(ConnectBase connection, string tableName, string temporaryTableName)
		{
			// The delete and the reload are two separate commands. INSERT ... SELECT * matches
			// columns by position, so the temp table must have the same column order as the
			// target.
			using (SqlTransaction transaction = connection.CurrentConnection.BeginTransaction())
			{
				SqlCommand deleteCommand =
					connection.CreateSqlCommand(string.Format(CultureInfo.InvariantCulture, "DELETE FROM {0}", QuoteTableName(tableName)));
				deleteCommand.Transaction = transaction;
				deleteCommand.ExecuteNonQuery();

				SqlCommand copyCommand =
					connection.CreateSqlCommand(string.Format(CultureInfo.InvariantCulture, "INSERT INTO {0} SELECT * FROM {1}", QuoteTableName(tableName), QuoteTableName(temporaryTableName)));
				copyCommand.Transaction = transaction;
				copyCommand.ExecuteNonQuery();

				transaction.Commit();
			}
		}
		#endregion Methodes de mise à jour de table en base

		public static void DataBaseToFile(string destinationDirectory, string XMLFileList, bool createTargetDirectory)
		{
			DataBaseToFile(destinationDirectory, XMLFileList, createTargetDirectory, null);
		}

		public static void DataBaseToFile(string destinationDirectory, string XMLFileList, bool createTargetDirectory, string connectionString)
		{
			Errors.Clear();
			try
			{
				if (!Directory.Exists(destinationDirectory))
				{
					if (createTargetDirectory)
					{
						Directory.CreateDirectory(destinationDirectory);
					}
					else
					{
						// A missing directory with createTargetDirectory false ends the export
						// without adding anything to Errors.
						return;
					}
				}

				try
				{
					string libelleTable;
					string fichier;
					using (Connect connect = Connect.Create(connectionString))
					{
						connect.Open();
						//Lecture dans le fichier du libellé des tables
						FileStream stream = null;
						try
						{
							stream = File.Open(XMLFileList, FileMode.Open, FileAccess.Read);

							using (StreamReader sReaderLibellesTables = new StreamReader(stream))
							{
								stream = null;
								while ((libelleTable = sReaderLibellesTables.ReadLine()) != null)
								{
									using (SqlCommand command = connect.CreateSqlCommand(""))
									{
										// Each line of the list file is taken as a table name,
										// optionally as schema.table.
										command.CommandText = "SELECT * FROM " + QuoteTableName(libelleTable);
										command.CommandType = CommandType.Text;

										using (SqlDataReader readers = command.ExecuteReader())
										{
											// A table with no rows produces no file, so a file
											// left from an earlier export keeps its old content.
											if (readers.HasRows)
											{
												// The file name is the line exactly as read, dot
												// included. For example, "dbo.Client" gives
												// "dbo.Client.xml".
												fichier = destinationDirectory + "\\" + libelleTable + ".xml";

												using (Stream outstream = File.Open(fichier, FileMode.Create, FileAccess.Write))
												{
													// WriterType needs a constructor that takes a
													// Stream. If it is null, an empty file is still
													// created for each table that has rows.
													if (WriterType != null)
													{
														var adoDataWriter =
															Activator.CreateInstance(WriterType, outstream) as IDataWriter;

														DataCopy dataToExport = new DataCopy
																			{
																				Writer = adoDataWriter,
																				Reader = readers
																			};

														dataToExport.Execute(libelleTable);
														adoDataWriter.Close();
													}
												}
											}
										}
									}
								}
								Console.WriteLine(FrameworkResources.Instance.GetString("GetTablesSucces"));
							}
						}
						finally
						{
							if (stream != null)
							{
								stream.Dispose();
							}
						}

						Console.WriteLine(FrameworkResources.Instance.GetString("ExportSucces"));
					}
				}
				catch (Exception excep)
				{
					Errors.Add(excep.Source);
					Errors.Add(excep.Message);
					Errors.Add("-----");
				}
			}
			catch (Exception excep)
			{
				Errors.Add(excep.Source);
				Errors.Add(excep.Message);
				Errors.Add("-----");
			}
		}

		#region Conversion du contenu ISASQL en script SQL Server
		public static void ExecuteIsaSqlFile(string baseName, string isaSqlFile)
		{
			ExecuteIsaSqlFile(baseName, isaSqlFile, null);
		}

		public static void ExecuteIsaSqlFile(string baseName, string isaSqlFile, string dataSource)
		{
			Errors.Clear();
			IniDocument iniDocISasql = new IniDocument(isaSqlFile);
			try
			{
				string script;

				SqlHelper helper = new SqlHelper(dataSource);
				IniSection section = iniDocISasql.Sections["Parametres"];
				// The type must be exactly "SQL SERVER", compared case-sensitively. Anything else,
				// or a missing Parametres section, only logs the resource message.
				if (section != null && string.Equals(section.GetValue("Type"), "SQL SERVER", StringComparison.Ordinal))
				{
					// Section 0 is skipped and each later section is run as one script. Item 0 of
					// each section is skipped too.
					for (int i = 1; i < iniDocISasql.Sections.Count; i++)
					{
						section = iniDocISasql.Sections[i];
						script = "";
						for (int j = 1; j < section.ItemCount; j++)
						{
							string temp = section.GetItem(j).Value;
							if (temp != null)
							{
								// Double quotes become spaces and leading blanks are trimmed.
								// Items are then joined with no separator, so each item must carry
								// its own spacing between SQL tokens.
								script += temp.Replace('\"', ' ').TrimStart();
							}
						}
						helper.ExecuteScriptStream(script, baseName);
					}
				}
				else
				{
					Errors.Add(FrameworkResources.Instance.GetString("ErrorParadoxSQLFile"));
					Errors.Add("-----");
				}
			}
			catch (Exception excep)
			{
				Errors.Add(excep.Source);
				Errors.Add(excep.Message);
				Errors.Add("-----");
			}
		}
		#endregion Conversion du contenu ISASQL en script SQL Server

		public static void CreateTablesFile(List<string> tablesList, string destinationFile)
		{
			Errors.Clear();
			// A null or empty list writes no file and records the resource message instead.
			if ((tablesList != null) && (tablesList.Count > 0))
			{
				try
				{
					// Passing false to StreamWriter overwrites any existing file.
					using (StreamWriter sWriter = new StreamWriter(destinationFile, false))
					{
						foreach (string s in tablesList)
						{
							// Every name is followed by ";", including the last one. For example,
							// ["A","B"] gives "A;B;" on one line.
							sWriter.Write(s);
							sWriter.Write(";");
						}
					}
				}
				catch (Exception excep)
				{
					Errors.Add(excep.Source);
					Errors.Add(excep.Message);
					Errors.Add("-----");
				}
			}
			else
			{
				Errors.Add(FrameworkResources.Instance.GetString("MustChooseOneTable"));
				Errors.Add("-----");
			}
		}
	}
}
