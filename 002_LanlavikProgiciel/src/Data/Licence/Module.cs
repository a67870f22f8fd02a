namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Représente un module de licence
    /// </summary>
    public class Module : NamedValue
    {
        /// <summary>
        /// Crée une instance de Module
        /// </summary>
        public Module()
        {
        }
    }
}
