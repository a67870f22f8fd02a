using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
	/// <summary>
	/// Holds a database name and its extended properties.
	/// </summary>
	[DataContract]
	public class BaseExtendedProperties
	{
		/// <summary>
		/// The field, not the property, is serialized, so the dictionary comes back with the data
		/// contract.
		/// </summary>
		[DataMember]
		private Dictionary<string, string> _extendedProperties = new Dictionary<string, string>();

		/// <summary>
		/// Gets or sets the name of the database.
		/// </summary>
		[DataMember]
		public string DataBaseName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the extended properties, by name.
		/// </summary>
		public Dictionary<string, string> ExtendedProperties
		{
			get { return this._extendedProperties; }
			// Only this assembly can replace the dictionary; callers elsewhere can only change its
			// contents.
			internal set { this._extendedProperties = value; }
		}
	}
}
