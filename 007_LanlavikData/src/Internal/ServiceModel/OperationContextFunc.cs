using System;
using System.Globalization;

namespace Lanlavik.Data.Internal.ServiceModel
{
    /// <summary>
    /// Fonctions du contexte d'opération en cours, données par l'application de services au
    /// démarrage (langue de l'appelant, valeurs du contexte). Nulles hors d'un service.
    /// </summary>
    public static class OperationContextFunc
    {
        /// <summary>Retourne la langue de l'opération en cours.</summary>
        public static Func<CultureInfo> GetCurrentLanguage { get; set; }

        /// <summary>Retourne la valeur d'une clé du contexte en cours (ex : "BDName").</summary>
        public static Func<string, string> GetValueCurrentContext { get; set; }

        /// <summary>Appelée à chaque changement de domaine du contexte client.</summary>
        public static Action<int> DomainIdChangedNative { get; set; }
    }
}
