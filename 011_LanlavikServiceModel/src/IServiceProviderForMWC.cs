/*
 * Tells whether the current thread owns the provider and exposes its client context.
 */
using Lanlavik.Data;
using Lanlavik.ServiceModel.Serialization;
using Microsoft.Extensions.Logging;

namespace Lanlavik.ServiceModel
{
    interface IServiceProviderForMWC
    {
		bool IsCurrentThreadOwner { get; }

        ClientContextBase ClientContext { get; }
    }
}
