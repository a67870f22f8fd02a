using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data
{
    /// <summary>
    /// Determine the "hash code" of a query.
    /// </summary>
    /// <typeparam name="TQuery">The type of Query.</typeparam>
    /// <param name="query">The query.</param>
    /// <returns>the "hash code" of the Query</returns>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public delegate int QueryGetHashCodeDelegate<TQuery>(TQuery query);
}
