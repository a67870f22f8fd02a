/*
 * Registers a fallback with the object provider extension that resolves any requested service type
 * through ServiceProvider.Instance. Each request builds the generic GetService method for that
 * type by reflection and invokes it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using Lanlavik.ComponentModel;

namespace Lanlavik.ServiceModel.ComponentModel
{
    public static class ObjectProviderHelper
    {
        private static MethodInfo _getServiceMethodInfo;

        public static void AddDefaultServiceProvider()
        {
            IObjectProviderExtension.AddServiceProvider(DefaultServiceProvider);
        }

        internal static void DefaultServiceProvider(object sender, InjectedServiceRepositoryGetServiceEventArgs e)
        {
            e.ConcreteService = GetServiceFromDefaultServiceProvider(e.ServiceType);
        }

        internal static object GetServiceFromDefaultServiceProvider(Type serviceType)
        {
            // The MethodInfo is looked up once and reused, and only the generic instantiation is
            // made on each call.
            if (_getServiceMethodInfo == null)
            {
                _getServiceMethodInfo = typeof(ServiceProvider).GetMethod(nameof(ServiceProvider.GetService));
            }

            MethodInfo getServiceGenericMethodInfo = _getServiceMethodInfo.MakeGenericMethod(serviceType);

            // No arguments are passed, so the GetService method that was found must take none.
            return getServiceGenericMethodInfo.Invoke(ServiceProvider.Instance, null);
        }
    }
}
