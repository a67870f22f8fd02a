using System.Collections.Generic;

namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
	///<summary>
	///État du reader binaire pour un bloc en cours de lecture
	///</summary>
	internal class BinaryBlockReaderState
	{
		///<summary>
		///Constructeur
		///</summary>
		public BinaryBlockReaderState()
		{
			// Values is never null for a new state.
			this.Values = new Queue<object>();
		}

		///<summary>
		///Valeurs lues dans le bloc
		///</summary>
		public Queue<object> Values { get; set; }

		///<summary>
		///Type du bloc
		///</summary>
		public BinaryBlockKind BlockKind { get; set; }
	}
}
