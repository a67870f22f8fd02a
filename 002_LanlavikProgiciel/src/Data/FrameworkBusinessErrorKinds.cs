namespace Lanlavik.Progiciel.Data
{
	/// <summary>
	/// Codes d'erreurs connus par le Framework métier, auxquels les applications doivent s'intéresser.
	/// </summary>
	public class FrameworkBusinessErrorKinds : Lanlavik.Data.BusinessErrorKinds {

		/// <summary>
		/// Référentiel des erreurs relatives au démarrage.
		/// </summary>
		public static class StartupRef {
			//Base d'erreurs métier du démarrage
			/// <summary>
			/// Base d'erreurs métier du démarrage
			/// </summary>
			public static readonly int StartupBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 100001, 1000);
			//Liste des erreurs possibles
			//	Cas de l'absence de domaine
			/// <summary>
			/// Cas de l'absence de domaine
			/// </summary>
			public static readonly int NoDomainFoundError = Lanlavik.Data.BusinessErrorKinds.GetNewId(StartupBase, 1);
			//	Cas de l'absence de domaine d'administration
			/// <summary>
			/// Cas de l'absence de domaine d'administration
			/// </summary>
			public static readonly int NoDomainAdminFoundError = Lanlavik.Data.BusinessErrorKinds.GetNewId(StartupBase, 2);
			//	Cas d'une section manquante dans le fichier d'authentification
			/// <summary>
			/// Cas d'une section manquante dans le fichier d'authentification
			/// </summary>
			public static readonly int AuthenticationIniSectionNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(StartupBase, 3);
			//	Cas de plusieurs domaines partageant la même connexion à la base de données
			/// <summary>
			/// Cas de plusieurs domaines partageant la même connexion à la base de données
			/// </summary>
			public static readonly int IdenticalDataBaseError = Lanlavik.Data.BusinessErrorKinds.GetNewId(StartupBase, 4);
			//	Cas de l'instance Sql Server non trouvée
			/// <summary>
			/// Cas de l'instance Sql Server non trouvée
			/// </summary>
			public static readonly int SqlServerInstanceNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(StartupBase, 5);
			//	Le domaine que vous tentez d'installer existe déjà
			/// <summary>
			/// Le domaine que vous tentez d'installer existe déjà
			/// </summary>
			public static readonly int DomainAlreadyInstalled = Lanlavik.Data.BusinessErrorKinds.GetNewId(StartupBase, 6);

			/// <summary>
			/// Base d'erreurs métier pour les informations de l'utilisateur
			/// </summary>
			public static readonly int UserInfoBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 101002, 1000);
			//Liste des erreurs possibles
			//	Authentification sans entrée administrateur
			/// <summary>
			/// Authentification sans entrée administrateur
			/// </summary>
			public static readonly int DomainAdminEntryInformationError = Lanlavik.Data.BusinessErrorKinds.GetNewId(UserInfoBase, 1);

			//	Gestion des arrêts techniques
			/// <summary>
			/// L'application a détecté un arrêt technique planifié
			/// </summary>
			public static readonly int ActiveMaintenanceAlert = Lanlavik.Data.BusinessErrorKinds.GetNewId(StartupBase, 7);
		}

		/// <summary>
		/// Error codes for licence protection. Every code is static readonly rather than const
		/// because it is computed at type initialization, so it cannot be used as a switch case
		/// label. Static fields are initialized in textual order, so each base must be declared
		/// above the codes that use it. Otherwise a dependent field would read the base while it is
		/// still 0.
		/// </summary>
		public static class ProtectionRef
		{
			/// <summary>
			/// Nombre max de licences génériques
			/// </summary>
			public const int IPLicenceGenLicQuantity = 100;
			/// <summary>
			/// Nombre max de licences internes
			/// </summary>
			public const int InternalLicenceQuantity = 20;
			/// <summary>
			/// Nombre max de licences
			/// </summary>
			public const int LicenceQuantity = 40;

			/// <summary>
			/// Base d'erreurs métier de protection
			/// </summary>
			public static readonly int ProtectionBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 101001, 1000);

			//Base d'erreurs métier de génération des licences
			/// <summary>
			/// Base d'erreurs métier de licence générale de protection
			/// </summary>
			public static readonly int IPLicenceGenLic = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(ProtectionBase, 1, IPLicenceGenLicQuantity);
			//Liste des erreurs possibles
			/// <summary>
			/// L'Id de la licence n'est pas correct
			/// </summary>
			public static readonly int InvalidLicenceIdError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 1);
			/// <summary>
			/// Le radical de l'application n'est pas correct
			/// </summary>
			public static readonly int InvalidApplicationRadicalError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 2);
			/// <summary>
			/// Le code du client de l'Id de la licence n'est pas correct
			/// </summary>
			public static readonly int InvalidClientIdError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 3);
			/// <summary>
			/// L'Id du domaine de l'Id de la licence n'est pas correct
			/// </summary>
			public static readonly int InvalidDomainIdError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 4);
			/// <summary>
			/// Le nom du domaine n'est pas correct
			/// </summary>
			public static readonly int InvalidDomainNameError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 5);
			/// <summary>
			/// Le code pays du domaine de la licence n'est pas correct
			/// </summary>
			public static readonly int InvalidDomainCountryError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 6);
			/// <summary>
			/// L'Id du prestataire du client de l'Id de la licence n'est pas correct
			/// </summary>
			public static readonly int InvalidProviderClientIdError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 7);
			/// <summary>
			/// Le client de la licence est incohérent dans son type
			/// </summary>
			public static readonly int InvalidClientKindError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 8);
			/// <summary>
			/// La date d'expiration de la licence n'est pas correcte
			/// </summary>
			public static readonly int InvalidExpirationDateError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 9);
			/// <summary>
			/// Pas de modules sélectionnés dans la licence
			/// </summary>
			public static readonly int InvalidModulesSelectionError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 10);
			/// <summary>
			/// Pas d'activité sélectionnée pour le module de la licence
			/// </summary>
			public static readonly int InvalidActivitiesSelectionError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 11);
			/// <summary>
			/// L'esclave du domaine n'est pas renseignée
			/// </summary>
			public static readonly int InvalidHostError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 12);
			/// <summary>
			/// La chaîne de connexion au serveur de la licence est incohérente
			/// </summary>
			public static readonly int InvalidServerInstanceError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 13);
			/// <summary>
			/// la chaîne de connection n'a pas pu être décodé correctement
			/// </summary>
			public static readonly int InvalidBaseNameError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 14);
			/// <summary>
			/// La licence ne peut pas être lue
			/// </summary>
			public static readonly int LicenceReadError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 15);
			/// <summary>
			/// La licence ne peut pas être écrite
			/// </summary>
			public static readonly int LicenceWriteError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 16);
			/// <summary>
			/// Le niveau de licence est incorrect
			/// </summary>
			public static readonly int IsaDomaineError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 17);
			/// <summary>
			/// L'identifiant de la langue dont le pays ou la zone est inconnu
			/// </summary>
			public static readonly int InvalidLanguageError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IPLicenceGenLic, 18);

			/// <summary>
			/// Base d'erreurs métier de licence
			/// </summary>
			public static readonly int LicenceBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(ProtectionBase, IPLicenceGenLicQuantity + 21, LicenceQuantity);
			//Liste des erreurs possibles
			/// <summary>
			/// Erreur d'obtention de l'identifiant de la licence
			/// </summary>
			public static readonly int GetLicenceIdError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 1);
			/// <summary>
			/// Erreur d'obtention du chemin du fichier de la licence
			/// </summary>
			public static readonly int GetLicenceFilePathError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 2);
			/// <summary>
			/// Erreur d'obtention des informations du premier utilisateur habilité à l'administration de l'application
			/// </summary>
			public static readonly int GetFirstUserInfoError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 3);
			/// <summary>
			/// L'utilisateur n'a pas les droits suffisants pour gérer les licences
			/// </summary>
			public static readonly int NoLicenceRightsError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 4);
			/// <summary>
			/// Erreur d'obtention de l'identifiant du computer
			/// </summary>
			public static readonly int GetComputerIdError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 5);
			/// <summary>
			/// Erreur d'écriture de la licence sur le nouveau domaine
			/// </summary>
			public static readonly int InstallLicenceBadDomain = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 6);
			/// <summary>
			/// Erreur d'installation de la licence
			/// </summary>
			public static readonly int InstallLicenceError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 7);
			/// <summary>
			/// La licence n'est pas installée
			/// </summary>
			public static readonly int LicenceNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 8);
			/// <summary>
			/// Erreur de mise à jour de la dernière date d'utilisation d'un UserInfo
			/// </summary>
			public static readonly int UpdateLastDateUseError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 9);

			//Mise à jour des CGV
			/// <summary>
			/// Avertissement de refus des conditions d'utilisation
			/// </summary>
			public static readonly int RefusedTermsOfUse = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 10);

			//Gestion des arrêts techniques
			/// <summary>
			/// Le délai indiqué est dépassé : adresse mac différente : l'accès au logiciel est bloqué
			/// </summary>
			public static readonly int ActivationDeadlineExceeded = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 10);
			/// <summary>
			/// Le délai indiqué est dépassé : date antérieure/adresse mac matche : l'accès au logiciel est bloqué
			/// </summary>
			public static readonly int LockingDateExceededAndGoodMachine = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 11);
			/// <summary>
			/// Le délai indiqué est dépassé : date antérieure/adresse mac différente : l'accès au logiciel est bloqué
			/// </summary>
			public static readonly int LockingDateExceededAndBadMachine = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 12);
			/// <summary>
			/// Le délai indiqué est dépassé : l'accès au logiciel est bloqué
			/// </summary>
			public static readonly int LockingDateExceeded = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 13);
			/// <summary>
			/// Le délai indiqué est dépassé : date antérieure/adresse mac différente : l'accès au logiciel est bloqué
			/// </summary>
			public static readonly int ActivationDateExceededAndBadMachine = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 14);
			/// <summary>
			/// Message informatif que le délai est proche
			/// </summary>
			public static readonly int BlockingDateIsNear = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 15);
			/// <summary>
			/// Problème de facturation entraînant un accès au logiciel bloqué
			/// </summary>
			public static readonly int UnpaidBlockedAccess = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 16);
			/// <summary>
			/// Ce domaine ne relève pas d'une licence de production
			/// </summary>
			public static readonly int InternalUseLicence = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 17);
			/// <summary>
			/// La date système ne peut pas être antérieur à la date de dernière d'utilisation enregistrée.
			/// </summary>
			public static readonly int InvalidSystemDate = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 18);

			//Volumétries Mensuelles
			/// <summary>
			/// Les volumes indiqués pour le mois sont épuisés : l'accès au logiciel est bloqué
			/// </summary>
			public static readonly int ExhaustedVolumes = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 19);

			//Habilitation administrative
			/// <summary>
			/// L'utilisateur n'a pas les droits suffisants pour modifier la licence
			/// </summary>
			public static readonly int AdministrativeIsaLicenceError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 19);

			//Habilitation technique
			/// <summary>
			/// L'utilisateur n'a pas les droits suffisants pour modifier la licence
			/// </summary>
			public static readonly int TechnicalIsaLicenceError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 20);
			/// <summary>
			/// Pas de licence disponible, l'activation est impossible
			/// </summary>
			public static readonly int NoMoreLicencesLeft = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 21);
			/// <summary>
			/// Il est impossible d'écraser la licence principale avec une licence secondaire
			/// </summary>
			public static readonly int MainLicenceCannotOverwriteSecondaryLicence = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 22);
			/// <summary>
			/// Il est impossible d'écraser la licence secondaire par une licence principale
			/// </summary>
			public static readonly int SecondaryLicenceCannotOverwriteMainLicence = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 23);
			/// <summary>
			/// Le nom de l'application de l'Id de la licence n'est pas correct
			/// </summary>
			/// <remarks>
			/// Ce code d'erreur ne doit pas être utilisé lors de la publication des n° de versions
			/// </remarks>
			public static readonly int InvalidApplicationNameError = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 24);
			/// <summary>
			/// Licence secondaire invalide pour la mise à jour
			/// </summary>
			public static readonly int InvalidSecondaryLicenceProvided = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 25);
			/// <summary>
			/// Le flux de la licence est vide
			/// </summary>
			public static readonly int EmptyLicenceStream = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 26);
			/// <summary>
			/// Le flux de la licence est incohérent
			/// </summary>
			public static readonly int InvalidLicenceStream = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 27);
			/// <summary>
			/// La licence est annulée
			/// </summary>
			public static readonly int CanceledLicence = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 28);
			/// <summary>
			/// Les volumes Pay as you go d'un mois de licence antérieur n'ont pas encore été remontés
			/// </summary>
			public static readonly int PayAsYouGoVolumesNotReported = Lanlavik.Data.BusinessErrorKinds.GetNewId(LicenceBase, 29);

			/// <summary>
			/// Base d'erreurs métier de licence interne
			/// </summary>
			public static class InternalLicenceRef
			{
				/// <summary>
				/// Base d'erreurs métier de licence interne
				/// </summary>
				public static readonly int InternalLicenceBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(ProtectionBase, IPLicenceGenLicQuantity + 1, InternalLicenceQuantity);
				//Liste des erreurs possibles
				/// <summary>
				/// Le poste n'est pas référencé chez Lanlavik
				/// </summary>
				public static readonly int NotRegisteredEmployeeComputer = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 1);
				/// <summary>
				/// Erreur d'obtention de la clé publique pour la signature des licences
				/// </summary>
				public static readonly int GetSigningPublicKeyError = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 2);
				/// <summary>
				/// Erreur d'obtention de la clé pour le cryptage des licences
				/// </summary>
				public static readonly int GetCryptingKeyError = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 3);
				/// <summary>
				/// adresse mac de la machine de production différente
				/// </summary>
				public static readonly int MismatchComputerId = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 4);
				/// <summary>
				/// Erreur d'obtention d'une nouvelle licence
				/// </summary>
				public static readonly int GetInternalLicenceError = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 5);

				//Gestion des arrêts techniques
				/// <summary>
				/// Le délai indiqué est dépassé : l'accès au logiciel est bloqué
				/// </summary>
				public static readonly int BlockingDateExceeded = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 6);
				/// <summary>
				/// Message informatif que le délai est proche
				/// </summary>
				public static readonly int BlockingDateIsNear = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 7);

				/// <summary>
				///Erreur à la lecture de la licence interne
				/// </summary>
				public static readonly int ReadInternalLicenceError = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 8);

				/// <summary>
				///Erreur à l'écriture de la licence interne
				/// </summary>
				public static readonly int WriteInternalLicenceError = Lanlavik.Data.BusinessErrorKinds.GetNewId(InternalLicenceBase, 9);
			}
		}

		/// <summary>
		/// Error codes for domains and their users, all offset from one base that was given a size
		/// of 1000. General errors use offsets 1 to 2, domain management uses 101 to 111, and user
		/// and authentication errors use 201 to 226. A new code should take the next free offset in
		/// its group and stay below 1000.
		/// </summary>
		public static class DomainRef
		{
			/// <summary>
			/// Base des erreurs métier de domaine
			/// </summary>
			public static readonly int DomainBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 102001, 1000);

			//Liste des erreurs possibles
			/// <summary>
			/// Le module de démarrage a été annulé
			/// </summary>
			public static readonly int StartupCanceled = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 1);
			/// <summary>
			/// Opération non supportée
			/// </summary>
			public static readonly int UnsupportedOperation = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 2);

			//Liste des erreurs possibles
				/// <summary>
				/// Le nom du domaine existe déjà
				/// </summary>
			public static readonly int DomainNameAlreadyExists = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 101);
				/// <summary>
				/// Le nom du domaine n'est pas correct
				/// </summary>
			public static readonly int InvalidDomainName = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 102);
				/// <summary>
				/// L'identifiant du domaine existe déjà
				/// </summary>
			public static readonly int DomainIdAlreadyExists = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 103);
				/// <summary>
				/// L'utilisateur actuel n'a pas les droits suffisants pour effectuer cette opération
				/// </summary>
			public static readonly int UnallowedOperation = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 104);
				/// <summary>
				/// L'identifiant du domaine n'existe pas
				/// </summary>
			public static readonly int DomainIdNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 105);
				/// <summary>
				/// Le nom du domaine n'existe pas
				/// </summary>
			public static readonly int DomainNameNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 106);
				/// <summary>
				/// L'identifiant client n'existe pas
				/// </summary>
			public static readonly int ClientIdNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 107);
				/// <summary>
				/// Il n'existe pas de domaine correspondant aux critères recherchés
				/// </summary>
			public static readonly int DomainsNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 108);
				/// <summary>
				/// L'utilisateur actuel n'existe pas dans la base d'administration comme super administrateur sur tous les domaines
				/// </summary>
			public static readonly int UserIsNotRoot = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 109);
				/// <summary>
				/// Le domaine de l'utilisateur n'existe pas
				/// </summary>
			public static readonly int UserDomaineNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 110);
				/// <summary>
				/// Impossible de modifier le domain id de l'utilisateur
				/// </summary>
			public static readonly int UserDomainIdChangeNotAllowed = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 111);

			//Liste des erreurs possibles
				/// <summary>
				/// UserInfo invalide pour l'authentification
				/// </summary>
			public static readonly int InvalidLogOn = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 201);
				/// <summary>
				/// Le nom d'ouverture de session existe déjà
				/// </summary>
			public static readonly int UserAlreadyExists = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 202);
				/// <summary>
				/// L'identifiant UserInfo n'existe pas dans la base
				/// </summary>
			public static readonly int UserIdNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 203);
				/// <summary>
				/// L'ouverture de session du UserInfo n'existe pas
				/// </summary>
			public static readonly int UserLogOnNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 204);
				/// <summary>
				/// L'ancien mot de passe est différent de celui de la base
				/// </summary>
			public static readonly int WrongOldPassword = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 205);
				/// <summary>
				/// Le mot de passe est différent de celui de la base
				/// </summary>
			public static readonly int WrongPassword = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 206);
				/// <summary>
				/// L'utilisateur est verrouillé
				/// </summary>
			public static readonly int LockedUser = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 207);
				/// <summary>
				/// Mot de passe invalide
				/// </summary>
			public static readonly int InvalidPassword = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 208);
				/// <summary>
				/// Email invalide
				/// </summary>
			public static readonly int InvalidMail = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 209);
				/// <summary>
				/// L'utilisateur saisi ne possède pas l'adresse mail saisie
				/// </summary>
			public static readonly int WrongUserMail = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 210);
				/// <summary>
				/// La confirmation de mot de passe est différente
				/// </summary>
			public static readonly int WrongPasswordConfirmation = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 211);
				/// <summary>
				/// L'identifiant client possède une taille invalide stockée dans la base
				/// </summary>
			public static readonly int ClientIdLengthError = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 212);
				/// <summary>
				/// Echec de l'envoi du mail
				/// </summary>
			public static readonly int MailSendingFailed = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 213);
				/// <summary>
				/// Le serveur métier n'a pas pu authentifier l'utilisateur
				/// </summary>
			public static readonly int AuthenticationFailed = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 214);

				/// <summary>
				/// La version de la base ne permet pas l'utilisation du domaine
				/// </summary>
			public static readonly int UnsupportedDomainDatabase = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 215);

				/// <summary>
				/// L'action n'est pas autorisée pour l'utilisateur
				/// </summary>
			public static readonly int UnallowedUserEntry = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 216);

				/// <summary>
				/// Login dupliqué
				/// </summary>
			public static readonly int DuplicateUserFullLogin = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 217);

				/// <summary>
				/// Erreur d'authentification du token d'authentificaiton SSO
				/// </summary>
			public static readonly int AuthenticationFailedBySSO = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 218);

				/// <summary>
				/// Erreur d'authentification au service AzureAD : token non valide
				/// </summary>
			public static readonly int AzureADAuthenticationFailedInvalidToken = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 219);

				/// <summary>
				/// Erreur d'authentification Azure AD : compte utilisateur inconnu
				/// </summary>
			public static readonly int AzureADAuthenticationFailedUnknowAccount = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 220);

				/// <summary>
				/// Le mot de passe est différent de la confirmation de mot de passe
				/// </summary>
			public static readonly int WrongConfirmationPassword = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 221);

				/// <summary>
				/// Le code SAV est invalide
				/// </summary>
			public static readonly int WrongSavCode = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 222);

				/// <summary>
				/// L'un des champs est non defini
				/// </summary>
			public static readonly int FieldsUndefined = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 223);

				/// <summary>
				/// Le mot de passe est vide
				/// </summary>
			public static readonly int EmptyPassword = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 224);

				/// <summary>
				/// Erreur d'authentification au service Lanlavik : token non valide
				/// </summary>
			public static readonly int LanlavikAuthenticationFailedInvalidToken = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 225);

				/// <summary>
				/// Erreur lors du rafraichissement de l'authentification Lanlavik
				/// </summary>
			public static readonly int LanlavikAuthenticationRefreshFailed = Lanlavik.Data.BusinessErrorKinds.GetNewId(DomainBase, 226);

			/// <summary>
			/// Although nested here, this class takes its base from FrameworkBase with its own
			/// offset of 103001. Its codes therefore do not depend on DomainBase.
			/// </summary>
			public static class DataRef
			{
				/// <summary>
				/// Base des erreurs métier de gestion des fichiers
				/// </summary>
				public static readonly int DataBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 103001, 1000);

				//Liste des erreurs possibles
					/// <summary>
					/// Le fichier n'existe pas
					/// </summary>
				public static readonly int FileNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(DataBase, 1);
			}
		}

		/// <summary>
		/// Deployment codes use offset 104001 from FrameworkBase with a size of 1000. That places
		/// them after the domain offset (102001) and the file offset (103001).
		/// </summary>
		public static class DeploiementRef
		{
			/// <summary>
			/// Base des erreurs métier du déploiement
			/// </summary>
			public static readonly int DeploiementBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 104001, 1000);

			/// <summary>
			/// Cas où une nouvelle version du logiciel est disponible
			/// </summary>
			public static readonly int NewClientSetupAvailable = Lanlavik.Data.BusinessErrorKinds.GetNewId(DeploiementBase, 1);
		}

		/// <summary>
		/// Codes for the isadmin access tools and domain rights use offset 105001 with a size of
		/// 1000. Code 2 is kept apart from StartupRef.DomainAlreadyInstalled, even though both
		/// carry the same description.
		/// </summary>
		public static class IsadminFAHRef
		{
			/// <summary>
			/// Base des erreurs métier de l'isadmin Facilités d'accès et de l'habilitations des domaines
			/// </summary>
			public static readonly int IsadminFAHRefBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 105001, 1000);

			/// <summary>
			/// Erreur lors de l'identification du client
			/// </summary>
			public static readonly int ClientIdentificationError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IsadminFAHRefBase, 1);

			/// <summary>
			/// Le domaine que vous tentez d'installer existe déjà
			/// </summary>
			public static readonly int DuplicateDomainError = Lanlavik.Data.BusinessErrorKinds.GetNewId(IsadminFAHRefBase, 2);
		}

		/// <summary>
		/// From this class onward, each group gets a size of 100 rather than 1000, and the offsets
		/// step by exactly 100. For example, 106001 is followed by 106101, then 106201, and so on.
		/// A new group placed between two existing ones must not have more than 100 codes, or its
		/// offsets would reach the next group's start.
		/// </summary>
		public static class SSOExtranetRef
		{
			/// <summary>
			/// Base des erreurs métier pour la construction de l'url du webservice d'authentification partagée avec l'accès extranet
			/// </summary>
			public static readonly int SSOExtranetRefBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106001, 100);

			/// <summary>
			/// L'appel au service ne retourne rien
			/// </summary>
			public static readonly int NoResponseError = Lanlavik.Data.BusinessErrorKinds.GetNewId(SSOExtranetRefBase, 1);

			/// <summary>
			/// L'appel fonctionne mais la réponse retournée est nulle
			/// </summary>
			public static readonly int NullResponseError = Lanlavik.Data.BusinessErrorKinds.GetNewId(SSOExtranetRefBase, 2);

			/// <summary>
			/// Appel OpenId : Un paramètre manquant ou invalide dans l'URL
			/// </summary>
			public static readonly int BadArgumentError = Lanlavik.Data.BusinessErrorKinds.GetNewId(SSOExtranetRefBase, 3);

			/// <summary>
			/// Appel OpenId : Pas de communication possible sur http avec le service extranet
			/// </summary>
			public static readonly int SSOServiceCommunicationError = Lanlavik.Data.BusinessErrorKinds.GetNewId(SSOExtranetRefBase, 4);

			/// <summary>
			/// Appel OpenId : Le service extranet ne répond pas
			/// </summary>
			public static readonly int SSOServiceNotRespondingError = Lanlavik.Data.BusinessErrorKinds.GetNewId(SSOExtranetRefBase, 5);

			/// <summary>
			/// Appel OpenId : Erreur d'obtention de l'URL
			/// </summary>
			public static readonly int URLObtentionError = Lanlavik.Data.BusinessErrorKinds.GetNewId(SSOExtranetRefBase, 6);

            /// <summary>
			/// Appel OpenId : une erreur interne empêche d'envoyer la requête
			/// </summary>
			public static readonly int SSOServiceInternalError = Lanlavik.Data.BusinessErrorKinds.GetNewId(SSOExtranetRefBase, 7);
        }

        /// <summary>
        /// Help video codes use offset 106101, which is 106001 + 100 and so directly follows the
        /// SSO extranet group.
        /// </summary>
        public static class HelpVideosRef
        {
            /// <summary>
			/// Base des erreurs métier des vidéos d'aide
			/// </summary>
			public static readonly int HelpVideosBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106101, 100);

            /// <summary>
			/// L'application n'arrive pas à obtenir la liste des vidéos d'aide
			/// </summary>
			public static readonly int GetVideosLinksError = Lanlavik.Data.BusinessErrorKinds.GetNewId(HelpVideosBase, 1);

            /// <summary>
			/// Impossible d'obtenir la liste des vidéos disponible
			/// </summary>
			public static readonly int GetAllVideosLinksError = Lanlavik.Data.BusinessErrorKinds.GetNewId(HelpVideosBase, 2);

            /// <summary>
			/// Impossible d'ajouter un log en base pour savoir si l'utilisateur a cliqué sur une vidéo d'aide ou pas
			/// </summary>
			public static readonly int AddVideoLogError = Lanlavik.Data.BusinessErrorKinds.GetNewId(HelpVideosBase, 3);
        }

        /// <summary>
        /// Web API call codes use offset 106201. Codes 1 to 4 mirror HTTP outcomes, and 5 and 6
        /// cover anything from the server that the client does not map. The existing remark on
        /// OtherWarning names another method that has to be kept in step when a warning is added.
        /// </summary>
        public static class WebApiRef
        {
            /// <summary>
			/// Base des erreurs métier
			/// </summary>
            public static readonly int WebApiBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106201, 100);

            /// <summary>
			/// Service non accessible - Code HTTPExceptionsMessage.Forbidden 
			/// </summary>
			public static readonly int UnauthorizedError = Lanlavik.Data.BusinessErrorKinds.GetNewId(WebApiBase, 1);

            /// <summary>
			/// Ressource pas accessible - Code HTTPExceptionsMessage.NotFound
			/// </summary>
			public static readonly int NotFoundError = Lanlavik.Data.BusinessErrorKinds.GetNewId(WebApiBase, 2);

            /// <summary>
			/// Erreur coté serveur - Code HTTPExceptionsMessage.NotImplemented
			/// </summary>
			public static readonly int InternalServerError = Lanlavik.Data.BusinessErrorKinds.GetNewId(WebApiBase, 3);

            /// <summary>
			/// La requête n'est pas correcte - Code HTTPExceptionsMessage.BadRequest
			/// </summary>
			public static readonly int BadRequest = Lanlavik.Data.BusinessErrorKinds.GetNewId(WebApiBase, 4);

            /// <summary>
			/// Autre erreur - en provenance du serveur, qui n'est pas traité coté client
			/// </summary>
			public static readonly int OtherError = Lanlavik.Data.BusinessErrorKinds.GetNewId(WebApiBase, 5);

            /// <summary>
			/// Autre warning - en provenance du serveur, qui n'est pas traité coté client
			/// /!\ Penser à appliquer dans la méthode "private static void TraceCallError(int? errorCode, string service)" si un nouveau warning avec codeHTTPException = int.Parse(errorKindKey)
			/// </summary>
			public static readonly int OtherWarning = Lanlavik.Data.BusinessErrorKinds.GetNewId(WebApiBase, 6);
        }

        /// <summary>
        /// Codes for scheduled and queued tasks use offset 106301 with a size of 100.
        /// MailSendingFailed here is a distinct code from DomainRef.MailSendingFailed, because each
        /// is derived from a different base.
        /// </summary>
        public static class TaskRef
        {
            /// <summary>
			/// Base des erreurs métier de task
			/// </summary>
            public static readonly int TaskBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106301, 100);

            /// <summary>
			/// Task already running error
			/// </summary>
			public static readonly int AlreadyRunningError = Lanlavik.Data.BusinessErrorKinds.GetNewId(TaskBase, 1);

            /// <summary>
			/// Task already in queue error
			/// </summary>
			public static readonly int AlreadyInQueueError = Lanlavik.Data.BusinessErrorKinds.GetNewId(TaskBase, 2);

            /// <summary>
			/// Task null token error
			/// </summary>
			public static readonly int NullTokenError = Lanlavik.Data.BusinessErrorKinds.GetNewId(TaskBase, 3);

            /// <summary>
			/// Maintenance planning impossible
			/// </summary>
			public static readonly int MaintenancePlannigImpossibleError = Lanlavik.Data.BusinessErrorKinds.GetNewId(TaskBase, 4);

            /// <summary>
			/// Il n'existe pas de ScheduledTaskSettings associé à la maintenance
			/// </summary>
			public static readonly int NoCorrespondingScheduledTaskSettingError = Lanlavik.Data.BusinessErrorKinds.GetNewId(TaskBase, 5);

            /// <summary>
			/// No task in queue associated with modules
			/// </summary>
			public static readonly int NoAssociatedTaskInQueue = Lanlavik.Data.BusinessErrorKinds.GetNewId(TaskBase, 6);

            /// <summary>
			/// L'email d'alerte de maintenance n'a pas envoyé pour des raisons techniques
			/// </summary>
			public static readonly int MailSendingFailed = Lanlavik.Data.BusinessErrorKinds.GetNewId(TaskBase, 7);

            /// <summary>
            /// L'état d'un callback est incompatible avec l'état actuel de la base
            /// </summary>
            public static readonly int IncompatibleBaseError = Lanlavik.Data.BusinessErrorKinds.GetNewId(TaskBase, 8);
        }

        /// <summary>
        /// Help chatbot codes use offset 106401 with a size of 100.
        /// </summary>
        public static class ChatBotRef
        {
            /// <summary>
			/// Base des erreurs métier
			/// </summary>
            public static readonly int ChatbotBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106401, 100);

            /// <summary>
			/// Réponse de l'APP DRI invalide
			/// </summary>
			public static readonly int UnexpectedOrInvalidResponseFromDriError = Lanlavik.Data.BusinessErrorKinds.GetNewId(ChatbotBase, 1);

            /// <summary>
            /// La requête de création de session a échouée.
            /// </summary>
            public static readonly int ChatSessionRequestFailed = Lanlavik.Data.BusinessErrorKinds.GetNewId(ChatbotBase, 2);
        }
        /// <summary>
        /// Dashboard codes use offset 106501 with a size of 100.
        /// </summary>
        public static class DashboardRef
        {
            /// <summary>
			/// Base des erreurs métier
			/// </summary>
            public static readonly int DashboardBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106501, 100);

            /// <summary>
			/// Erreur lors de la récupération du message à afficher dans la bannière supérieure du dashboard.
			/// </summary>
            public static readonly int MessageRetrievalError = Lanlavik.Data.BusinessErrorKinds.GetNewId(DashboardBase, 1);
        }
        /// <summary>
        /// Codes for the client document platform use offset 106601. The offsets used are 1 to 6
        /// and 8 to 12. Offset 7 is left unused, so a new code should take 13 rather than reuse 7.
        /// </summary>
        public static class ClientDocumentPlatformRef
        {
            /// <summary>
            /// Base des erreurs métier
            /// </summary>
            public static readonly int ClientDocumentPlatformBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106601, 100);

            /// <summary>
            /// Une erreur non identifiée a été renvoyée par l'Orchestrateur.
            /// </summary>
            public static readonly int UnexpectedError = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 1);

            /// <summary>
            /// Le message n'a pas été envoyé.
            /// </summary>
            public static readonly int DocumentSendingFailed = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 2);

            /// <summary>
            /// L'authentification a échoué.
            /// </summary>
            public static readonly int Unauthorized = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 3);

            /// <summary>
            /// Erreur interne lors de l'initialisation de l'accès.
            /// </summary>
            public static readonly int InternalError = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 4);

            /// <summary>
            /// La référence du dépôt n'a pas été trouvée.
            /// </summary>
            public static readonly int ReferenceNotFound = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 5);

            /// <summary>
            /// La requête envoyée par l'application est incorrecte.
            /// </summary>
            public static readonly int RequestError = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 6);

            /// <summary>
            /// Le format du fichier n'est pas pris en charge.
            /// </summary>
            public static readonly int UnsupportedFile = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 8);

            /// <summary>
            /// La taille du fichier dépasse les limitations actuelles.
            /// </summary>
            public static readonly int FileExceedsMaximumAllowedSize = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 9);

            /// <summary>
            /// L'application ne parvient pas à atteindre l'Orchestrateur.
            /// </summary>
            public static readonly int UnexpectedConnectionError = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 10);

            /// <summary>
            ///Ce n’est pas le bon Id groupe
            /// </summary>
            public static readonly int NotGroupOwnerError = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 11);

            /// <summary>
            ///Service Unavailable for Orchestrator service
            /// </summary>
            public static readonly int OrchestratorServiceUnavailableError = Lanlavik.Data.BusinessErrorKinds.GetNewId(ClientDocumentPlatformBase, 12);
        }

        /// <summary>
        /// Feature suggestion codes use offset 106701 with a size of 100.
        /// </summary>
        public static class FeatureSuggestionRef
        {
            /// <summary>
            /// Base des erreurs métier
            /// </summary>
            public static readonly int FeatureSuggestionBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106701, 100);

            /// <summary>
            /// L'ouverture de la proposition d'idée a échoué
            /// </summary>
            public static readonly int FeatureSuggestionOpeningFailed = Lanlavik.Data.BusinessErrorKinds.GetNewId(FeatureSuggestionBase, 1);
        }
        /// <summary>
        /// Authentication state codes use offset 106801. These are separate from the logon codes in
        /// DomainRef, which sit in the 201 to 226 offsets of DomainBase.
        /// </summary>
        public static class AuthenticationRef
        {
            /// <summary>
            /// Base des erreurs métier
            /// </summary>
            public static readonly int AuthenticationBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106801, 100);

            /// <summary>
            /// L'état du serveur métier est incohérent avec l'état du serveur web
            /// </summary>
            public static readonly int IncoherentStateInSuccessfullAuthentication = Lanlavik.Data.BusinessErrorKinds.GetNewId(AuthenticationBase, 1);

            /// <summary>
            /// Pas de token existant pour le rafraichissement
            /// </summary>
            public static readonly int NoTokenFoundForRefresh = Lanlavik.Data.BusinessErrorKinds.GetNewId(AuthenticationBase, 2);
        }


        /// <summary>
        /// Codes for authentication through a hosted web page use offset 106901. This is the
        /// highest offset shown, so a new group of 100 would start at 107001.
        /// </summary>
        public static class WebPageHostRef
        {
            /// <summary>
            /// Base des erreurs métier
            /// </summary>
            public static readonly int WebPageHostBase = Lanlavik.Data.BusinessErrorKinds.GetNewBaseId(Lanlavik.Data.BusinessErrorKinds.FrameworkBase, 106901, 100);

            /// <summary>
            /// Authentification à partir de la page échouée
            /// </summary>
            public static readonly int AuthenticationError = Lanlavik.Data.BusinessErrorKinds.GetNewId(WebPageHostBase, 1);
        }
    }
}
