using System.ComponentModel;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Liste liable qui sait aussi chercher de façon incrémentale (sur le début de la clé).
    /// </summary>
    public interface IBindingList : System.ComponentModel.IBindingList
    {
        /// <summary>Indique si la recherche incrémentale est possible.</summary>
        bool SupportsIncrementalSearching { get; }
        /// <summary>Retourne l'index de la première ligne dont la propriété commence par la clé.</summary>
        int FindIncremental(PropertyDescriptor property, object key);
    }
}
