using System.Diagnostics.CodeAnalysis;
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Data.Messaging
{
    /// <summary>
    /// Représente la hiérarchie des fonctions rights de la gestion de la messagerie dans IW
    /// </summary>
    public static class MessageFunctions
    {
        #region Constantes
        /// <summary>
        /// Constante permettant de vérifier si l'utilisateur a les droits pour créer un compte de messagerie
        /// </summary>
        public const string RightCreateAccount = "RightCreateAccount";

        /// <summary>
        /// Libellé associé à la fonction
        /// </summary>
        private const string RightCreateAccountLabel = "Création d'un compte de messagerie";

        /// <summary>
        /// Constante permettant de vérifier si l'utilisateur a les droits pour éditer un nouveau message
        /// </summary>
        public const string RightEditMessage = "RightEditMessage";

        /// <summary>
        /// Libellé associé à la fonction
        /// </summary>
        private const string RightEditMessageLabel = "Edition d'un nouveau message";
        #endregion

        #region variables privées
        /// <summary>
        /// Created on first access and then cached; the lazy initialization has no lock, so two
        /// threads can each create one.
        /// </summary>
        private static Function _createAccountFunction;
        private static Function _editMessageFunction;
        #endregion

        #region propriétés
        /// <summary>
        /// Fonction permettant de créer un compte de messagerie
        /// </summary>
        public static Function CreateAccountFunction
        {
            get
            {
                // Domain-scoped right, built from its constant name and its label.
                return _createAccountFunction ?? (_createAccountFunction = FunctionHelper.CreateFunction(RightCreateAccount, RightCreateAccountLabel, RightType.Domain));
            }
        }

        /// <summary>
        /// Fonction permettant d'éditer un nouveau message
        /// </summary>
        public static Function EditMessageFunction
        {
            get
            {
                return _editMessageFunction ?? (_editMessageFunction = FunctionHelper.CreateFunction(RightEditMessage, RightEditMessageLabel, RightType.Domain));
            }
        }
        #endregion
    }
}
