using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
	///<summary>
	///Data provider vide utilisé pour les licence offline qui n'ont pas de base de données
	///</summary>
	[DataContract]
	internal class EmptyMonthlyUsedVolumesDataProvider : IMonthlyUsedVolumesDataProvider
	{
		///<summary>
		///Récupère la date de dernière la dernière collection mensuelle de volumétrie utilisée pour la licence passée en paramètre
		///<param name="licenceId">Id de la licence</param>
		///<returns>Date de la dernière collection</returns>
		///</summary>
		public DateTime? GetLastMonthlyUsedVolumesCollectionDate(string licenceId)
		{
			// Returning today's date means a collection always looks up to date, for offline
			// licences that have no database.
			return DateTime.Today;
		}

		///<summary>
		///Sauvegarde les volumes utilisées par mois pour la licence passée en paramètre
		///<param name="businessResult">Status de la sauvegarde</param>
		///<param name="licenceId">Id de la licence pour laquelle l'historique est enregistré</param>
		///<param name="registerDate">Date de détection du changement de mois pour la licence passée en paramètre</param>
		///<param name="monthlyUsedVolumeDictionary">Date des mois depuis le dernier événement utilisé et volume utilisé pendant ce mois</param>
		///</summary>
		public void SetMonthlyUsedVolumeCollections(string licenceId, DateTime registerDate, Dictionary<DateTime, UsedVolumeCollection> monthlyUsedVolumeDictionary,
			out BusinessResult businessResult)
		{
			// Nothing is stored; a default result is reported.
			businessResult = new BusinessResult();
		}

		///<summary>
		///Met à jour la date de prochaine autorisation d'envoi de volumétrie en fonction de la réponse de la régulation reçue par l'applicatif et le provider passés en paramètre
		///<param name="licence">Licence</param>
		///<param name="nextPeriodicVolumesReporting">Date d'autorisation d'envoi de la regulation</param>
		///<param name="businessResult">Renvoi le résultat de l'enregistrement</param>
		///</summary>
		public void SetDelayBeforePeriodicVolumesReporting(DateTime? nextPeriodicVolumesReporting, InstalledLicence licence,
			out BusinessResult businessResult)
		{
			// Nothing is stored; a default result is reported.
			businessResult = new BusinessResult();
		}
	}
}
