/*
 * Checks two caches of Country entities, both built through ObjectDescriptionHelper.InstanceFor.
 * CountryProvider is a fully cached provider whose LoadEntities counts its calls in Loads. That
 * shows one load shared by key lookup and full listing, and a second load after ClearCache. The
 * asynchronous cache gets a loader that blocks on an event, so its state can be seen as Partial
 * before the load ends and Complete after.
 */
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Lanlavik.ComponentModel.Internal;
using Lanlavik.Data;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// A fully cached business data provider, loaded once per application scope.
    /// </summary>
    public class CacheTests
    {
        public class Country
        {
            [Key]
            public int Id { get; set; }
            public string Name { get; set; }
        }

        public class CountryProvider : FullCachedBusinessDataProviderBase<CountryProvider, int, Country>
        {
            /// <summary>
            /// Static, so it counts loads across every provider instance; only one test reads it.
            /// </summary>
            internal static int Loads;
            /// <summary>
            /// One static description: InstanceFor keys on it, and a second call returns the same
            /// provider.
            /// </summary>
            private static readonly CacheDescription<int, Country> _cache = new CacheDescription<int, Country>(Lanlavik.ComponentModel.ObjectScope.Application);

            protected override CacheDescription<int, Country> GetCacheDescription()
            {
                return _cache;
            }

            protected override BusinessResult<IEnumerable<Country>> LoadEntities()
            {
                Loads++;
                return new BusinessResult<IEnumerable<Country>> { Value = new[] { new Country { Id = 1, Name = "France" }, new Country { Id = 2, Name = "Spain" } } };
            }
        }

        [Fact]
        public void EntitiesAreLoadedOnceAndServedFromTheCacheUntilCleared()
        {
            CountryProvider provider = ObjectDescriptionHelper.InstanceFor(CountryProvider.Description, null);
            Assert.Same(provider, ObjectDescriptionHelper.InstanceFor(CountryProvider.Description, null));

            Assert.Equal("Spain", provider.KeyToEntity(2).Value.Name);
            Assert.Equal(2, provider.GetEntities().Value.Count());
            Assert.Equal(1, CountryProvider.Loads);

            provider.ClearCache();
            // After clearing, the next lookup reloads both countries, and an unknown key gives a
            // null Value rather than a failure.
            Assert.Null(provider.KeyToEntity(3).Value);
            Assert.Equal(2, CountryProvider.Loads);
        }

        [Fact]
        public void AnAsynchronousCacheIsFilledOnAWorkerAndServedOnceComplete()
        {
            int calls = 0;
            var loaded = new ManualResetEventSlim();
            var description = new AsyncFullCacheDescription<int, Country>(Lanlavik.ComponentModel.ObjectScope.Application, e =>
            {
                Interlocked.Increment(ref calls);
                // The loader waits for the test's signal for at most 5000 ms, so PreloadAsync
                // returns while the cache is still Partial.
                loaded.Wait(5000);
                return new BusinessResult<List<Country>> { Value = new List<Country> { new Country { Id = 7, Name = "Italy" } } };
            });
            AsyncFullCache<int, Country> cache = ObjectDescriptionHelper.InstanceFor(description, null);

            cache.PreloadAsync();
            Assert.Equal(Lanlavik.ComponentModel.AsyncCacheState.Partial, cache.State);
            loaded.Set();
            // The lookup is expected to see Italy once the signal is given, and calls stays 1, so
            // the lookup uses the preload instead of loading again.
            Assert.Equal("Italy", cache.TryGetByTechnicalKey(7).Value.Name);
            Assert.Equal(Lanlavik.ComponentModel.AsyncCacheState.Complete, cache.State);
            Assert.Single(cache.Values.Value);
            Assert.Equal(1, calls);
        }
    }
}
