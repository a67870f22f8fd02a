using System;
using System.ComponentModel.DataAnnotations;

namespace Lanlavik.Data.SqlClient {
	/// <summary>
	/// ServerName and InstanceName are the key, so two instances on one server have keys of their own.
	/// </summary>
	public class Instance {
		[Key]
		public string ServerName { get; set; }
		[Key]
		public string InstanceName { get; set; }
		public Version Version { get; set; }

		public Instance() {
		}
		public Instance(string serverName, string instance, Version version) {
			ServerName = serverName;
			InstanceName = instance;
			Version = version;
		}
	}
}
