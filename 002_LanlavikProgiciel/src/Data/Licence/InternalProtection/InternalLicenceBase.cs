using System;
using System.Collections.ObjectModel;
using System.IO;


using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;

namespace Lanlavik.Progiciel.Data.Licence.InternalProtection
{
	/// <summary>
	/// In-memory licence. Loading fills this instance, and saving writes the immutable part signed
	/// and encrypted and the mutable part encrypted only.
	/// </summary>
	public class InternalLicenceBase
	{
		///<summary>
		///Identifiant de la machine où l'on doit installer la licence
		///</summary>
		public Guid MachineId { get; set; }

		///<summary>
		///Date d'expiration de la licence
		///</summary>
		public DateTime ExpirationDate { get; set; }

		///<summary>
		///Date de création de la licence
		///</summary>
		public DateTime CreationDate { get; set; }

		///<summary>
		///Delai antérieur à l'expiration à partir du quel l'utilisateur sera prévenu à chaque identification
		///</summary>
		public int WarningDelayInDay { get; set; }

		///<summary>
		///Date à laquelle la licence a été rendue inaccessible
		///</summary>
		public Nullable<DateTime> LockingDate { get; set; }

		///<summary>
		///Numero de version du fichier de donnee contenant la licence
		///</summary>
		internal int VersionNumber = 1;


		public InternalLicenceBase()
		{
			this.LockingDate = null;
		}

		///<summary>
		///Generation de la licence depuis un MemoryStream
		///</summary>
		public void LoadFromStream(Stream stream, Collection<KeyEntry> signingPublicKeys, Collection<KeyEntry> cryptingKeys)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (signingPublicKeys == null)
				throw new ArgumentNullException("signingPublicKeys");
			if (cryptingKeys == null)
				throw new ArgumentNullException("cryptingKeys");

			// The current VersionNumber sets the first expected structure; the reader reloads it
			// from the version found in the header.
			InternalLicenceReader reader = new InternalLicenceReader(stream, this.VersionNumber);
			reader.SigningPublicKeys = signingPublicKeys;
			reader.CryptingKeys = cryptingKeys;
			reader.Read(this);
		}

		///<summary>
		///Sauvegarde de l'objet IPAL dans le memoryStream
		///<param name="stream">Stream où sauver la licence interne</param>
		///<param name="signingPrivateKey">Clé de signature de la licence</param>
		///<param name="cryptingKey">Clé de cryptage de la licence</param>
		///</summary>
		public void SaveToStream(Stream stream, byte[] signingPrivateKey, byte[] cryptingKey)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (signingPrivateKey == null)
				throw new ArgumentNullException("signingPrivateKey");
			if (cryptingKey == null)
				throw new ArgumentNullException("cryptingKey");

			InternalLicenceWriter writer = new InternalLicenceWriter(stream);
			writer.SigningPrivateKey = signingPrivateKey;
			writer.CryptingKey = cryptingKey;
			writer.Write(this);
		}

		///<summary>
		///Sauvegarde de l'objet IPAL dans le memoryStream
		///<param name="input">Licence à modifier</param>
		///<param name="output">Stream où sauver la licence interne</param>
		///<param name="cryptingKeys">Clé de cryptage de la licence</param>
		///</summary>
		public void SaveMutableDataToStream(Stream input, Stream output, Collection<KeyEntry> cryptingKeys)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			if (output == null)
				throw new ArgumentNullException("output");
			// Only the first crypting key is used to re-encrypt the mutable data.
			if (cryptingKeys == null || cryptingKeys.Count == 0 || cryptingKeys[0] == null)
				throw new ArgumentNullException("cryptingKeys");

			// The start is recorded before copying, because the block offsets are relative to
			// where this licence begins in the output.
			long startMutableDataPosition = output.Position;

			InternalLicenceWriter writer = new InternalLicenceWriter(output);
			writer.CryptingKey = cryptingKeys[0].GetKey();
			// The immutable part is copied byte for byte, so its signature stays valid without the
			// private key.
			writer.CopyImmutableData(input);
			writer.WriteMutableData(this, startMutableDataPosition);
		}
	}
}
