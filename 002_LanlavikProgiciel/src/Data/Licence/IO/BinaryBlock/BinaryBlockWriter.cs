using System;
using System.IO;

namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
	///<summary>
	///IWriter au format binaire
	///</summary>
	internal class BinaryBlockWriter : DisposableBase, IWriter
	{
		///<summary>
		///BinaryWriter
		///</summary>
		private BinaryWriter _internalWriter;

		///<summary>
		///Constructor avec un flux memoire 
		///</summary>
		internal BinaryBlockWriter() : this(new MemoryStream())
		{ }

		///<summary>
		///Constructor
		///</summary>
		///<param name="stream">Stream dans lequel doit être écrit le binaire</param>
		internal BinaryBlockWriter(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			this._internalWriter = new BinaryWriter(stream);
		}

		///<summary>
		///Writer binaire
		///</summary>
		public BinaryWriter Writer
		{
			get
			{
				// The writer is exposed so that blocks can write directly into the licence stream.
				return this._internalWriter;
			}
		}

		///<summary>
		///Flux de la licence
		///</summary>
		internal Stream LicenceStream
		{
			get
			{
				return this._internalWriter.BaseStream;
			}
		}
	}
}
