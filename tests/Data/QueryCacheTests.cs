/*
 * Creates a query cache from a new application-scope description and checks that it holds no
 * contents before any query runs.
 */
using Lanlavik.ComponentModel.Internal;
using Lanlavik.Data;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// QueryCache: the cache of a query business data provider.
    /// </summary>
    public class QueryCacheTests
    {
        public class Country
        {
            [Key]
            public int Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void TheContentsAreThoseOfTheEntitiesCache()
        {
            var description = new QueryCacheDescription<int, Country, string>(Lanlavik.ComponentModel.ObjectScope.Application);
            QueryCache<int, Country, string> cache = ObjectDescriptionHelper.InstanceFor(description, null);

            // Nothing has been loaded into the cache yet, so its contents are empty.
            Assert.Empty(cache.Contents);
        }
    }
}
