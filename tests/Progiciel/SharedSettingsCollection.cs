using Xunit;

namespace Backend.Tests.Progiciel
{
    /// <summary>
    /// Tests that change process-wide settings (setup parameters, service parameters, registered providers) run
    /// one after the other and apart from the other collections.
    /// </summary>
    [CollectionDefinition("Progiciel shared settings", DisableParallelization = true)]
    public class SharedSettingsCollection
    {
    }
}
