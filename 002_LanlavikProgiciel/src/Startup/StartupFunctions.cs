/*
 * Declares startup-related right codes and exposes each as a Function built through
 * FunctionHelper.CreateFunction with RightType.HAccessByRoles and an inline French label. Codes
 * equal their field names through nameof. The transversal-entry and logoff Functions are internal,
 * visible only within this assembly, while the new-domain and change-password Functions are
 * public. Each property creates its Function on first read and returns the cached instance
 * afterwards.
 */
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Startup
{
    public static class StartupFunctions
    {
        /// <summary>
        /// These codes are static fields read as the first argument to CreateFunction when each
        /// Function is first built.
        /// </summary>
        public static string RightCreateNewDomain = nameof(RightCreateNewDomain);

        public static string RightTransversalApplicationEntry = nameof(RightTransversalApplicationEntry);

        public static string RightShowLogoff = nameof(RightShowLogoff);

        public static string RightChangePassword = nameof(RightChangePassword);

        private static Function _rightTransversalApplicationEntryFunction;
        internal static Function RightTransversalApplicationEntryFunction
        {
            get
            {
                // Built only while the field is null, so the code and label in effect at first
                // read are the ones kept.
                if (_rightTransversalApplicationEntryFunction == null)
                {
                    _rightTransversalApplicationEntryFunction = FunctionHelper.CreateFunction(RightTransversalApplicationEntry, "fonctionnalités spécifiques à l'entrée dans l'application transversale", RightType.HAccessByRoles);
                }
                return _rightTransversalApplicationEntryFunction;
            }
        }

        private static Function _rightShowLogoffFunction;
        internal static Function RightShowLogoffFunction
        {
            get
            {
                if (_rightShowLogoffFunction == null)
                {
                    _rightShowLogoffFunction = FunctionHelper.CreateFunction(RightShowLogoff, "Afficher la fonctionnalité de déconnexion", RightType.HAccessByRoles);
                }
                return _rightShowLogoffFunction;
            }
        }

        private static Function _rightCreateNewDomainFunction;
        public static Function RightCreateNewDomainFunction
        {
            get
            {
                if (_rightCreateNewDomainFunction == null)
                {
                    // Public, unlike the two properties above, so code outside this assembly can
                    // reach the new-domain right.
                    _rightCreateNewDomainFunction = FunctionHelper.CreateFunction(RightCreateNewDomain, "Création d'un nouveau domaine", RightType.HAccessByRoles);
                }
                return _rightCreateNewDomainFunction;
            }
        }

        private static Function _rightChangePasswordFunction;
        public static Function RightChangePasswordFunction
        {
            get
            {
                if (_rightChangePasswordFunction == null)
                {
                    // Same caching pattern for the change-password right, with its label inline.
                    _rightChangePasswordFunction = FunctionHelper.CreateFunction(RightChangePassword, "Changement de mot de passe", RightType.HAccessByRoles);
                }
                return _rightChangePasswordFunction;
            }
        }
    }
}
