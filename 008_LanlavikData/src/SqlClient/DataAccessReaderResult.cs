using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Lanlavik.Data;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Résultat contenant les lignes de la requête sous forme de lecteur.
	/// </summary>
	public class DataAccessReaderResult : DataAccessResultBase, System.Data.IDataReader, System.Data.IDataRecord, IDisposable
	{
        /// <summary>
        /// Structure permettant de lire le résultat de la requête.
        /// </summary>
        private SqlDataReader _dr;

        /// <summary>
        /// Constructeur mettant à jour le résultat.
        /// </summary>
        /// <param name="br">Résultat de la transformation.</param>
        public DataAccessReaderResult(BusinessResult br) : base(br)
        {
        }

        /// <summary>
        /// Until a reader is set, every accessor returns its default value instead of reading.
        /// </summary>
        internal void InitializeReader(SqlDataReader dr)
        {
            _dr = dr;
        }

        #region Fonctions typées
        /// <summary>
        /// Retourne la valeur "cast" en string.
        /// </summary>
        /// <param name="field">Le DataAccessFieldDescription</param>
        /// <returns>La valeur</returns>
        public string GetStringValue(DataAccessFieldDescription field)
        {
            // With no reader the result is null, never an exception.
            string val = null;
            if (_dr != null)
                val = DataReaderHelper.GetStringValue(_dr, field.Name);
            return val;
        }

        /// <summary>
        /// Retourne la valeur "cast" en string.
        /// </summary>
        /// <param name="fieldName">Nom du champ retourné par la requête à renvoyer.</param>
        /// <returns>La valeur</returns>
        public string GetStringValue(string fieldName)
        {
            string val = null;
            if (_dr != null)
                val = DataReaderHelper.GetStringValue(_dr, fieldName);
            return val;
        }

		/// <summary>
		/// Retourne la valeur "cast" dans la valeur souhaitée.
		/// </summary>
		/// <typeparam name="TValue">Type de la valeur retournée.</typeparam>
        /// <param name="field">Le DataAccessFieldDescription</param>
		/// <param name="valueIfDBNull">La valeur à utiliser si la valeur récupérée est DBNull.</param>
		/// <returns>La valeur</returns>
		public TValue GetValue<TValue>(DataAccessFieldDescription field, TValue valueIfDBNull)
        {
            // With no reader the DBNull fallback value is returned.
            TValue val = valueIfDBNull;
            if(_dr != null)
                val = DataReaderHelper.GetValue<TValue>(_dr, field.Name, valueIfDBNull);
            return val;
        }

		/// <summary>
		/// Retourne la valeur "cast" dans la valeur souhaitée.
		/// </summary>
		/// <typeparam name="TValue">Type de la valeur retournée.</typeparam>
		/// <param name="fieldName">Nom du champ retourné par la requête à renvoyer.</param>
		/// <param name="valueIfDBNull">La valeur à utiliser si la valeur récupérée est DBNull.</param>
		/// <returns>La valeur</returns>
        public TValue GetValue<TValue>(string fieldName, TValue valueIfDBNull)
        {
            TValue val = valueIfDBNull;
            if (_dr != null)
                val = DataReaderHelper.GetValue<TValue>(_dr, fieldName, valueIfDBNull);
            return val;
        }

		/// <summary>
		/// Retourne la valeur "cast" dans la valeur souhaitée.
		/// </summary>
		/// <typeparam name="TValue">Type de la valeur retournée.</typeparam>
        /// <param name="field">Le DataAccessFieldDescription</param>
		/// <returns>La valeur</returns>
        public TValue GetValue<TValue>(DataAccessFieldDescription field) where TValue : struct
        {
            // Unlike the nullable overloads, this one does not check for a missing reader.
            return DataReaderHelper.GetValue<TValue>(_dr, field.Name);
        }

		/// <summary>
		/// Retourne la valeur "cast" dans la valeur souhaitée.
		/// </summary>
		/// <typeparam name="TValue">Type de la valeur retournée.</typeparam>
		/// <param name="fieldName">Nom du champ retourné par la requête à renvoyer.</param>
		/// <returns>La valeur</returns>
        public TValue GetValue<TValue>(string fieldName) where TValue : struct
        {
            return DataReaderHelper.GetValue<TValue>(_dr, fieldName);
        }

		/// <summary>
		/// Retourne la valeur "cast" dans la valeur nullable souhaitée.
		/// </summary>
		/// <typeparam name="TValue">Type de la valeur retournée.</typeparam>
        /// <param name="field">Le DataAccessFieldDescription</param>
		/// <returns>La valeur</returns>
        public TValue? GetNullableValue<TValue>(DataAccessFieldDescription field) where TValue : struct
        {
            TValue? val = default(TValue?);
            if(_dr != null)
                val = DataReaderHelper.GetNullableValue<TValue>(_dr, field.Name);
            return val;
        }

		/// <summary>
		/// Retourne la valeur "cast" dans la valeur nullable souhaitée.
		/// </summary>
		/// <typeparam name="TValue">Type de la valeur retournée.</typeparam>
		/// <param name="fieldName">Nom du champ retourné par la requête à renvoyer.</param>
		/// <returns>La valeur</returns>
        public TValue? GetNullableValue<TValue>(string fieldName)  where TValue : struct
        {
            TValue? val = default(TValue?);
            if(_dr != null)
                val = DataReaderHelper.GetNullableValue<TValue>(_dr, fieldName);
            return val;
        }

        /// <summary>
        /// Récupérère un objet Binary sans le désérialiser.
        /// Attention dans le cas où le serveur utilise SqlNetwork.Encryption du fait de la limitation à 4096 on ne peut pas récupérer plus de 500ko
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="field"></param>
        /// <returns></returns>
        public TValue GetBinaryObject<TValue>(DataAccessFieldDescription field)
        {
            // No check for a missing reader is made here either.
            return DataReaderHelper.GetBinaryObject<TValue>(_dr, field.Name);
        }

        /// <summary>
        /// Récupérère un objet Binary sans le désérialiser.
        /// Attention dans le cas où le serveur utilise SqlNetwork.Encryption du fait de la limitation à 4096 on ne peut pas récupérer plus de 500ko
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="fieldName">Nom du champ retourné par la requête à renvoyer.</param>
        /// <returns></returns>
        public TValue GetBinaryObject<TValue>(string fieldName)  
        {
            return DataReaderHelper.GetBinaryObject<TValue>(_dr, fieldName);
        }

        /// <summary>
        /// Retourne la valeur "cast" dans un GUID.
        /// </summary>
        /// <param name="field">Le DataAccessFieldDescription</param>
        /// <returns>La valeur</returns>
        public Guid GetGuidValue(DataAccessFieldDescription field)
        {
            Guid val = Guid.Empty;
            if (_dr != null)
                val = DataReaderHelper.GetGuidValue(_dr, field.Name);
            return val;
        }

        /// <summary>
        /// Retourne la valeur "cast" dans un GUID.
        /// </summary>
        /// <param name="fieldName">Nom du champ retourné par la requête à renvoyer.</param>
        /// <returns>La valeur</returns>
        public Guid GetGuidValue(string fieldName)
        {
            Guid val = Guid.Empty;
            if(_dr != null)
                val = DataReaderHelper.GetGuidValue(_dr, fieldName);
            return val;
        }

        /// <summary>
        /// Retourne la valeur "cast" dans l'énumération souhaitée.
        /// </summary>
        /// <param name="fieldName">Nom du champ retourné par la requête à renvoyer.</param>
        /// <returns>La valeur</returns>
        public TEnum GetEnumValue<TEnum>(string fieldName)
        {
            TEnum val = default(TEnum);
            if(_dr != null)
                val = DataReaderHelper.GetEnumValue<TEnum>(_dr, fieldName);
            return val;
        }

		/// <summary>
		/// Retourne la valeur "cast" dans l'énumération souhaitée.
		/// </summary>
		/// <param name="field">Le DataAccessFieldDescription</param>
		/// <returns>La valeur</returns>
        public TEnum GetEnumValue<TEnum>(DataAccessFieldDescription field)
        {
            TEnum val = default(TEnum);
			// A null field gives the enum's default value.
			if(field != null)
				val = GetEnumValue<TEnum>(field.Name);
            return val;
        }


        #endregion

		/// <summary>
		/// Avance le lecteur sur la ligne suivante si le résultat ne contient pas d'erreur.
		/// </summary>
		/// <returns></returns>
        public bool Read()
        {
            // Rows are hidden when the business result failed or violations were recorded, so
            // callers see an empty result rather than partial data.
            bool retour = false;
            if (_dr != null)
                retour = BusinessResult.IsSuccess && !HasDataAccessViolations ? _dr.Read() : false;
            return retour;
        }

		/// <summary>
		/// Méthode de haut niveau appelée par la méthode traditionelle <see cref="System.IDisposable.Dispose">Dispose</see>
		/// de la classe <see cref="DataAccessResultBase">DataAccessResultBase</see>.
		/// </summary>
        protected override void DisposeManagedResources()
        {
            // Disposing the result disposes the underlying reader.
            if (_dr != null)
                _dr.Dispose();
        }

        /// <summary>
		/// Ferme le reader.
		/// </summary>
		public void Close()
		{
			if (_dr != null)
				_dr.Close();
		}

		/// <summary>
		/// Profondeur.
		/// </summary>
		public int Depth
		{
			get
			{
				// With no reader, depth, row counts and column counts are all zero.
				int profondeur = 0;
				if (_dr != null)
					profondeur = _dr.Depth;
				return profondeur;
			}
		}

		/// <summary>
		/// Retourne la table de schéma.
		/// </summary>
		/// <returns></returns>
		public System.Data.DataTable GetSchemaTable()
		{
			System.Data.DataTable dt = null;
			if (_dr != null)
				dt = _dr.GetSchemaTable();
			return dt;
		}

		/// <summary>
		/// Retourne vrai si le reader est fermé.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				// A missing reader is reported as closed.
				bool retour = true;
				if (_dr != null)
					retour = _dr.IsClosed;
				return retour;
			}
		}

		/// <summary>
		/// Sélectionne le résultat suivant dans la requête.
		/// </summary>
		/// <returns>Vrai s'il n'y a pas d'erreur de requête.</returns>
		public bool NextResult()
		{
			bool retour = false;
			if (_dr != null)
				retour = _dr.NextResult();
			return retour;
		}

		/// <summary>
		/// Nombre de lignes sélectionnées par la requête.
		/// </summary>
		public int RecordsAffected
		{
			get
			{
				int retour = 0;
				if (_dr != null)
					retour = _dr.RecordsAffected;
				return retour;
			}
		}

		/// <summary>
		/// Nombre de colonne de la requête.
		/// </summary>
		public int FieldCount
		{
			get
			{
				int retour = 0;
				if (_dr != null)
					retour = _dr.FieldCount;
				return retour;
			}
		}

		/// <summary>
		/// Donne l'objet booléen correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public bool GetBoolean(int i)
		{
			// Each typed getter returns the type's zero, false, empty or null value when there is
			// no reader, and otherwise defers to the reader for the column.
			bool retour = false;
			if (_dr != null)
				retour = _dr.GetBoolean(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet byte correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public byte GetByte(int i)
		{
			byte retour = 0;
			if (_dr != null)
				retour = _dr.GetByte(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet tableau d'octet correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <param name="fieldOffset">Décalage.</param>
		/// <param name="buffer">Tableau dans lequel insérer les données.</param>
		/// <param name="bufferoffset">Décalage dans le tableau.</param>
		/// <param name="length">Longueur à insérer.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			long retour = 0;
			if (_dr != null)
				retour = _dr.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
			return retour;
		}

		/// <summary>
		/// Donne l'objet caractère correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public char GetChar(int i)
		{
			char retour = (char)0;
			if (_dr != null)
				retour = _dr.GetChar(i);
			return retour;
		}

		/// <summary>
		/// Donne le tableau de caractère correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <param name="fieldoffset">Décalage.</param>
		/// <param name="buffer">Tableau dans lequel insérer les données.</param>
		/// <param name="bufferoffset">Décalage dans le tableau.</param>
		/// <param name="length">Longueur à insérer.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			long retour = 0;
			if (_dr != null)
				retour = _dr.GetChars(i, fieldoffset, buffer, bufferoffset, length);
			return retour;
		}

		/// <summary>
		/// Donne un lecteur correspondant à la classe actuelle, utilisable pour les objets complexes comme image ou long texte.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public IDataReader GetData(int i)
		{
			IDataReader retour = null;
			if (_dr != null)
				retour = _dr.GetData(i);
			return retour;
		}

		/// <summary>
		/// Donne le nom du type SQL correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>Le nom du type SQL.</returns>
		public string GetDataTypeName(int i)
		{
			string retour = null;
			if (_dr != null)
				retour = _dr.GetDataTypeName(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet DateTime correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public DateTime GetDateTime(int i)
		{
			DateTime retour = DateTime.MinValue;
			if (_dr != null)
				retour = _dr.GetDateTime(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet décimal correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public decimal GetDecimal(int i)
		{
			decimal retour = 0;
			if (_dr != null)
				retour = _dr.GetDecimal(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet double correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public double GetDouble(int i)
		{
			double retour = 0;
			if (_dr != null)
				retour = _dr.GetDouble(i);
			return retour;
		}

		/// <summary>
		/// Donne le type correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns></returns>
		public Type GetFieldType(int i)
		{
			Type retour = null;
			if (_dr != null)
				retour = _dr.GetFieldType(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet flottant correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public float GetFloat(int i)
		{
			float retour = 0;
			if (_dr != null)
				retour = _dr.GetFloat(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet GUID correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public Guid GetGuid(int i)
		{
			Guid retour = Guid.Empty;
			if (_dr != null)
				retour = _dr.GetGuid(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet entier court correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public Int16 GetInt16(int i)
		{
			Int16 retour = 0;
			if (_dr != null)
				retour = _dr.GetInt16(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet entier correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public Int32 GetInt32(int i)
		{
			Int32 retour = 0;
			if (_dr != null)
				retour = _dr.GetInt32(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet entier long correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public Int64 GetInt64(int i)
		{
			Int64 retour = 0;
			if (_dr != null)
				retour = _dr.GetInt64(i);
			return retour;
		}

		/// <summary>
		/// Donne le nom du champ correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue.</returns>
		public String GetName(int i)
		{
			String retour = null;
			if (_dr != null)
				retour = _dr.GetName(i);
			return retour;
		}

		/// <summary>
		/// Donne le numéro de la colonne correspondant au paramètre passé.
		/// </summary>
		/// <param name="name">Nom du champ.</param>
		/// <returns>La valeur attendue.</returns>
		public int GetOrdinal(string name)
		{
			// Without a reader every name maps to column 0.
			int retour = 0;
			if (_dr != null)
				retour = _dr.GetOrdinal(name);
			return retour;
		}

		/// <summary>
		/// Donne l'objet String correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public String GetString(int i)
		{
			String retour = null;
			if (_dr != null)
				retour = _dr.GetString(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet générique correspondant à la colonne spécifiée.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>La valeur attendue si ce n'est pas un DBNull.</returns>
		public object GetValue(int i)
		{
			object retour = null;
			if (_dr != null)
				retour = _dr.GetValue(i);
			return retour;
		}

		/// <summary>
		/// Donne le tableau correspondant à la requête.
		/// </summary>
		/// <param name="values">Tableau à remplir.</param>
		/// <returns>Le nombre de colonnes.</returns>
		public int GetValues(object[] values)
		{
			int retour = 0;
			if (_dr != null)
				retour = _dr.GetValues(values);
			return retour;
		}

		/// <summary>
		/// Permet de savoir si la valeur contenue est un nul.
		/// </summary>
		/// <param name="i">Colonne souhaitée.</param>
		/// <returns>Retourne vrai s'il s'agit d'un nul.</returns>
		public bool IsDBNull(int i)
		{
			// A missing reader reports every column as null.
			bool retour = true;
			if (_dr != null)
				retour = _dr.IsDBNull(i);
			return retour;
		}

		/// <summary>
		/// Donne l'objet correspondant au nom du champ.
		/// </summary>
		/// <value>Objet</value>
		public object this[string name]
		{
			get
			{
				Object retour = null;
				if (_dr != null)
					retour = _dr[name];
				return retour;
			}
		}

		/// <summary>
		/// Donne l'objet correspondant au numéro du champ.
		/// </summary>
		/// <value>Objet</value>
		public object this[int i]
		{
			get
			{
				object retour = null;
				if (_dr != null)
					retour = _dr[i];
				return retour;
			}
		}
	}
}
