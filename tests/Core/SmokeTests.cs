using Xunit;

namespace Backend.Tests.Core
{
    public class SmokeTests
    {
        [Fact]
        public void TestRunnerRuns() => Assert.True(true);
    }
}
