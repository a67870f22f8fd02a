using System.IO;

using Lanlavik.IO;
using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;

namespace Lanlavik.Progiciel.Data.Licence.InternalProtection
{
	///<summary>
	///Classe d'écriture du fichier de licence Interne
	///</summary>
	internal class InternalLicenceWriter : BinaryBlockWriter
	{
		/// <summary>
		/// Offsets from the start of the licence, in the header, that are passed to the data
		/// blocks; CopyImmutableData reads the value back from MutableDataPosition.
		/// </summary>
		private const int ImmutableDataPosition = 16;
		private const int MutableDataPosition = 24;

		///<summary>
		///Clé de signature de la licence
		///</summary>
		internal byte[] SigningPrivateKey { get; set; }

		///<summary>
		///Clé de cryptage de la licence
		///</summary>
		internal byte[] CryptingKey { get; set; }

		///<summary>
		///Constructeur par défaut
		///<param name="stream">Stream permettant d'écrire la licence</param>
		///</summary>
		internal InternalLicenceWriter(Stream stream) : base(stream)
		{ }

		///<summary>
		///Copie les données immuables d'une licence interne d'un stream vers le stream en cours
		///<param name="input">Stream source</param>
		///</summary>
		internal void CopyImmutableData(Stream input)
		{
			long inputStreamPosition = input.Position;
			long outputStreamPosition = LicenceStream.Position;

			// Copie dans un stream intermediaire pour connattre la position de debut des données mutables
			MemoryStream stream = new MemoryStream((int)(input.Length - inputStreamPosition));
			StreamHelper.CopyStream(input, stream);

			int size;
			using (BinaryReader reader = new BinaryReader(stream))
			{
				// Skips the Int32 at offset 24, then reads the Int32 after it as the start of the
				// mutable data.
				reader.BaseStream.Position = MutableDataPosition;
				reader.ReadInt32();
				size = reader.ReadInt32();
			}

			// Copie dans le stream final en repositionnant les streams correctement pour la suite
			input.Position = inputStreamPosition;
			StreamHelper.CopyStream(input, LicenceStream);
			// Moves the output to where the mutable data begins, so it is overwritten. For
			// example, input position 0, output position 0 and size 300 give output position 300.
			LicenceStream.Position = size - inputStreamPosition + outputStreamPosition;
		}

		///<summary>
		///Ecrit les données mutables de la licence
		///<param name="internalLicence">Licence interne à traiter</param>
		///<param name="startPosition">Position du debut de block</param>
		///</summary>
		internal void WriteMutableData(InternalLicenceBase internalLicence, long startPosition)
		{
			// Données mutables de la licence interne
			using (BinaryBlock mutableDataBlock = new BinaryBlock(this, BinaryBlockKind.MutableData, startPosition + MutableDataPosition))
			using (BinaryBlock mutableCryptedDataBlock = new CryptedBinaryBlock(mutableDataBlock, this.CryptingKey))
			using (BinaryBlock mutableInternalLicenceInformationBlock = new BinaryBlock(mutableCryptedDataBlock, BinaryBlockKind.MutableInternalLicenceInformation))
			{
				// LockingDate is the only mutable field.
				mutableInternalLicenceInformationBlock.Write(internalLicence.LockingDate);
			}
		}

		///<summary>
		///Ecrit un objet "InternalLicenceBase" vers le stream
		///<param name="internalLicence">Licence interne à traiter</param>
		///</summary>
		internal void Write(InternalLicenceBase internalLicence)
		{
			long startPosition = LicenceStream.Position;

			// Header de la licence interne
			using (BinaryBlock headerBlock = new BinaryBlock(this, BinaryBlockKind.Header))
			{
				headerBlock.Write(internalLicence.VersionNumber);
				// Placeholders that the data blocks fill in through the offsets passed to them.
				headerBlock.Write(int.MaxValue);
				headerBlock.Write(int.MaxValue);
			}

			//Données immuables de la licence interne
			using (BinaryBlock immutableDataBlock = new BinaryBlock(this, BinaryBlockKind.ImmutableData, startPosition + ImmutableDataPosition))
			using (BinaryBlock immutableCryptedDataBlock = new CryptedBinaryBlock(immutableDataBlock, this.CryptingKey))
			using (BinaryBlock immutableSignedDataBlock = new SignedBinaryBlock(immutableCryptedDataBlock, this.SigningPrivateKey))
			using (BinaryBlock immutableInternalLicenceInformationBlock = new BinaryBlock(immutableSignedDataBlock, BinaryBlockKind.ImmutableInternalLicenceInformation))
			{
				immutableInternalLicenceInformationBlock.Write(internalLicence.MachineId.ToByteArray());
				immutableInternalLicenceInformationBlock.Write(internalLicence.ExpirationDate);
				immutableInternalLicenceInformationBlock.Write(internalLicence.CreationDate);
				immutableInternalLicenceInformationBlock.Write(internalLicence.WarningDelayInDay);
			}

			// Données mutables de la licence interne
			WriteMutableData(internalLicence, startPosition);
		}
	}
}
