namespace Lanlavik.Data
{
    /// <summary>
    /// Objet qui donne au <see cref="BusinessResult"/> l'entité à laquelle rattacher ses violations.
    /// </summary>
    public interface IBusinessResultEntitySource
    {
        /// <summary>Retourne l'entité sous-jacente.</summary>
        object GetEntity();
        /// <summary>Indique si l'objet est le nœud racine.</summary>
        bool IsRootNode { get; }
    }
}
