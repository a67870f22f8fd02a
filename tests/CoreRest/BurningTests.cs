using System;
using System.Collections.ObjectModel;
using System.IO;
using Lanlavik;
using Lanlavik.IO;
using Lanlavik.Runtime;
using Xunit;

namespace Backend.Tests.CoreRest
{
    /// <summary>
    /// This test shares the "AppInsights" collection with MetricsTests, so the two classes do not
    /// run in parallel.
    /// </summary>
    [Collection("AppInsights")]
    public class BurningTests
    {
        // Disc burning needs Windows IMAPI2: here the burner is absent and the media list is checked.
        [Fact]
        public void ItemsToBurnAreSizedBySectorAndNoBurnerIsFoundHere()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            try
            {
                File.WriteAllBytes(Path.Combine(dir, "one.bak"), new byte[1]);
                File.WriteAllBytes(Path.Combine(dir, "sub", "a.bin"), new byte[2048]);
                // Each file is rounded up to 2048-byte sectors: 1 byte gives 2048, 2048 gives 2048
                // and 2049 gives 4096.
                File.WriteAllBytes(Path.Combine(dir, "sub", "b.bin"), new byte[2049]);
                var items = new Collection<object>();
                // The assembly must be initialized before BurningBase.Current is read.
                InitializerManager.Initialize(typeof(BurningManager).Assembly);
                IBurningBase burningBase = BurningBase.Current;

                burningBase.AddFile(Path.Combine(dir, "one.bak"), items);
                burningBase.AddFolder(Path.Combine(dir, "sub"), items);

                Assert.Equal(2048 + 2048 + 4096, burningBase.GetTotalMediaSize(items));

                Assert.IsType<FrameworkBurningBase>(burningBase);
                // No burner is found on this machine, so Burning is null.
                Assert.Null(BurningManager.Burning);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
