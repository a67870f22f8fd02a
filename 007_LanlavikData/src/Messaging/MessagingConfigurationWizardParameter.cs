namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Parametres passes a l'assitant de configuration des comptes de messagerie.
    /// </summary>
    public class MessagingConfigurationWizardParameter
    {
        /// <summary>
        /// Gets or sets les parametres de commmunication du compte qui va etre configure.
        /// Si ce parametre est renseigne, l'assistant a besoin de savoir qu'il doit utiliser
        /// un compte de messagerie existant
        /// </summary>
        public MessagingParameter MessagingParameter { get; set; }

        /// <summary>
        /// Gets or sets le type de compte que l'utilisateur peut choisir ou non en fonction du wizard defini.
        /// </summary>
        public AccountType? WizardAccountTypeContext { get; set; }
    }
}
