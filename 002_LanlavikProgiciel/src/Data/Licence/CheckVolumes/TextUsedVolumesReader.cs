using System;
using System.Collections.Generic;
using System.IO;

using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
	///<summary>
	///TextReader des volumétries utilisées
	///</summary>
	internal class TextUsedVolumesReader : TextLicenceReader
	{
		///<summary>
		///Toutes les données lues par bloc avec un objet descriptif associé pour chaque valeur.
		///Dictionnaire &lt; BlockKind, Dictionnaire &lt; position dans le block en cours, description de la donnée&gt; &gt;
		///</summary>
		private readonly Dictionary<BinaryBlockKind, Dictionary<int, string>> blockKindDataDescription = new Dictionary<BinaryBlockKind, Dictionary<int, string>>()
		{
			{ BinaryBlockKind.Header, new Dictionary<int, string>()
				{
					{ 0, "Numéro de version des volumétries utilisées" }, 
					{ 1, "Position bloc variable" }
				}
			},
			{ BinaryBlockKind.UsedVolumesInformations, new Dictionary<int, string>()
				{
					{ 0, "Date de dernière vérification" }, 
					{ 1, "Volumétries dépassées ?" }
				}
			},
			{ BinaryBlockKind.UsedVolumes, new Dictionary<int, string>() },
			{ BinaryBlockKind.Activity, new Dictionary<int, string>()
				{
					{ 0, "Code de l'activité" }
				}
			},
			{ BinaryBlockKind.UsedVolume, new Dictionary<int, string>()
				{
					{ 0, "Code de la volumétrie" }, 
					{ 1, "Valeur de la volumétrie" }, 
					{ 2, "Volumétrie dépassée ?" }, 
					{ 3, "RessourceId de la volumétrie" }
				} }
		};

		///<summary>
		///Constructeur
		///</summary>
		///<param name="stream">Les volumétries utilisées sous la forme de Stream</param>
		internal TextUsedVolumesReader(Stream stream) : base(stream)
		{
		}

		///<summary>
		///Trouver la signification d'une valeur dans un block en utilisant les metadata de ce reader.
		///</summary>
		///<param name="kind">Type du block du flux interne</param>
		///<param name="currentLine">Position courante de la valeur dans le block</param>
		///<returns>Description de la valeur courante</returns>
		protected override string FindDescription(BinaryBlockKind kind, int currentLine)
		{
			try
			{
				// An unknown kind or position gives an empty description instead of an exception.
				return this.blockKindDataDescription[kind][currentLine];
			}
			catch (KeyNotFoundException)
			{
				return "";
			}
		}
	}
}
