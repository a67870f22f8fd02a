using Lanlavik.Data.Internal;

namespace Lanlavik.Data
{
    /// <summary>
    /// Objet portant une collection de violations métier.
    /// </summary>
    public interface IBusinessViolationProvider
    {
        /// <summary>Les violations.</summary>
        BusinessViolationCollectionBase Violations { get; }
    }
}
