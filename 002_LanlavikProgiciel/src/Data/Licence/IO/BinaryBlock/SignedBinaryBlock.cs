using System.IO;

using Lanlavik.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
	///<summary>
	///Bloc binaire signé
	///</summary>
	internal class SignedBinaryBlock : BinaryBlock
	{
		///<summary>
		///Clé privée utilisée pour signer
		///</summary>
		private readonly byte[] _privateKey = null;

		///<summary>
		///Previous signature
		///</summary>
		private readonly byte[] _previousSignature = null;

		internal SignedBinaryBlock(IWriter parent, byte[] privateKey) : base(parent, BinaryBlockKind.SignedData)
		{
			this._privateKey = privateKey;
		}

		///<summary>
		///Signe les données du block
		///</summary>
		///<returns>Signature des données</returns>
		private byte[] SignBlock()
		{
			// The 8 bytes at the start of the block stream are left out, so the signature covers
			// only the content.
			this._internalWriter.BaseStream.Seek(8, SeekOrigin.Begin);

			int lenght = (int)this._internalStream.Length - 8;
			byte[] temp = new byte[lenght];
			this._internalStream.Read(temp, 0, lenght);

			return SignLicence.Sign(temp, this._privateKey);
		}

		///<summary>
		///Methode personnalisée appelé avant l'écriture dans le stream du 
		///Objectif : Modification du contenu du block avant son ecriture dans le writer.
		///</summary>
		private void HandleSigning()
		{
			// Without a private key, the previous signature is written as it is, in place of a new
			// one.
			if (this._privateKey != null)
				Write(SignBlock());
			else
				this._internalWriter.Write(this._previousSignature);
		}

		///<summary>
		///Ecriture de la signature quand le bloc est fini d'etre écrit
		///</summary>
		protected override void DisposeManagedResources()
		{
			// An empty block gets no signature.
			if (this._internalStream.Length >= 1)
			{
				HandleSigning();
			}

			// Appel du dispose du mere
			base.DisposeManagedResources();
		}
	}
}
