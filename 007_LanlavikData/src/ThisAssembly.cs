/*
 * Holds the assembly version strings as constants; the private constructor prevents creating
 * instances.
 */
using System.Reflection;

internal sealed class ThisAssembly
{
    internal const string AssemblyVersion = "10.10.0.0";
    internal const string AssemblyFileVersion = "10.10.0.0";
    internal const string AssemblyInformationalVersion = "10.10.0.0";

    private ThisAssembly() { }
}
