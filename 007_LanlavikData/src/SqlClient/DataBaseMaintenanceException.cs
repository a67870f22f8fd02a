/*
 * Serializable exception with the standard message and inner-exception constructors; the protected
 * constructor restores an instance from SerializationInfo during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.SqlClient
{
	[Serializable]
	public class DataBaseMaintenanceException : Exception
	{
		public DataBaseMaintenanceException()
		{
		}

		public DataBaseMaintenanceException(string message, Exception exception)
			: base(message, exception)
		{
		}

		public DataBaseMaintenanceException(string message)
			: base(message)
		{
		}

		protected DataBaseMaintenanceException(SerializationInfo serializationInfo, StreamingContext context)
			: base(serializationInfo, context)
		{
		}
	}
}
