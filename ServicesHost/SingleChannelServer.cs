using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Lanlavik.ServiceModel.Serialization;
using Lanlavik.ServiceModel.SingleChannel;
using Newtonsoft.Json;

namespace Lanlavik.ServicesHost
{
    /// <summary>
    /// The server side of single-channel calls: serves "&lt;address of a deployment group&gt;_WebCore/api/singleChannel",
    /// where HttpSingleChannelCaller posts a request (a JSON string) with its bearer token, and answers with what
    /// SingleChannelCallResolver returns for it (the services are resolved from this host's deployment).
    /// </summary>
    internal sealed class SingleChannelServer : IDisposable
    {
        private const string BearerScheme = "Bearer ";
        private readonly HttpListener _listener = new HttpListener();
        private readonly SingleChannelSerializerWithDataContractsSerializer _serializer = new SingleChannelSerializerWithDataContractsSerializer();

        public SingleChannelServer()
        {
            // The addresses that HttpSingleChannelCaller builds for this host's deployment groups.
            var addresses = ConfigurationDeployment.Instance.ServerDeploymentCollection
                .SelectMany(server => server.DeploymentGroupCollection.Values)
                .Select(deploymentGroup => !string.IsNullOrEmpty(deploymentGroup.Address) ? deploymentGroup.Address
                    : "http://" + deploymentGroup.MachineAddress + "/" + deploymentGroup.ApplicationName + (string.IsNullOrEmpty(deploymentGroup.Version) ? "" : "_" + deploymentGroup.Version))
                .Distinct(StringComparer.OrdinalIgnoreCase);
            foreach (var address in addresses.Select(address => new Uri(address)))
            {
                // On the port's wildcard address, which Mono's WCF listener holds (one on the host's own
                // address would find the port taken).
                _listener.Prefixes.Add(address.Scheme + "://+:" + address.Port + address.AbsolutePath.TrimEnd('/') + "_WebCore/api/singleChannel/");
            }

            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult asyncResult)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(asyncResult);
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            _listener.BeginGetContext(OnRequest, null);
            try
            {
                string request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    request = (string)JsonConvert.DeserializeObject(reader.ReadToEnd());
                }

                string authorization = context.Request.Headers["Authorization"];
                string accessToken = authorization != null && authorization.StartsWith(BearerScheme, StringComparison.OrdinalIgnoreCase)
                    ? authorization.Substring(BearerScheme.Length) : null;
                string response = SingleChannelCallResolver.Resolve(request, _serializer, ServiceResolver.Instance, null, null, accessToken);

                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Trace.Write(e, "SingleChannelServer");
                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
