namespace Lanlavik.ServiceModel
{
    public enum SingleChannelCallParameterModifier
    {
        /// <summary>
        /// None must stay 0 because it is the default value of an unset field.
        /// </summary>
        None = 0, // Keep 0 for None cause its the default value.

        Ref = 1,

        Out = 2
    }
}
