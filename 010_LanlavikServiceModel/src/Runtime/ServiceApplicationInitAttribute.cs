/*
 * An assembly-level attribute, allowed once per assembly and not inherited, that takes a type's
 * full name as a string and exposes it read-only.
 */
using System;

namespace Lanlavik.ServiceModel.Runtime
{
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
	public sealed class ServiceApplicationInitAttribute : Attribute
	{
		private readonly string _serviceApplicationInitBaseTypeFullName;

		public ServiceApplicationInitAttribute(string serviceApplicationInitBaseTypeFullName)
		{
			this._serviceApplicationInitBaseTypeFullName = serviceApplicationInitBaseTypeFullName;
		}

		public string ServiceApplicationInitBaseTypeFullName { get { return _serviceApplicationInitBaseTypeFullName; } }
	}
}
