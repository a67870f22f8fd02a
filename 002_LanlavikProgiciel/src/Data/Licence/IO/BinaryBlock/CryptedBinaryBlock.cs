using System;
using System.IO;

using Lanlavik.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
	///<summary>
	///Bloc binaire crypté
	///</summary>
	internal class CryptedBinaryBlock : BinaryBlock
	{
		///<summary>
		///Système de chiffrement utilisé
		///</summary>
		private readonly byte[] _key = null;

		internal CryptedBinaryBlock(IWriter parent, byte[] key) : base(parent, BinaryBlockKind.CryptedData)
		{
			this._key = key;
		}

		internal virtual void Crypt(byte[] key)
		{
		}

		///<summary>
		///Crypte les données du block
		///</summary>
		///<param name="random">Vecteur d'initialisation utilisé</param>
		///<returns>Bytes chiffrés</returns>
		private byte[] CryptBlock(out byte[] random)
		{
			long currentLength = this._internalStream.Length - this._internalStream.Position;
			byte[] temp = new byte[currentLength];
			this._internalStream.Read(temp, 0, (int)currentLength);

			return CryptLicence.Crypt(temp, this._key, out random);
		}

		///<summary>
		///Ecriture des données chiffrées quand le bloc est fini d'etre écrit
		///</summary>
		protected override void DisposeManagedResources()
		{
			// An empty block is not encrypted and nothing is appended.
			if (this._internalStream.Length >= 1)
			{
				if (this._key != null)
				{
					// Positions past the 8 bytes at the start of the block stream, so only the
					// block content is encrypted.
					this._internalWriter.BaseStream.Seek(8, SeekOrigin.Begin);

					// The position before encryption is remembered so the stream can return to the
					// end of the content before the IV and ciphertext are written.
					long currentLength = this._internalStream.Position;

					// cryptage
					byte[] random;
					byte[] bytes = this.CryptBlock(out random);

					// On revient à la fin du stream
					this._internalStream.Seek(currentLength, SeekOrigin.Begin);

					// ecriture des bytes dans le fichier binaire
					Write(random);
					// The IV is written before the ciphertext, which is the order the reader
					// expects.
					Write(bytes);
				}
				else
					throw new Exception("Problème d'écriture du flux");
			}

			// Appel du dispose du mere
			base.DisposeManagedResources();
		}
	}
}
