using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Process
{
	/// <summary>
	/// Etats d'exécution d'un traitement serveur géré par le gestionnaire de traitement
	/// </summary>
	//Remarques :
	//Il faut faire attention au côté Flags quand on manipule cette valeur, les traitements « hérités » ne sont créer et stocké qu'avec des états initiaux mutuellement exclusif Pending, Running et Standby
	[DataContract]
	[SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    [Flags]
	public enum WorkStateProcessus
	{
		/// <summary>
		/// Etat "En attente de démarrage" (pour démarrage en mode "standard" uniquement)
		/// </summary>
		[EnumMember]
        Nothing = 0,
		[EnumMember]
        Pending = 1,
		/// <summary>
		/// Etat "En cours"
		/// </summary>
		[EnumMember]
        Running = 2,
		/// <summary>
		/// Etat "Annulé"
		/// </summary>
		[EnumMember]
        Canceled = 4,
		/// <summary>
		/// Etat "Terminé en erreur"
		/// </summary>
		[EnumMember]
        InError = 8,
		/// <summary>
		/// Etat "Terminé avec succès"
		/// </summary>
		[EnumMember]
        InSuccess = 16,
		/// <summary>
		/// Etat "En attente" (pour démarrage en mode "différé" uniquement)
		/// </summary>
		[EnumMember]
        Standby = 32,
	}
}
