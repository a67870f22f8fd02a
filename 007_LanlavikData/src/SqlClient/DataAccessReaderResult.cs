/*
 * Wraps a SqlDataReader in a result object that also carries the business result and any recorded
 * data access violations, so callers read rows through one type. The reader is attached after
 * construction through InitializeReader. Until then, and whenever it is null, the members that
 * test for it return a fixed default instead of touching it. Read adds a gate that yields no rows
 * once the business result has failed or violations exist. The named-field helpers go through
 * DataReaderHelper, while the IDataReader members pass straight through to the wrapped reader.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Lanlavik.Data.SqlClient
{
	public class DataAccessReaderResult : DataAccessResultBase, IDataReader
	{
		/// <summary>
		/// Null until InitializeReader runs; the null guards below all test this field.
		/// </summary>
		private SqlDataReader _dr;

		public DataAccessReaderResult(BusinessResult br)
			: base(br)
		{
		}

		/// <summary>
		/// Attaches the open reader; from then on this object owns it, since
		/// DisposeManagedResources disposes it.
		/// </summary>
		internal void InitializeReader(SqlDataReader dr)
		{
			_dr = dr;
		}

		/// <summary>
		/// Looks the column up by the field's bare Name, not its table-qualified SqlName, so the
		/// result set must expose the column under that name; gives null when no reader is
		/// attached.
		/// </summary>
		public string GetStringValue(DataAccessFieldDescription field)
		{
			string result = null;
			if (_dr != null)
			{
				result = DataReaderHelper.GetStringValue(_dr, field.Name);
			}
			return result;
		}

		public string GetStringValue(string fieldName)
		{
			string result = null;
			if (_dr != null)
			{
				result = DataReaderHelper.GetStringValue(_dr, fieldName);
			}
			return result;
		}

		/// <summary>
		/// valueIfDBNull is also the result when no reader is attached, so by value alone a caller
		/// cannot tell that case from a database NULL.
		/// </summary>
		public TValue GetValue<TValue>(DataAccessFieldDescription field, TValue valueIfDBNull)
		{
			TValue result = valueIfDBNull;
			if (_dr != null)
			{
				result = DataReaderHelper.GetValue(_dr, field.Name, valueIfDBNull);
			}
			return result;
		}

		public TValue GetValue<TValue>(string fieldName, TValue valueIfDBNull)
		{
			TValue result = valueIfDBNull;
			if (_dr != null)
			{
				result = DataReaderHelper.GetValue(_dr, fieldName, valueIfDBNull);
			}
			return result;
		}

		/// <summary>
		/// Hands _dr to DataReaderHelper without the null check the other accessors use; the struct
		/// constraint leaves no fallback value to return.
		/// </summary>
		public TValue GetValue<TValue>(DataAccessFieldDescription field) where TValue : struct
		{
			return DataReaderHelper.GetValue<TValue>(_dr, field.Name);
		}

		public TValue GetValue<TValue>(string fieldName) where TValue : struct
		{
			return DataReaderHelper.GetValue<TValue>(_dr, fieldName);
		}

		/// <summary>
		/// Gives null both for a database NULL and for a missing reader.
		/// </summary>
		public TValue? GetNullableValue<TValue>(DataAccessFieldDescription field) where TValue : struct
		{
			TValue? result = null;
			if (_dr != null)
			{
				result = DataReaderHelper.GetNullableValue<TValue>(_dr, field.Name);
			}
			return result;
		}

		public TValue? GetNullableValue<TValue>(string fieldName) where TValue : struct
		{
			TValue? result = null;
			if (_dr != null)
			{
				result = DataReaderHelper.GetNullableValue<TValue>(_dr, fieldName);
			}
			return result;
		}

		/// <summary>
		/// Forwards _dr unchecked; how the column's bytes become a TValue is decided in
		/// DataReaderHelper.
		/// </summary>
		public TValue GetBinaryObject<TValue>(DataAccessFieldDescription field)
		{
			return DataReaderHelper.GetBinaryObject<TValue>(_dr, field.Name);
		}

		public TValue GetBinaryObject<TValue>(string fieldName)
		{
			return DataReaderHelper.GetBinaryObject<TValue>(_dr, fieldName);
		}

		/// <summary>
		/// Guid.Empty here also stands for no reader being attached.
		/// </summary>
		public Guid GetGuidValue(DataAccessFieldDescription field)
		{
			Guid guid = Guid.Empty;
			if (_dr != null)
			{
				guid = DataReaderHelper.GetGuidValue(_dr, field.Name);
			}
			return guid;
		}

		public Guid GetGuidValue(string fieldName)
		{
			Guid guid = Guid.Empty;
			if (_dr != null)
			{
				guid = DataReaderHelper.GetGuidValue(_dr, fieldName);
			}
			return guid;
		}

		public TEnum GetEnumValue<TEnum>(string fieldName)
		{
			TEnum result = default(TEnum);
			if (_dr != null)
			{
				result = DataReaderHelper.GetEnumValue<TEnum>(_dr, fieldName);
			}
			return result;
		}

		/// <summary>
		/// A null field gives default(TEnum), i.e. the enum's 0 value, instead of an exception; the
		/// other field overloads read field.Name directly.
		/// </summary>
		public TEnum GetEnumValue<TEnum>(DataAccessFieldDescription field)
		{
			TEnum result = default(TEnum);
			if (field != null)
			{
				result = GetEnumValue<TEnum>(field.Name);
			}
			return result;
		}

		/// <summary>
		/// Example: with a failed BusinessResult the first call returns false, so a while (Read())
		/// loop runs zero times and never reaches the reader's rows.
		/// </summary>
		public bool Read()
		{
			bool result = false;
			if (_dr != null)
			{
				if (BusinessResult.IsSuccess && !HasDataAccessViolations)
				{
					result = _dr.Read();
				}
			}
			return result;
		}

		/// <summary>
		/// Disposes the wrapped reader; Close below only closes it and leaves disposal to this
		/// method.
		/// </summary>
		protected override void DisposeManagedResources()
		{
			if (_dr != null)
			{
				_dr.Dispose();
			}
		}

		public void Close()
		{
			if (_dr != null)
			{
				_dr.Close();
			}
		}

		public int Depth
		{
			get
			{
				int result = 0;
				if (_dr != null)
				{
					result = _dr.Depth;
				}
				return result;
			}
		}

		public DataTable GetSchemaTable()
		{
			DataTable result = null;
			if (_dr != null)
			{
				result = _dr.GetSchemaTable();
			}
			return result;
		}

		/// <summary>
		/// A missing reader reports closed (true), matching there being nothing to read.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				bool result = true;
				if (_dr != null)
				{
					result = _dr.IsClosed;
				}
				return result;
			}
		}

		public bool NextResult()
		{
			bool result = false;
			if (_dr != null)
			{
				result = _dr.NextResult();
			}
			return result;
		}

		public int RecordsAffected
		{
			get
			{
				int result = 0;
				if (_dr != null)
				{
					result = _dr.RecordsAffected;
				}
				return result;
			}
		}

		public int FieldCount
		{
			get
			{
				int result = 0;
				if (_dr != null)
				{
					result = _dr.FieldCount;
				}
				return result;
			}
		}

		/// <summary>
		/// Each IDataReader member from here on forwards to _dr and falls back to zero, false,
		/// null, Guid.Empty or DateTime.MinValue without a reader; bad ordinals and type mismatches
		/// still throw from SqlDataReader.
		/// </summary>
		public bool GetBoolean(int i)
		{
			bool result = false;
			if (_dr != null)
			{
				result = _dr.GetBoolean(i);
			}
			return result;
		}

		public byte GetByte(int i)
		{
			byte result = 0;
			if (_dr != null)
			{
				result = _dr.GetByte(i);
			}
			return result;
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			long result = 0L;
			if (_dr != null)
			{
				result = _dr.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
			}
			return result;
		}

		public char GetChar(int i)
		{
			char result = '\0';
			if (_dr != null)
			{
				result = _dr.GetChar(i);
			}
			return result;
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			long result = 0L;
			if (_dr != null)
			{
				result = _dr.GetChars(i, fieldoffset, buffer, bufferoffset, length);
			}
			return result;
		}

		public IDataReader GetData(int i)
		{
			IDataReader result = null;
			if (_dr != null)
			{
				result = _dr.GetData(i);
			}
			return result;
		}

		public string GetDataTypeName(int i)
		{
			string result = null;
			if (_dr != null)
			{
				result = _dr.GetDataTypeName(i);
			}
			return result;
		}

		public DateTime GetDateTime(int i)
		{
			DateTime result = DateTime.MinValue;
			if (_dr != null)
			{
				result = _dr.GetDateTime(i);
			}
			return result;
		}

		public decimal GetDecimal(int i)
		{
			decimal result = default(decimal);
			if (_dr != null)
			{
				result = _dr.GetDecimal(i);
			}
			return result;
		}

		public double GetDouble(int i)
		{
			double result = 0.0;
			if (_dr != null)
			{
				result = _dr.GetDouble(i);
			}
			return result;
		}

		public Type GetFieldType(int i)
		{
			Type result = null;
			if (_dr != null)
			{
				result = _dr.GetFieldType(i);
			}
			return result;
		}

		public float GetFloat(int i)
		{
			float result = 0f;
			if (_dr != null)
			{
				result = _dr.GetFloat(i);
			}
			return result;
		}

		public Guid GetGuid(int i)
		{
			Guid guid = Guid.Empty;
			if (_dr != null)
			{
				guid = _dr.GetGuid(i);
			}
			return guid;
		}

		public short GetInt16(int i)
		{
			short result = 0;
			if (_dr != null)
			{
				result = _dr.GetInt16(i);
			}
			return result;
		}

		public int GetInt32(int i)
		{
			int result = 0;
			if (_dr != null)
			{
				result = _dr.GetInt32(i);
			}
			return result;
		}

		public long GetInt64(int i)
		{
			long result = 0L;
			if (_dr != null)
			{
				result = _dr.GetInt64(i);
			}
			return result;
		}

		public string GetName(int i)
		{
			string result = null;
			if (_dr != null)
			{
				result = _dr.GetName(i);
			}
			return result;
		}

		/// <summary>
		/// Returns 0 without a reader, which is also the ordinal of the first column, so the two
		/// cases look the same to a caller.
		/// </summary>
		public int GetOrdinal(string name)
		{
			int result = 0;
			if (_dr != null)
			{
				result = _dr.GetOrdinal(name);
			}
			return result;
		}

		public string GetString(int i)
		{
			string result = null;
			if (_dr != null)
			{
				result = _dr.GetString(i);
			}
			return result;
		}

		public object GetValue(int i)
		{
			object result = null;
			if (_dr != null)
			{
				result = _dr.GetValue(i);
			}
			return result;
		}

		public int GetValues(object[] values)
		{
			int result = 0;
			if (_dr != null)
			{
				result = _dr.GetValues(values);
			}
			return result;
		}

		/// <summary>
		/// Reports true without a reader, so callers that test for NULL before a typed getter skip
		/// that getter.
		/// </summary>
		public bool IsDBNull(int i)
		{
			bool result = true;
			if (_dr != null)
			{
				result = _dr.IsDBNull(i);
			}
			return result;
		}

		public object this[string name]
		{
			get
			{
				object result = null;
				if (_dr != null)
				{
					result = _dr[name];
				}
				return result;
			}
		}

		public object this[int i]
		{
			get
			{
				object result = null;
				if (_dr != null)
				{
					result = _dr[i];
				}
				return result;
			}
		}
	}
}
