namespace Lanlavik.Data
{
    /// <summary>
    /// Objet qui sait se cloner en profondeur.
    /// </summary>
    public interface IDeepCloneable
    {
        object Clone();
    }
}
