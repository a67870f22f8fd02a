/*
 * Attribute that keeps the type passed to its constructor and, when Initialize is called for an
 * assembly, hands that type to BusinessErrorKinds.EnsureTypeIsLoaded.
 */
using System;
using System.Reflection;
using Lanlavik.Runtime;

namespace Lanlavik.Data
{
    public sealed class InitializerBusinessErrorKindsAttribute : InitializerAttribute
    {
        private readonly Type _type;

        #region InitializerAttribute Members

        public override void Initialize(Assembly assembly)
        {
            // The stored type, not the assembly argument, decides what is loaded.
            BusinessErrorKinds.EnsureTypeIsLoaded(_type);
        }
        #endregion
        #region Constructeur
        public InitializerBusinessErrorKindsAttribute(Type type)
        {
            _type = type;
        }
        #endregion
    }
}
