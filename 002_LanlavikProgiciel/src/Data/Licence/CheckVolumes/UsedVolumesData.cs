using System;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
	///<summary>
	///Volumétries utilisées et informations sur les volumétries utilisées
	///</summary>
	public class UsedVolumesData
	{
		///<summary>
		///Volumes utilisés
		///</summary>
		internal UsedVolumeCollection UsedVolumes
		{
			get
			{
				// Only the reference is read-only; callers fill the collection itself.
				return this._usedVolumeCollection;
			}
		}
		private readonly UsedVolumeCollection _usedVolumeCollection = new UsedVolumeCollection();

		///<summary>
		///Date de dernière vérification
		///</summary>
		public DateTime LastCheck { get; set; }

		///<summary>
		///Indique si des volumes sont épuisés
		///null si le calcul n'a pas encore été effectué
		///</summary>
		public bool? ExhaustedVolumes { get; set; }
		
		///<summary>
		///Constructeur
		///</summary>
		public UsedVolumesData()
		{
		}
	}
}
