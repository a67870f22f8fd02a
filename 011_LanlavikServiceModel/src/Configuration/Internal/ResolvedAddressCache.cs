using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
	/// <summary>
	/// Cache des addresses résolues
	/// </summary>
	/// <remarks>
	/// Permet aux appels suivans du constructeur d'un même service proxy de ne pas avoir à résoudre une nouvelle fois l'address d'un service (opçération coûteuse)
	/// </remarks>
	internal class ResolvedAddressCache
	{
		/// <summary>
		/// Value holds the address and a flag set to true once the address for a key has changed.
		/// </summary>
		private Dictionary<string, System.Tuple<string, bool>> _cache = new Dictionary<string, System.Tuple<string, bool>>();

		/// <summary>
		/// Calcule la clé à utiliser pour un service
		/// </summary>
		/// <param name="contractName"></param>
		/// <param name="configType"></param>
		/// <returns></returns>
		private static string GetKey(string contractName, string applicationName, ConfigurationType configType, ExternalContextBase context)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("APPLICATIONNAME=");
			sb.Append(applicationName);
			sb.Append(";");
			sb.Append("CONTRACTNAME=");
			sb.Append(contractName);
			sb.Append(";");
			sb.Append("CONFIGTYPE=");
			sb.Append(configType);
			sb.Append(";");
			sb.Append("CONTEXT=");
			// Only context values enter the key, not property names, in enumeration order;
			// contexts whose values line up alike share an entry.
			foreach (var entry in context.Properties)
			{
				sb.Append(entry.Value.ToString());
				sb.Append(";");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Contient la clé demandée ?
		/// </summary>
		/// <param name="contractName"></param>
		/// <param name="configType"></param>
		/// <returns></returns>
		public bool Contains(string contractName, string applicationName, ConfigurationType configType, ExternalContextBase context)
		{
			string key = GetKey(contractName, applicationName, configType, context);
			return _cache.ContainsKey(key);
		}

		public void Add(string contractName, string applicationName, ConfigurationType configType, ExternalContextBase context, string address)
		{
			string k = GetKey(contractName, applicationName, configType, context);
			// A first address is stored as unchanged; the same address again leaves the entry
			// alone.
			if (!_cache.ContainsKey(k))
			{
				_cache.Add(k, new System.Tuple<string, bool>(address, false));
			}
			else
			{
				string oldValue = _cache[k].Item1;
				if (oldValue != address)
				{
					// A differing address replaces the old one and is traced, and the entry is
					// flagged as changed.
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, @"ResolvedAddressCache: New adress value for key: '{0}'. OldValue: '{1}', NewValue: '{2}'.", k, oldValue ?? "value is null", address ?? "value is null"));

					// 'True' : Suppression de cet service si on re-initialise la config
					_cache[k] = new System.Tuple<string, bool>(address, true);
				}
			}
		}
	}
}
