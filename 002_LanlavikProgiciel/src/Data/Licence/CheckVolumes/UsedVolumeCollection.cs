using System;
using System.Globalization;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
	///<summary>
	///Collection des volumétries utilisées
	///</summary>
	public class UsedVolumeCollection : NamedValueCollection<UsedVolume>
	{
		///<summary>
		///Convertit les données en chaîne de caractères
		///</summary>
		///<returns>Chaîne de caractères représentant les données</returns>
		public override string ToString()
		{
			string result = "";

			foreach (UsedVolume usedVolume in this)
			{
				// Invariant culture keeps numbers in the same format on every machine. A missing
				// activity is shown as an empty code.
				result += String.Format(CultureInfo.InvariantCulture, "Volumétrie : {0}; Activité: {1}; Volumétrie installée : {2}; Volumétrie utilisée : {3} \n",
					usedVolume.Code, usedVolume.Activity != null ? usedVolume.Activity.Code : "", usedVolume.InstalledValue, usedVolume.Value);
			}
			return result;
		}
	}
}
