namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// The pieces of information on the user's environment that the pickers of UserEnvironmentInformationPicker
    /// collect; each value is a key of the collected dictionary.
    /// </summary>
    public enum UserEnvironmentInformation
    {
        MachineName,
        UserName,
        OSVersion,
        Culture,
    }
}
