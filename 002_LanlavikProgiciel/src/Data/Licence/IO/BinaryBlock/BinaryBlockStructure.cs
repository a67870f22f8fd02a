namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
	///<summary>
	///Structure de bloc binaire
	///</summary>
	internal class BinaryBlockStructure
	{
		///<summary>
		///Niveau
		///</summary>
		internal int Level;

		///<summary>
		///Kind
		///</summary>
		internal BinaryBlockKind Kind;

		///<summary>
		///Obligatoire
		///</summary>
		internal bool Mandatory;
	}
}
