namespace Lanlavik.Data
{
    /// <summary>
    /// Objet validé en fin d'édition.
    /// </summary>
    public interface IValidatableObject
    {
        /// <summary>Message d'avertissement de la dernière fin d'édition.</summary>
        string EndEditWarningMessage { get; }
    }
}
