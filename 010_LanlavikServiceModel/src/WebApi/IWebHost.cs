using System;

namespace Lanlavik.ServiceModel.WebApi
{
    /// <summary>A Web API server started in its own application domain.</summary>
    public interface IWebHost
    {
        string GetServerUrl();

        IDisposable Start();
    }
}
