namespace Lanlavik.Data
{
    /// <summary>
    /// Valeur qui se présente par son adaptateur.
    /// </summary>
    public interface IObjectWithAdapter
    {
        object GetAdapter();
    }
}
