using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using Lanlavik.Data;
using Lanlavik.IO;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Classe permettant de fournir d'obtenir des licences ainsi que
    /// des informations associées
    /// </summary>
    public static class PurchasedLicenceProvider
    {
        /// <summary>
        /// Récupère un balise de clef de licence avec des informations mutables
        /// </summary>
        /// <param name="licenceId">Identifiant de la licence contenant les information sup requises</param>
        /// <param name="connectDirectly">A true, exécution directement la méthode de callback <paramref name="getExternalPurchasedLicenceDirectly"/> s'il y en a une</param>
        /// <param name="getExternalPurchasedLicenceDirectly">Méthode de récupération directe des informations supplémentaires</param>
        /// <param name="getExternalPurchasedLicence">Méthode de récupérations des informations supplémentaires gérées par Data server</param>
        public static Stream GetPurchasedLicence(string licenceId, bool connectDirectly,
                GetExternalPurchasedLicence getExternalPurchasedLicenceDirectly,
                GetExternalPurchasedLicence getExternalPurchasedLicence, out BusinessResult br)
        {
            Stream resultStream;
            BusinessResult innerBr = new BusinessResult();
            // The direct callback is used only when connectDirectly is set and the callback
            // exists; otherwise the data server callback is used. With neither callback, the
            // stream is null.
            if (connectDirectly && getExternalPurchasedLicenceDirectly != null)
                resultStream = getExternalPurchasedLicenceDirectly(licenceId, out innerBr);
            else if (getExternalPurchasedLicence != null)
                resultStream = getExternalPurchasedLicence(licenceId, out innerBr);
            else
                resultStream = null;

            // br is always a new result that receives the callback's messages, so the caller never
            // holds the callback's own instance.
            br = new BusinessResult();
            br.Merge(innerBr);
            return resultStream;
        }

		/// <summary>
		/// Obtient des informations sur le nombre de machine ayant été activée et si restent encore des machines
		/// Si on passe en mode tolérance sur la machine m, il faut utiliser cette méthode pour
		/// avoir la date de fin de tolérance et le nombre de machines activées avant cette demande pour
		/// permettre un traitement à part sur cette machine
		/// </summary>
		/// <param name="idLicence">Identifiant de la licence contenant les information sup requises</param>
		/// <param name="machineHash">Hash de la machine</param>
		/// <param name="connectDirectly">A true, exécution directement la méthode de callback <paramref name="checkExternalRemainingActivableMachineDirectlyFunction"/> s'il y en a une</param>
		/// <param name="checkExternalRemainingActivableMachineDirectlyFunction">Fonction de callback d'appel directe de la méthode pour envoyer les données au serveur</param>
		/// <param name="checkExternalRemainingActivableMachineFunction">Fonction de callback d'appel de la méthode pour envoyer les données au serveur via le data server</param>
		/// <param name="activationOnNewMachine">En retour, précise si cette activation est une activation sur une nouvelle machine.
		/// Dans le cas contraire, c'est une réactivation</param>
		/// <param name="willUseTolerance">En retour, précise s'il il reste des jours de tolérance dans le cas où le nombre maximum de machines a été atteint.</param>
		/// <param name="numberOfPreviousActivations">En retour, précise le nombre d'activation déjà effectué avant que cette activation ne soit demandée</param>
		/// <param name="br">En retour, contient les messages résultants du traitement</param>
		/// <returns>En retour, le nombre de machines restantes activables</returns>
		public static bool CheckExternalRemainingActivableMachine(string idLicence, byte[] machineHash, bool connectDirectly,
				CheckExternalRemainingActivableMachine checkExternalRemainingActivableMachineDirectlyFunction,
				CheckExternalRemainingActivableMachine checkExternalRemainingActivableMachineFunction,
				out bool activationOnNewMachine, out bool willUseTolerance, out int numberOfPreviousActivations, out BusinessResult br)
		{
			// Uses the same callback choice as the other methods, but the callback's br and
			// outputs reach the caller unchanged.
			if (connectDirectly && checkExternalRemainingActivableMachineDirectlyFunction != null)
				return checkExternalRemainingActivableMachineDirectlyFunction(idLicence, machineHash,
					out activationOnNewMachine, out willUseTolerance, out numberOfPreviousActivations, out br);
			else if (checkExternalRemainingActivableMachineFunction != null)
				return checkExternalRemainingActivableMachineFunction(idLicence, machineHash,
					out activationOnNewMachine, out willUseTolerance, out numberOfPreviousActivations, out br);
			else
			{
				// With no callback, the result is no activable machine, no tolerance and zero
				// previous activations, with a new BusinessResult.
				br = new BusinessResult();
				activationOnNewMachine = false;
				willUseTolerance = false;
				numberOfPreviousActivations = 0;
				return false;
			}
		}

        /// <summary>
        /// Permet d'obtenir une clef d'activation de la licence à partir de la clef d'installation
        /// </summary>
        /// <param name="installKey">Clef d'installation</param>
        /// <param name="connectDirectly">A true, exécution directement la méthode de callback <paramref name="getExternalActivationKeyDirectly"/> s'il y en a une</param>
        /// <param name="getExternalActivationKeyDirectly">Fonction de callback d'appel directe de la méthode</param>
        /// <param name="getExternalActivationKey">Fonction de callback d'appel de la méthode</param>
        /// <param name="licenceStream">En retour, la licence demandée</param>
        /// <param name="br">Résultat du traitement</param>
        /// <returns>Clef d'activation de la licence</returns>
        public static byte[] GetActivationKey(byte[] installKey,
            bool connectDirectly,
            GetExternalActivationKey getExternalActivationKeyDirectly,
            GetExternalActivationKey getExternalActivationKey,
            out Stream licenceStream,
            out BusinessResult br)
        {
            BusinessResult innerBr = new BusinessResult();
            byte[] result;
            if (connectDirectly && getExternalActivationKeyDirectly != null)
                result = getExternalActivationKeyDirectly(installKey, out licenceStream, out innerBr);
            else if (getExternalActivationKey != null)
                result = getExternalActivationKey(installKey, out licenceStream, out innerBr);
            else
            {
                // licenceStream must be set on every path. Null here means no licence was
                // returned.
                licenceStream = null;
                result = null;
            }

            br = new BusinessResult();
            br.Merge(innerBr);
            return result;
        }

        /// <summary>
        /// Retourne la liste des identifiants des licences des partenaires du fournisseur passé en paramètre
        /// </summary>
        /// <param name="providerClientId">Identifiant du client fournisseur</param>
        /// <param name="applicationName">Application concernée (la méthode appelante a normalement récupérer la 1ère application contenu dans la licence / base)</param>
        /// <param name="domainId">Domaine concerné (la méthode appelante a normalement récupérer les informations dans la licence)</param>
        /// <param name="connectDirectly">A true, exécution directement la méthode de callback <paramref name="getExternalProviderPartnersLicencesDirectlyMethod"/> s'il y en a une</param>
        /// <param name="getExternalProviderPartnersLicencesDirectlyMethod">Fonction de callback d'appel directe de la méthode</param>
        /// <param name="getExternalProviderPartnersLicencesMethod">Fonction de callback d'appel de la méthode</param>
        /// <param name="maxLicencesPerCall">En retour, renvoie le nombre max de licences par appel accepté par le serveur</param>
        /// <param name="br">En retour, le résultat du traitement</param>
        /// <returns></returns>
        public static Collection<int> GetProviderPartnersLicences(string providerClientId, string applicationName,
            int domainId,bool connectDirectly,
            GetExternalProviderPartnersLicences getExternalProviderPartnersLicencesDirectlyMethod,
            GetExternalProviderPartnersLicences getExternalProviderPartnersLicencesMethod,
            out int maxLicencesPerCall, out BusinessResult br)
        {
            Collection<int> result;
            BusinessResult innerBr = new BusinessResult();
            if (connectDirectly && getExternalProviderPartnersLicencesDirectlyMethod != null)
            {
                result = getExternalProviderPartnersLicencesDirectlyMethod(providerClientId, applicationName, domainId,
                    out maxLicencesPerCall, out innerBr);
                // Unlike GetPurchasedLicence, br here is the callback's own instance, not a merged
                // copy.
                br = innerBr;
            }
            else if (getExternalProviderPartnersLicencesMethod != null)
            {
                result = getExternalProviderPartnersLicencesMethod(providerClientId, applicationName, domainId,
                    out maxLicencesPerCall, out innerBr);
                br = innerBr;
            }
            else
            {
                br = innerBr;
                maxLicencesPerCall = 0;
                // A null result, rather than an empty collection, tells the caller no callback was
                // available. maxLicencesPerCall is then 0.
                return null;
            }
            return result;
        }

        /// <summary>
        /// Récupère les balises des licences des partenaires dont les IDs sont passés en paramètres
        /// </summary>
        /// <param name="licenceIds">Collection des IDs des licences à recevoir</param>
        /// <param name="connectDirectly">A true, exécution directement la méthode de callback <paramref name="getExternalLicencesDirectlyMethod"/> s'il y en a une</param>
        /// <param name="getExternalLicencesDirectlyMethod">Fonction de callback d'appel directe de la méthode</param>
        /// <param name="getExternalLicencesMethod">Fonction de callback d'appel de la méthode</param>
        /// <param name="br">En retour, contient le résultat du traitement</param>
        /// <returns>En retour, le flux de données contenant les balises demandées</returns>
        public static Stream GetLicences(Collection<int> licenceIds, bool connectDirectly,
            GetExternalLicences getExternalLicencesDirectlyMethod,
            GetExternalLicences getExternalLicencesMethod, out BusinessResult br)
        {
            Stream resultStream;
            BusinessResult innerBr = new BusinessResult();
            if (connectDirectly && getExternalLicencesDirectlyMethod != null)
                resultStream = getExternalLicencesDirectlyMethod(licenceIds, out innerBr);
            else if (getExternalLicencesMethod != null)
                resultStream = getExternalLicencesMethod(licenceIds, out innerBr);
            else
            {
                br = innerBr;
                return null;
            }

            br = innerBr;

            // The remote stream is copied into memory and rewound, so the caller always gets a
            // seekable stream at position 0, whatever the source type.
            MemoryStream result = new MemoryStream();
            StreamHelper.CopyStream(resultStream, result);
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

		/// <summary>
		/// Indique si le client est en redzone
		/// </summary>
		/// <param name="clientId">Identifiant du client</param>
		/// <param name="connectDirectly">A true, la méthode passée en paramètre est directement appelée dans la méthode</param>
		/// <param name="isClientInRedZoneExternalDirectly">Méthode proxy pour appeler le service directement</param>
		/// <param name="isClientInRedZoneExternal">Méthode proxy pour appeler le service externe</param>
		/// <param name="br">
        /// En retour, contient le résultat de l'appel : <see cref="BusinessResult.Authorized"/>, par exemple <br />
        /// description de l'anomalie / les informations liées à la redzone si c'est le cas</param>        
		/// <returns>En retour, si le client est en redzone</returns>
		public static bool IsClientInRedZone(string clientId, bool connectDirectly, IsClientInRedZoneExternal isClientInRedZoneExternalDirectly,
			IsClientInRedZoneExternal isClientInRedZoneExternal, out BusinessResult br)
		{
            BusinessResult _innerBr = new BusinessResult();
            // Starts at true, and the path with no callback also returns true, so without a
            // service the client counts as in the red zone. Only an exception from a callback
            // gives false.
            bool _isClientInRedZone = true;
            try
            {
                if (connectDirectly && isClientInRedZoneExternalDirectly != null)
                    _isClientInRedZone = isClientInRedZoneExternalDirectly(clientId, out _innerBr);
                else if (isClientInRedZoneExternal != null)
                    _isClientInRedZone = isClientInRedZoneExternal(clientId, out _innerBr);
                else
                {
                	br = _innerBr;
                	return true;
                }
            }
            catch (Exception ex)
            {
                //Message d'erreur dans la trace
                Trace.WriteLine(ex.Message);
                //En cas d'erreur on considère que le client est en blue zone 
				br = _innerBr;
				// br holds the initial result, or whatever the callback had already assigned to
				// its out argument before it threw.
				return false;
            }
    		br = _innerBr;
    		return _isClientInRedZone;
		}
    }
}
