namespace Lanlavik.Data
{
    /// <summary>
    /// Objet dont les modifications sont enregistrables.
    /// </summary>
    public interface IUpdatableObject
    {
        /// <summary>Indique si l'objet est en cours d'ajout.</summary>
        bool IsAdding { get; }
        /// <summary>Efface les modifications en attente.</summary>
        void ClearUpdatesPending();
    }
}
