using System.Collections;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Cache d'entités, enregistré auprès du gestionnaire de caches pour pouvoir être vidé.
    /// </summary>
    public interface ICache
    {
        /// <summary>Copie du contenu du cache.</summary>
        IEnumerable Contents { get; }
        /// <summary>Description qui a créé le cache.</summary>
        IObjectDescription AssociatedDescription { get; }
        /// <summary>Vide le cache.</summary>
        void Clear();
    }
}
