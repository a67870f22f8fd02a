using System;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
	///<summary>
	///Object métier du volume utilisé
	///</summary>
	public class UsedVolume : NamedValue
	{
		///<summary>
		///Constructeur
		///</summary>
		public UsedVolume()
		{
			// Both identifiers start empty instead of null.
			ResourceId = "";
			ActivityResourceId = "";
		}

		///<summary>
		///Volume utilisé
		///</summary>
		public double Value { get; set; }

		///<summary>
		///Indique si le volume est épuisé
		///</summary>
		public bool Exhausted { get; set; }

		///<summary>
		///Activité associée à la volumétrie
		///</summary>
		public Activity Activity { get; set; }

		///<summary>
		///Valeur installée
		///</summary>
		public double InstalledValue { get; internal set; }

		///<summary>
		///Identifiant de la ressource de volumétrie
		///</summary>
		public string ResourceId { get; set; }

		///<summary>
		///Identifiant de la ressource de l'activité associée à la volumétrie
		///</summary>
		public string ActivityResourceId { get; set; }
	}
}
