using System;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// Assembly Contract repertory
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public sealed class AssemblyContractsAttribute : Attribute
    {
    }
}
