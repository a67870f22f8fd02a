using System;

namespace Lanlavik.ServiceModel
{
    /// <summary>Marks an assembly holding standard (non-WCF-specific) contracts.</summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public sealed class AssemblyStandardContractsAttribute : Attribute
    {
    }

    /// <summary>Marks an assembly holding implementations of standard contracts.</summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public sealed class AssemblyStandardServicesAttribute : Attribute
    {
    }

    /// <summary>Marks an assembly holding external (third-party facing) contracts.</summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public sealed class AssemblyExternalContractsAttribute : Attribute
    {
    }
}
