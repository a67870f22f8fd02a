using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe abstraite permettant d'implémenter un composant capable de gérer un zéro ou n objets
    /// d'un type donnée (ex : récupération depuis un DA, depuis requête spéciale, etc ...)
    /// </summary>
    public abstract class BusinessDataProviderBase : DescriptableObjectContextOwnerBase
    {

        /// <summary>
        /// Constructeur
        /// </summary>
        protected BusinessDataProviderBase()
            : base()
        { }

    }

    /// <summary>
    /// Déclaration d'un <see cref="BusinessDataProviderBase">BusinessDataProviderBase</see>
    /// </summary>
    /// <typeparam name="TBusinessDataProvider">Type du composant BusinessDataProviderBase</typeparam>
    public class BusinessDataProviderDescription<TBusinessDataProvider> : Lanlavik.ComponentModel.Internal.ObjectDescriptionBase<TBusinessDataProvider>
        where TBusinessDataProvider : BusinessDataProviderBase, new()

    {
        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="scope">Niveau de sharing de l'objet</param>
        public BusinessDataProviderDescription(ObjectScope scope)
            : base(scope)
        {
        }

        /// <summary>
        /// Crée l'instance du BusinessDataProvider.
        /// </summary>
        protected override TBusinessDataProvider CreateInstance()
        {
            // Relies on the new() constraint. Each call returns a new provider, and how it is
            // shared is left to the scope passed to the base class.
            return new TBusinessDataProvider();
        }
    }
}
