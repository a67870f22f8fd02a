/*
 * Holds the delegates that supply licence signing and encryption keys, grouped by data kind.
 * KeysStore<T> keeps its keys in static collections, and each closed generic type has its own
 * statics. So the three subclasses each keep separate key sets, and code that uses
 * KeysStore<PurchasedLicence> directly sees the same keys as LicenceKeysStore. Keys are produced
 * by calling the stored delegate when they are needed.
 */
namespace Lanlavik.Progiciel.Data.Licence
{
	using System.Security.Cryptography.X509Certificates;
	using System.Collections.ObjectModel;
	using Lanlavik.Progiciel.Data.Licence.CheckVolumes;

	/// <summary>
	/// Wraps a key-supplying delegate so a key is produced each time it is asked for.
	/// </summary>
	public class KeyEntry
	{
		public GetKeyFunc GetKey { get; set; }
	}

	internal class KeysStore<T>
	{
		/// <summary>
		/// T is used only here, so it serves only to separate the statics of each store.
		/// </summary>
		protected static T dummy = default(T);

		internal static Collection<KeyEntry> _signingPublicKeys = new Collection<KeyEntry>();
		internal static KeyEntry _signingPrivateKey;
		internal static Collection<KeyEntry> _cryptingKeys = new Collection<KeyEntry>();

		/// <summary>
		/// Public signing keys accumulate, and nothing removes or de-duplicates them, so
		/// registering the same delegate twice adds two entries.
		/// </summary>
		internal static void RegisterSigningPublicKey(GetKeyFunc getKeyFunc)
		{
			KeyEntry entry = new KeyEntry();
			entry.GetKey = getKeyFunc;
			SigningPublicKeys.Add(entry);
		}

		/// <summary>
		/// Only one private key is kept; registering again replaces the earlier one.
		/// </summary>
		internal static void RegisterSigningPrivateKey(GetKeyFunc getKeyFunc)
		{
			_signingPrivateKey = new KeyEntry();
			_signingPrivateKey.GetKey = getKeyFunc;
		}

		/// <summary>
		/// Crypting keys also accumulate; writers use only the first one registered.
		/// </summary>
		internal static void RegisterCryptingKey(GetKeyFunc getKeyFunc)
		{
			KeyEntry entry = new KeyEntry();
			entry.GetKey = getKeyFunc;
			CryptingKeys.Add(entry);
		}

		internal static Collection<KeyEntry> SigningPublicKeys
		{
			get
			{
				return _signingPublicKeys;
			}
		}

		internal static byte[] SigningPrivateKey
		{
			get
			{
				// The delegate is invoked on each access; null while no private key is registered.
				return _signingPrivateKey == null ? null : _signingPrivateKey.GetKey();
			}
		}

		internal static Collection<KeyEntry> CryptingKeys
		{
			get
			{
				return _cryptingKeys;
			}
		}
	}

	internal class LicenceKeysStore : KeysStore<PurchasedLicence>
	{
	}
	internal class InternalLicenceKeysStore : KeysStore<Lanlavik.Progiciel.Data.Licence.InternalProtection.InternalLicenceBase>
	{
	}
	internal class UsedVolumesKeysStore : KeysStore<UsedVolumesData>
	{
	}
}
