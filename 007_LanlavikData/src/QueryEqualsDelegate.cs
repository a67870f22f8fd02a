using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data
{
    /// <summary>
    /// Compare two queries.
    /// </summary>
    /// <typeparam name="TQuery">Type of queries</typeparam>
    /// <param name="queryA">first query</param>
    /// <param name="queryB">second query</param>
    /// <returns>The two queries represent the smae query.</returns>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public delegate bool QueryEqualsDelegate<TQuery>(TQuery queryA, TQuery queryB);
}
