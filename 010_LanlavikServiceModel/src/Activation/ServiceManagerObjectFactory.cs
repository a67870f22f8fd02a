/*
 * Creates one ServiceManagerIIS on the first request and returns that same object on every later
 * call, giving all factory-built hosts one shared implementation.
 */
#region Using Directives

using System;


#endregion

namespace Lanlavik.ServiceModel.Activation
{
    internal class ServiceManagerObjectFactory
    {
        private static ServiceManagerIIS service;

        public ServiceManagerObjectFactory() : base() { }

        public static Object Createinstance()
        {
            if (service == null)
            {
                service = new ServiceManagerIIS();
            }
            return service;
        }
    }
}
