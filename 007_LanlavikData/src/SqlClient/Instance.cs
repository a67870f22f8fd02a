using System;
using System.ComponentModel.DataAnnotations;

namespace Lanlavik.Data.SqlClient {
	/// <summary>
	/// ServerName is the key, so two instances on one server share a key.
	/// </summary>
	public class Instance {
		[Key]
		public string ServerName { get; set; }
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
