namespace Lanlavik.ServiceModel
{
    public enum SingleChannelCallParameterModifier
    {
        /// <summary>
        /// None must stay 0 because it is the default value of an unset field.
        /// </summary>
        None = 0, // Keep 0 for None cause its the default value.

        // Other names of None used by the proxy generator and the resolver.
        In = None,

        Normal = None,

        Ref = 1,

        Out = 2
    }
}
