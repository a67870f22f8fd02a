using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;

using Lanlavik.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
	///<summary>
	///Lecture en bloc d'un fichier binaire
	///</summary>
	internal class BinaryBlockReader : DisposableBase
	{
		///<summary>
		///Stream source
		///</summary>
		private readonly Stream _internalStream;

		///<summary>
		///Reader binaire chargé de la lecture du stream
		///</summary>
		private BinaryReader _internalReader;

		///<summary>
		///Anciennes clés de signature
		///</summary>
		private Collection<KeyEntry> _signingPublicKeys = new Collection<KeyEntry>();
		///<summary>
		///Anciennes clés de signature
		///</summary>
		internal Collection<KeyEntry> SigningPublicKeys
		{
			// The getter hands out the live collection, so adding to it changes the keys this
			// reader will try.
			get
			{
				return this._signingPublicKeys;
			}
			set
			{
				// The setter copies the entries into the collection this reader already owns
				// rather than keeping the caller's instance, so later changes to the source
				// collection are not seen here.
				this._signingPublicKeys.Clear();
				foreach (KeyEntry readerKey in value)
				{
					this._signingPublicKeys.Add(readerKey);
				}
			}
		}

		///<summary>
		///Anciennes clés de chiffrement
		///</summary>
		private Collection<KeyEntry> _cryptingKeys = new Collection<KeyEntry>();
		///<summary>
		///Anciennes clés de chiffrement
		///</summary>
		internal Collection<KeyEntry> CryptingKeys
		{
			get
			{
				return this._cryptingKeys;
			}
			set
			{
				this._cryptingKeys.Clear();
				foreach (KeyEntry readerKey in value)
				{
					this._cryptingKeys.Add(readerKey);
				}
			}
		}

		internal BinaryBlockReader(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			this._internalStream = stream;
			this._internalReader = new BinaryReader(this._internalStream);
		}

		///<summary>
		///parsing du fichier de licence
		///<param name="blockHandling">Handler de l'évenement preBlock</param>
		///<param name="blockHandled">Handler de l'évenement postBlock</param>
		///<param name="valueHandler">Handler de l'évenement valeur</param>
		///</summary>
		internal void Parse(BlockHandler blockHandling, BlockHandler blockHandled, ValueHandler valueHandler)
		{
			// The top-level parse runs to the end of the whole stream; nested blocks narrow the
			// limit to their own size.
			Parse(blockHandling, blockHandled, valueHandler, this._internalReader.BaseStream.Length);
		}

		///<summary>
		///parsing du fichier de licence
		///<param name="blockHandling">Handler de l'évenement preBlock</param>
		///<param name="blockHandled">Handler de l'évenement postBlock</param>
		///<param name="valueHandler">Handler de l'évenement valeur</param>
		///<param name="endPosition">Position de fin à lire </param>
		///</summary>
		private void Parse(BlockHandler blockHandling, BlockHandler blockHandled, ValueHandler valueHandler, long endPosition)
		{
			BinaryBlockKind kind;
			// ReadBlock returns false once fewer than 4 bytes remain before endPosition, which
			// ends this level of nesting.
			while (this.ReadBlock(out kind, endPosition))
			{
				// Kinds at or above Composite carry an Int32 size followed by nested content;
				// lower kinds are single values read in place.
				if (kind >= BinaryBlockKind.Composite)
				{
					int currentSize = this._internalReader.ReadInt32();
					// A block with size zero or less has no content to read, but both handlers are
					// still called so that handlers which push on start and pop on end stay
					// balanced.
					if (currentSize > 0)
					{
						blockHandling(kind, currentSize);
						switch (kind)
						{
							case BinaryBlockKind.SignedData:
								ParseSignedData(blockHandling, blockHandled, valueHandler, currentSize);
								break;
							case BinaryBlockKind.CryptedData:
								ParseCryptedData(blockHandling, blockHandled, valueHandler);
								break;
							default:
								// Other composite blocks recurse with a limit of the current
								// position plus the block size, so their children stop at the
								// block boundary.
								Parse(blockHandling, blockHandled, valueHandler, this._internalReader.BaseStream.Position + currentSize);
								break;
						}
						// blockHandled runs only after all nested content has been read, so
						// handlers see the block's values before it closes.
						blockHandled(kind, currentSize);
					}
					else
					{
						blockHandling(kind, currentSize);
						blockHandled(kind, currentSize);
					}
				}
				else
				{
					ParseSimpleTypes(valueHandler, kind);
				}
			}
		}

		///<summary>
		///parsing du fichier de licence
		///<param name="valueHandler">Handler de l'évenement valeur</param>
		///<param name="kind">type binaire</param>
		///</summary>
		private object ParseSimpleTypes(ValueHandler valueHandler, BinaryBlockKind kind)
		{
			object value;
			switch (kind)
			{
				case BinaryBlockKind.Undefined:
					value = null;
					break;
				case BinaryBlockKind.Bool:
					value = this._internalReader.ReadBoolean();
					break;
				case BinaryBlockKind.Int32:
					value = this._internalReader.ReadInt32();
					break;
				case BinaryBlockKind.String:
					value = this._internalReader.ReadString();
					break;
				case BinaryBlockKind.ByteArray:
					int size = this._internalReader.ReadInt32();
					// The length is checked against the bytes left in the stream before the buffer
					// is allocated.
					this.CheckSize(size);
					value = this._internalReader.ReadBytes(size);
					break;
				case BinaryBlockKind.DateTime:
					// A DateTime is stored as an Int64 tick count followed by its DateTimeKind as
					// an Int32.
					value = new DateTime(this._internalReader.ReadInt64(), (DateTimeKind)Enum.ToObject(typeof(DateTimeKind), this._internalReader.ReadInt32()));
					break;
				case BinaryBlockKind.NullableDateTime:
					DateTime date = new DateTime(this._internalReader.ReadInt64(), (DateTimeKind)Enum.ToObject(typeof(DateTimeKind), this._internalReader.ReadInt32()));
					// DateTime.MinValue is the marker for a null date.
					if (date == DateTime.MinValue)
						value = null;
					else
						value = date;
					break;
				case BinaryBlockKind.Double:
					value = this._internalReader.ReadDouble();
					break;
				case BinaryBlockKind.Int64:
					value = this._internalReader.ReadInt64();
					break;
				case BinaryBlockKind.Decimal:
					value = this._internalReader.ReadDecimal();
					break;
				case BinaryBlockKind.NullableBool:
					// Nullable values always carry a presence flag and then a payload, even when
					// null; the payload is read and discarded so the following fields stay
					// aligned.
					bool isNullableBool = this._internalReader.ReadBoolean();
					if (isNullableBool)
						value = this._internalReader.ReadBoolean();
					else
					{
						this._internalReader.ReadBoolean();
						value = null;
					}
					break;
				case BinaryBlockKind.NullableInt32:
					bool isNullableInt32 = this._internalReader.ReadBoolean();
					if (isNullableInt32)
						value = this._internalReader.ReadInt32();
					else
					{
						this._internalReader.ReadInt32();
						value = null;
					}
					break;
				case BinaryBlockKind.NullableDouble:
					bool isNullableDouble = this._internalReader.ReadBoolean();
					if (isNullableDouble)
						value = this._internalReader.ReadDouble();
					else
					{
						this._internalReader.ReadDouble();
						value = null;
					}
					break;
				case BinaryBlockKind.NullableInt64:
					bool isNullableInt64 = this._internalReader.ReadBoolean();
					if (isNullableInt64)
						value = this._internalReader.ReadInt64();
					else
					{
						this._internalReader.ReadInt64();
						value = null;
					}
					break;
				case BinaryBlockKind.NullableDecimal:
					bool isNullableDecimal = this._internalReader.ReadBoolean();
					if (isNullableDecimal)
						value = this._internalReader.ReadDecimal();
					else
					{
						this._internalReader.ReadDecimal();
						value = null;
					}
					break;
				default:
					// An unknown kind stops the parse, because the size of its payload cannot be
					// known.
					throw new Exception("Unknown type");
			}
			valueHandler(kind, value);
			return value;
		}

		///<summary>
		///parsing du fichier de licence
		///<param name="blockHandling">Handler de l'évenement preBlock</param>
		///<param name="blockHandled">Handler de l'évenement postBlock</param>
		///<param name="valueHandler">Handler de l'évenement valeur</param>
		///</summary>
		private void ParseCryptedData(BlockHandler blockHandling, BlockHandler blockHandled, ValueHandler valueHandler)
		{
			// Skips 4 bytes ahead of the IV length.
			this._internalReader.ReadBytes(4);

			int ivSize = this._internalReader.ReadInt32();
			// Both lengths are checked against the remaining stream before allocating, so a
			// corrupt length is rejected.
			this.CheckSize(ivSize);
			byte[] iv = new byte[ivSize];
			this._internalReader.BaseStream.Read(iv, 0, ivSize);

			this._internalReader.ReadBytes(4);

			int cryptedSize = this._internalReader.ReadInt32();
			this.CheckSize(cryptedSize);
			byte[] cryptedByteArray = new byte[cryptedSize];
			this._internalReader.BaseStream.Read(cryptedByteArray, 0, cryptedSize);

			byte[] unCrypt = null;
			// Keys are tried in order and the first one that decrypts without a
			// CryptographicException is used; this lets several keys be accepted.
			foreach (KeyEntry key in this.CryptingKeys)
			{
				try
				{
					unCrypt = CryptLicence.UnCrypt(cryptedByteArray, key.GetKey(), iv);
					break;
				}
				catch (CryptographicException)
				{
					continue;
				}
			}

			// No key could decrypt the block, so the licence is rejected.
			if (unCrypt == null)
				throw new Exception("Licence invalide");

			// The decrypted bytes are parsed by a nested reader that gets the same keys, so signed
			// or encrypted blocks inside it can also be read.
			using (MemoryStream memoryStream = new MemoryStream(unCrypt))
			using (BinaryBlockReader internalBinaryBlockReader = new BinaryBlockReader(memoryStream))
			{
				internalBinaryBlockReader.SigningPublicKeys = this.SigningPublicKeys;
				internalBinaryBlockReader.CryptingKeys = this.CryptingKeys;
				internalBinaryBlockReader.Parse(blockHandling, blockHandled, valueHandler, memoryStream.Length);
			}
		}

		///<summary>
		///parsing du fichier de licence
		///<param name="blockHandling">Handler de l'évenement preBlock</param>
		///<param name="blockHandled">Handler de l'évenement postBlock</param>
		///<param name="valueHandler">Handler de l'évenement valeur</param>
		///<param name="size">Taille du bloc Signé</param>
		///</summary>
		private void ParseSignedData(BlockHandler blockHandling, BlockHandler blockHandled, ValueHandler valueHandler, int size)
		{
			// A signed block is the signed payload, then 4 bytes, an Int32 and a 64-byte
			// signature, so it needs at least 72 bytes. For a size of 200 the payload is 128
			// bytes.
			if (size < 64 + 4 + 4)
				throw new Exception("Licence invalide");
			this.CheckSize(size);

			// on recupere la block total signé
			byte[] total = new byte[size - 64 - 4 - 4];
			this._internalReader.Read(total, 0, size - 64 - 4 - 4);

			this._internalReader.ReadBytes(4);
			this._internalReader.ReadInt32();

			byte[] signature = new byte[64];
			// The payload is parsed only after the signature is verified against it.
			this._internalReader.Read(signature, 0, 64);

			// on verifie la validite de la signature
			if (!SignLicence.VerifyData(total, this.SigningPublicKeys, signature))
				throw new Exception("Licence invalide");

			// The payload is parsed from the verified copy in memory, not re-read from the stream.
			using (MemoryStream memoryStream = new MemoryStream(total))
			using (BinaryBlockReader internalBinaryBlockReader = new BinaryBlockReader(memoryStream))
			{
				internalBinaryBlockReader.SigningPublicKeys = this.SigningPublicKeys;
				internalBinaryBlockReader.CryptingKeys = this.CryptingKeys;
				internalBinaryBlockReader.Parse(blockHandling, blockHandled, valueHandler, memoryStream.Length);
			}
		}

		///<summary>
		///Vérifie qu'une taille lue tient dans le reste du flux
		///<param name="size">Taille lue</param>
		///</summary>
		private void CheckSize(int size)
		{
			Stream baseStream = this._internalReader.BaseStream;
			// A negative size, or one larger than what is left of the stream, is rejected. With a
			// length of 100 and a position of 90, a size of 11 fails.
			if (size < 0 || size > baseStream.Length - baseStream.Position)
				throw new Exception("Licence invalide");
		}

		///<summary>
		///lecture d'un busisness element
		///<param name="kind">BinaryBlockKind</param>
		///<param name="length">taille du bloc en cours</param>
		///</summary>
		protected virtual bool ReadBlock(out BinaryBlockKind kind, long length)
		{
			// Stops when a 4-byte kind would not fit before the limit. With a limit of 100,
			// reading stops at position 97.
			if (this._internalReader.BaseStream.Position > length - 4)
			{
				kind = BinaryBlockKind.Undefined;
				return false;
			}
			kind = (BinaryBlockKind)this._internalReader.ReadInt32();

			return true;
		}
	}
}
