namespace Lanlavik.Data
{
    /// <summary>
    /// Clone en profondeur un objet d'un type qui ne le sait pas lui-même.
    /// </summary>
    public interface ICloneableToDeepCloneableAdapter
    {
        object Clone(object source);
    }
}
