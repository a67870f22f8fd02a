/*
 * Parses resource names of the form base[version]_order_label.sql or .xml into their parts. It
 * returns false with a null result when the name does not fit the pattern or the version fails to
 * parse.
 */
using System.Text.RegularExpressions;

namespace Lanlavik.Data.SqlClient {
	internal class SqlOrXmlRessourceScriptNameWithVersion {
		private string _fullName;
		private string _baseName;
		private System.Version _version;
		private string _noOrder;
		private string _libelle;

		public string FullName { get { return _fullName; } }

		public string BaseName { get { return _baseName; } }

		public System.Version Version { get { return _version; } }

		public string NoOrder { get { return _noOrder; } }

		public string Libelle { get { return _libelle; } }

		public static bool TryGetSqlRessourceScriptNameWithVersion(string RessourceFullName, out SqlOrXmlRessourceScriptNameWithVersion result) {
			result = null;

			// For example, "Pkg[1.2.0]_003_Init.sql" gives base "Pkg", version 1.2.0, order "003"
			// kept as text and label "Init". A one-number version such as [3] does not match, and
			// the extension check is case-sensitive.
			string regularExpression = @"(?<baseName>.*)\[(?<version>\d+(?:\.\d+)+)\]_(?<noOrdre>\d+)_(?<libelle>.*)\.(sql|xml)$";

			Match match = Regex.Match(RessourceFullName, regularExpression, RegexOptions.Multiline);
			if (match.Success) {
				string versionString = match.Groups["version"].Value;

				System.Version v = new System.Version();
				if (System.Version.TryParse(versionString, out v)) {
					result = new SqlOrXmlRessourceScriptNameWithVersion {
						_fullName = RessourceFullName,
						_baseName = match.Groups["baseName"].Value,
						_version = v,
						_noOrder = match.Groups["noOrdre"].Value,
						_libelle = match.Groups["libelle"].Value
					};
					return true;
				}
			}
			return false;
		}
	}
}
