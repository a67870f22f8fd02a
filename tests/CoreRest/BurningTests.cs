using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using Lanlavik;
using Lanlavik.IO;
using Lanlavik.Runtime;
using Xunit;

namespace Backend.Tests.CoreRest
{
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
                File.WriteAllBytes(Path.Combine(dir, "sub", "b.bin"), new byte[2049]);
                var items = new Collection<object>();
                InitializerManager.Initialize(typeof(BurningManager).Assembly);
                IBurningBase burningBase = BurningBase.Current;

                burningBase.AddFile(Path.Combine(dir, "one.bak"), items);
                burningBase.AddFolder(Path.Combine(dir, "sub"), items);

                Assert.Equal(2048 + 2048 + 4096, burningBase.GetTotalMediaSize(items));

                Assert.IsType<FrameworkBurningBase>(burningBase);
                Assert.Null(BurningManager.Burning);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // The enumerator of a disc image's items is reached through the native table of IMAPI2FS:
        // Next (as RemoteNext), Skip, Reset, Clone, after the three methods of IUnknown.
        [Fact]
        public void TheImageItemsEnumeratorMethodsTakeTheirNativeSlots()
        {
            Assert.Equal(3, Marshal.GetComSlotForMethodInfo(typeof(IEnumFsiItems).GetMethod("RemoteNext")));
            Assert.Equal(4, Marshal.GetComSlotForMethodInfo(typeof(IEnumFsiItems).GetMethod("Skip")));
            Assert.Equal(6, Marshal.GetComSlotForMethodInfo(typeof(IEnumFsiItems).GetMethod("Clone")));
        }
    }
}
