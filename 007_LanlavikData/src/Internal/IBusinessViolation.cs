using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Internal
{
    /// <summary>
    /// Objet réclamation avec une capacité d'affichage.
    /// </summary>
    public interface IBusinessViolation
    {
        /// <summary>
        /// Methode interne utilisée pour ajuster la façon d'affichage des erreurs.
        /// </summary>
        void SetUIViolationRender(ShowTypes showType);
    }
}
