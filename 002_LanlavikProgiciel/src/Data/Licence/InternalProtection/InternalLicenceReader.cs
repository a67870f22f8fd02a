using System;

using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;

namespace Lanlavik.Progiciel.Data.Licence.InternalProtection
{
	///<summary>
	///Classe de lecture de la licence interne
	///</summary>
	internal class InternalLicenceReader : StructuredBinaryBlockReader
	{
		///<summary>
		///Licence interne résultante : remplie par le reader
		///</summary>
		private InternalLicenceBase _internalLicence;

		///<summary>
		///Constructeur par défaut
		///<param name="stream">Stream à lire</param>
		///<param name="versionNumber">Numéro de version du fichier de donnee contenant la licence</param>
		///</summary>
		internal InternalLicenceReader(System.IO.Stream stream, int versionNumber) : base(stream)
		{
			SetBlockStructure(versionNumber);
		}

		///<summary>
		///Méthode abstraite qui doit retourner la structure d'une licence interne suivant la version du binaire
		///<param name="version">Version du binaire interne</param>
		///</summary>
		protected override BinaryBlockStructure[] GetBlockStructure(int version)
		{
			BinaryBlockStructure[] internalLicenceStructure;
			switch (version)
			{
				case 1:
					// Version 1 layout: Header, then ImmutableData containing CryptedData, then
					// SignedData with the immutable fields, then MutableData containing
					// CryptedData with the mutable fields.
					internalLicenceStructure = new BinaryBlockStructure[]
						{
							new BinaryBlockStructure(){Level = 1, Kind = BinaryBlockKind.Header, Mandatory = true},
								new BinaryBlockStructure(){Level = 1, Kind = BinaryBlockKind.ImmutableData, Mandatory = true},
									new BinaryBlockStructure(){Level = 2, Kind = BinaryBlockKind.CryptedData, Mandatory = true},
										new BinaryBlockStructure(){Level = 3, Kind = BinaryBlockKind.SignedData, Mandatory = true},
											new BinaryBlockStructure(){Level = 4,
																	   Kind = BinaryBlockKind.ImmutableInternalLicenceInformation,
																	   Mandatory = true},

								new BinaryBlockStructure(){Level = 1, Kind = BinaryBlockKind.MutableData, Mandatory = true},
									new BinaryBlockStructure(){Level = 2, Kind = BinaryBlockKind.CryptedData, Mandatory = true},
										new BinaryBlockStructure(){Level = 3,
																	   Kind = BinaryBlockKind.MutableInternalLicenceInformation,
																	   Mandatory = true}						
						};
					break;
				default:
					throw new Exception("Internal licence version not supported");
			}

			return internalLicenceStructure;
		}

		///<summary>
		///Evénement de fin de bloc binaire
		///<param name="kind">Kind du bloc à lire</param>
		///<param name="size">Taille du bloc à lire</param>
		///</summary>
		internal override void HandledBlock(BinaryBlockKind kind, int size)
		{
			switch (kind)
			{
				case BinaryBlockKind.Header:
					// The first value in the header is the version, and the expected structure is
					// reloaded from it.
					this._internalLicence.VersionNumber = (int)Values.Dequeue();
					SetBlockStructure(this._internalLicence.VersionNumber);
					break;
				case BinaryBlockKind.ImmutableInternalLicenceInformation:
					// The values are read in the order they are written: machine id bytes,
					// expiration date, creation date, warning delay.
					this._internalLicence.MachineId = new Guid((byte[])Values.Dequeue());
					this._internalLicence.ExpirationDate = (DateTime)Values.Dequeue();
					this._internalLicence.CreationDate = (DateTime)Values.Dequeue();
					this._internalLicence.WarningDelayInDay = (int)Values.Dequeue();
					break;
				case BinaryBlockKind.MutableInternalLicenceInformation:
					this._internalLicence.LockingDate = (Nullable<DateTime>)Values.Dequeue();
					break;
			}

			// Values that are not consumed, such as the two extra header integers, are dropped so
			// they do not leak into the parent block.
			Values.Clear();
			base.HandledBlock(kind, size);
		}

		///<summary>
		///Lecture du flux de la licence interne et genération de l'objet Internal licence resultant
		///</summary>
		internal InternalLicenceBase Read()
		{
			this._internalLicence = new InternalLicenceBase();
			Parse();
			return this._internalLicence;
		}

		///<summary>
		///Lecture du flux de la licence interne et complettion de ses données
		///<param name="internalLicence">La licence en cours de lecture</param>
		///</summary>
		internal void Read(InternalLicenceBase internalLicence)
		{
			this._internalLicence = internalLicence;
			Parse();
		}
	}
}
