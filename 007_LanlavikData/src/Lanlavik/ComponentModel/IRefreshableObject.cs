namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Objet dont le contenu peut être relu.
    /// </summary>
    public interface IRefreshableObject
    {
        void Refresh();
    }
}
