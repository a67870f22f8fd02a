namespace Lanlavik.Data
{
    /// <summary>
    /// Entité enveloppant une valeur primitive.
    /// </summary>
    public interface IPrimitiveEntity
    {
    }
}
