using System;
using System.Diagnostics.CodeAnalysis;
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Data.HelpVideos
{
    /// <summary>
    /// Fonctions relatives aux vidéos en ligne
    /// </summary>
    public static class HelpVideosFunctions
    {

        /// <summary>
        /// Fonction représentant le droit sur l'accès aux vidéos en ligne.
        /// </summary>
        private static Lanlavik.Rights.Function _rightGlobalAccessToHelpVideosFunction;

        /// <summary>
        /// Fonction représentant le droit sur l'accès aux vidéos en ligne.
        /// </summary>
        public static Lanlavik.Rights.Function RightGlobalAccessToHelpVideosFunction
        {
            get
            {
                // Created on first access and then reused. Concurrent first calls may each create
                // an instance.
                if (_rightGlobalAccessToHelpVideosFunction == null)
                {
                    // The right's identifier is the RightGlobalAccessToHelpVideos string, so
                    // changing that field changes which right is checked.
                    _rightGlobalAccessToHelpVideosFunction = FunctionHelper.CreateFunction(RightGlobalAccessToHelpVideos, "Droit global pour l'accès aux vidéos en ligne.", RightType.Access);
                }
                return _rightGlobalAccessToHelpVideosFunction;
            }
        }

        /// <summary>
        /// Droit global sur l’accès aux vidéos en ligne.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "Uri is string because of the serialization needs"),
        SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Lanlavik.Rights.Function.#ctor(System.String,Lanlavik.Rights.RightType)", Justification = "Administration of the Function"),
        SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
        public static string RightGlobalAccessToHelpVideos = "RightGlobalAccessToHelpVideos";
    }
}
