using System.Collections.Generic;
using System.IO;

namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
	///<summary>
	///Classe de base sur le aparsing structuré binaire
	///</summary>
	internal abstract class StructuredBinaryBlockReader : BinaryBlockReader
	{
		///<summary>
		///Structure du bloc binaire
		///</summary>
		private BinaryBlockStructure[] _blockStructure;

		///<summary>
		///État du reader binaire pour la licence interne
		///</summary>
		private Stack<BinaryBlockReaderState> _stackState;

		///<summary>
		///Index de la structure en cours de parsing
		///</summary>
		private int _blockStructureIndex;

		///<summary>
		///Méthode abstraite qui doit retourner la structure du reader
		///<param name="version">Version du binaire interne</param>
		///</summary>
		protected abstract BinaryBlockStructure[] GetBlockStructure(int version);

		///<summary>
		///Valeurs courantes
		///</summary>
		protected Queue<object> Values
		{
			get
			{
				// Values belong to the block currently being read, which is the top of the stack.
				return this._stackState.Peek().Values;
			}
		}

		///<summary>
		///Position courante dans la lecture de la licence binaire
		///</summary>
		protected int Level
		{
			get
			{
				// The level is the depth of open blocks, so a top-level block is at level 1 once
				// it has been pushed.
				return this._stackState.Count;
			}
		}

		internal StructuredBinaryBlockReader(Stream stream) : base(stream)
		{
			this._stackState = new Stack<BinaryBlockReaderState>();
		}

		///<summary>
		///Initialise la stucture du reader à partir de la version du binaire interne
		///<param name="version">Numéro de version du fichier de donnee binaire</param>
		///</summary>
		protected void SetBlockStructure(int version)
		{
			this._blockStructure = GetBlockStructure(version);

		}

		///<summary>
		///Evénement en début de bloc binaire
		///<param name="kind">Kind du bloc à lire</param>
		///<param name="size">Taille du bloc à lire</param>
		///</summary>
		internal virtual void HandlingBlock(BinaryBlockKind kind, int size)
		{
			BinaryBlockReaderState readerState = new BinaryBlockReaderState();
			readerState.BlockKind = kind;
			// The state is pushed before the check, so Level already counts this block.
			this._stackState.Push(readerState);

			// Only a block at the level of the expected entry is checked; deeper blocks pass
			// without changing the index.
			if (this._blockStructure[this._blockStructureIndex].Level == this.Level)
			{
				if (this._blockStructure[this._blockStructureIndex].Kind != kind)
					throw new System.Exception("Incorrect BinaryBlockKind");

				if (this._blockStructure[this._blockStructureIndex].Mandatory)
				{
					this._blockStructureIndex++;
				}
				else
				{
					// An optional entry is skipped when the next entry is at the same level; the
					// block must then match that next entry.
					if (this._blockStructure[this._blockStructureIndex + 1].Level == this.Level)
					{
						if (this._blockStructure[this._blockStructureIndex + 1].Kind != kind)
							throw new System.Exception("Incorrect BinaryBlockKind");

						this._blockStructureIndex++;

					}
				}
			}
		}

		///<summary>
		///Evénement de fin de bloc binaire
		///<param name="kind">Kind du bloc à lire</param>
		///<param name="size">Taille du bloc à lire</param>
		///</summary>
		internal virtual void HandledBlock(BinaryBlockKind kind, int size)
		{
			// Every pop matches the push in HandlingBlock, because the reader always calls both
			// handlers.
			this._stackState.Pop();
		}

		///<summary>
		///Evénement de nouvelle valeur
		///<param name="kind">Type de la valeur</param>
		///<param name="value">Valeur</param>
		///</summary>
		internal virtual void HandleValue(BinaryBlockKind kind, object value)
		{
			Values.Enqueue(value);
		}

		///<summary>
		///Lecture du flux de la licence interne et genération de l'objet Internal licence resultant
		///</summary>
		internal void Parse()
		{
			base.Parse(new BlockHandler(HandlingBlock), new BlockHandler(HandledBlock), new ValueHandler(HandleValue));
		}
	}
}
