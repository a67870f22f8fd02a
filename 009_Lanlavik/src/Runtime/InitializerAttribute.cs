using System;
using System.Reflection;

namespace Lanlavik.Runtime
{
    /// <summary>
    /// An assembly attribute run once when the assembly is initialized (InitializerManager).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public abstract class InitializerAttribute : Attribute
    {
        public abstract void Initialize(Assembly assembly);
    }
}
