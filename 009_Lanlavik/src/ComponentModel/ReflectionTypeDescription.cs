using System;
using System.Runtime.Remoting;
using Lanlavik.ComponentModel.Internal;

namespace Lanlavik.ComponentModel
{
    /// <summary>Describes a type throw a <see cref="ObjectDescriptionBase&lt;TDescriptableObject&gt;">type description</see> so it can be loaded with reflection from a DLL</summary>
    /// <typeparam name="TDescriptableObject">The type of object to describe.</typeparam>
    public class ReflectionTypeDescription<TDescriptableObject> : ObjectDescriptionBase<TDescriptableObject> where TDescriptableObject : class
	{
		private readonly string _assemblyName;
		private readonly string _typeName;

		/// <summary>Initializes a new instance of the <see cref="ReflectionTypeDescription&lt;TDescriptableObject&gt;"/> class.</summary>
		/// <param name="scope">The scope.</param>
		/// <param name="assemblyName">Name of the assembly.</param>
		/// <param name="typeName">Name of the type.</param>
		/// <exception cref="System.ArgumentNullException">
		/// Either assemblyName or typeName is null or empty
		/// </exception>
		public ReflectionTypeDescription(ObjectScope scope, string assemblyName, string typeName)
			: base(scope)
		 {
		   // Whitespace-only names are rejected too, and both cases are reported as
		   // ArgumentNullException.
		   if (string.IsNullOrWhiteSpace(assemblyName)) throw new ArgumentNullException("assemblyName", "assemblyName can't be null or empty");
		   if (string.IsNullOrWhiteSpace(typeName)) throw new ArgumentNullException("typeName", "typeName can't be null or empty");
		
		   _assemblyName = assemblyName;
		   _typeName = typeName;
		 }

		/// <summary>Creates an instance of TDescriptableObject</summary>
		/// <returns></returns>
		protected override TDescriptableObject CreateInstance()
		{
			// The type is loaded by assembly and type name on each call, and the result arrives
			// wrapped in an ObjectHandle.
			ObjectHandle handle = Activator.CreateInstance(_assemblyName, _typeName);
			// The cast throws InvalidCastException when the loaded type is not a
			// TDescriptableObject.
			TDescriptableObject value = (TDescriptableObject)handle.Unwrap();
			return value;
		}
	}
}
