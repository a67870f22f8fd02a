/*
 * Sends a string request for a named contract with an access token and asynchronously returns the
 * string response.
 */
using System;
using System.Threading.Tasks;

namespace Lanlavik.ServiceModel
{
    public interface ISingleChannelCaller
    {
        Task<String> Call(ServiceProvider serviceProvider, string contractFullName, string request, String accessToken);
    }
}
