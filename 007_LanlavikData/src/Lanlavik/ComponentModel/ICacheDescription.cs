namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Description d'un cache.
    /// </summary>
    public interface ICacheDescription : IObjectDescription
    {
    }
}
