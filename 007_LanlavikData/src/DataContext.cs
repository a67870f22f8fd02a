namespace Lanlavik.Data
{
    /// <summary>
    /// Contexte des données de l'application en cours.
    /// </summary>
    public static class DataContext
    {
        /// <summary>
        /// Identification de l'application en cours.
        /// </summary>
        public static class EntityApplicationIdentification
        {
            private static ApplicationIdentification _currentApplicationId = new ApplicationIdentification();

            /// <summary>L'application en cours (par défaut : pas une application cliente).</summary>
            public static ApplicationIdentification CurrentApplicationId
            {
                get { return _currentApplicationId; }
                set { _currentApplicationId = value ?? new ApplicationIdentification(); }
            }
        }
    }

    /// <summary>
    /// Identification d'une application.
    /// </summary>
    public class ApplicationIdentification
    {
        /// <summary>Vrai pour une application cliente des services.</summary>
        public bool IsClientApplication { get; set; }
    }
}
