/*
 * Pairs a database file's fixed logical name with a physical name that can be reassigned. ToString
 * formats them in invariant culture as "logical => physical", e.g. "Data => D.mdf".
 */
using System;
using System.Globalization;

namespace Lanlavik.Data.SqlClient {
	public class DatabaseFile {
		private readonly string _logicalName;
		private string _physicalName;

		public DatabaseFile(string logicalName, string physicalName) {
			_logicalName = logicalName;
			_physicalName = physicalName;
		}

		public string LogicalName {
			get { return _logicalName; }
		}

		public string PhysicalName {
			get { return _physicalName; }
			set { _physicalName = value; }
		}

		public override string ToString() {
			return String.Format(CultureInfo.InvariantCulture, "{0} => {1}", _logicalName, _physicalName);
		}
	}
}
