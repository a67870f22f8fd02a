// Stand-in for the Application Directory (the server behind the contract
// Lanlavik.ServiceModel.ApplicationDirectory.IApplicationDirectoryServiceV1), which is not in the tree.
// It answers on loopback and keeps in memory the service host applications that register with it;
// the look-ups and the cartography are answered from them. The Web API's endpoint registrations
// (a JSON POST on "WebApi/webapihost") are taken over HTTP on the next port (Mono's WCF host holds
// its own port) and listed in the cartography beside the hosts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Lanlavik.Data;
using Lanlavik.ServiceModel.ApplicationDirectory;
using Lanlavik.ServiceModel.Cartography;
using Lanlavik.ServiceModel.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.ApplicationDirectory
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
    public sealed class ApplicationDirectory : IApplicationDirectoryServiceV1, IDisposable
    {
        private readonly List<ServiceHostApplicationInfosV1> _hosts = new List<ServiceHostApplicationInfosV1>();
        private readonly Dictionary<string, ServiceHostApplicationInfosV1> _webApiHosts = new Dictionary<string, ServiceHostApplicationInfosV1>();
        private readonly ServiceHost _host;
        private readonly HttpListener _webApi = new HttpListener();

        private ApplicationDirectory(Uri address)
        {
            WebApiBaseAddress = new UriBuilder(address.Scheme, address.Host, address.Port + 1).Uri;
            _host = new ServiceHost(this, address);
            _host.AddServiceEndpoint(typeof(IApplicationDirectoryServiceV1), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, string.Empty);
        }

        /// <summary>The Web API's ApplicationDirectoryBaseAddress: its registrations go to WebApi/webapihost under it.</summary>
        public Uri WebApiBaseAddress { get; }

        /// <summary>
        /// Serves the directory at address (http://127.0.0.1:port/path/), and the Web API's
        /// registrations at http://127.0.0.1:port+1/WebApi/webapihost.
        /// </summary>
        public static ApplicationDirectory Start(Uri address)
        {
            var directory = new ApplicationDirectory(address);
            directory._host.Open();
            directory._webApi.Prefixes.Add(new Uri(directory.WebApiBaseAddress, "WebApi/").AbsoluteUri);
            directory._webApi.Start();
            new Thread(directory.ServeWebApiRegistrations) { IsBackground = true }.Start();
            return directory;
        }

        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("ApplicationDirectory <address, e.g. http://127.0.0.1:8739/ApplicationDirectory/>");
                return;
            }
            using (ApplicationDirectory directory = Start(new Uri(args[0])))
            {
                Console.WriteLine("Application directory on " + args[0] + ", Web API registrations on " + directory.WebApiBaseAddress + "WebApi/webapihost. Enter stops it.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            _webApi.Close();
            _host.Close();
        }

        /// <summary>A host registered again (after a restart) replaces its former registration.</summary>
        public SimpleBusinessResult<bool> RegisterServiceHostApplication(ServiceHostApplicationInfosV1 infos)
        {
            lock (_hosts)
            {
                bool known = _hosts.RemoveAll(host => IsSameHost(host, infos)) > 0;
                _hosts.Add(infos);
                Console.WriteLine("Registered " + Describe(infos));
                return new SimpleBusinessResult<bool> { Value = !known };
            }
        }

        public SimpleBusinessResult<bool> UnregisterServiceHostApplication(ServiceHostApplicationInfosV1 infos)
        {
            lock (_hosts)
            {
                bool known = _hosts.RemoveAll(host => IsSameHost(host, infos)) > 0;
                Console.WriteLine((known ? "Unregistered " : "Not registered ") + Describe(infos));
                return new SimpleBusinessResult<bool> { Value = known };
            }
        }

        public SimpleBusinessResult<Collection<ServiceHostApplicationInfosV1>> GetRegisteredServiceHostApplications(string applicationName)
        {
            return new SimpleBusinessResult<Collection<ServiceHostApplicationInfosV1>> { Value = new Collection<ServiceHostApplicationInfosV1>(Hosts(applicationName, false)) };
        }

        /// <summary>The hosts of the application that run on this machine.</summary>
        public SimpleBusinessResult<Collection<ServiceHostApplicationInfosV1>> GetRegisteredLocalServiceHostApplications(string applicationName)
        {
            return new SimpleBusinessResult<Collection<ServiceHostApplicationInfosV1>> { Value = new Collection<ServiceHostApplicationInfosV1>(Hosts(applicationName, true)) };
        }

        public SimpleBusinessResult<ExternalServicesCartographyV1> GetFullCartography()
        {
            return new SimpleBusinessResult<ExternalServicesCartographyV1> { Value = Cartography(false) };
        }

        /// <summary>The cartography of the hosts and Web APIs that run on this machine.</summary>
        public SimpleBusinessResult<ExternalServicesCartographyV1> GetLocalCartography()
        {
            return new SimpleBusinessResult<ExternalServicesCartographyV1> { Value = Cartography(true) };
        }

        private List<ServiceHostApplicationInfosV1> Hosts(string applicationName, bool localOnly)
        {
            lock (_hosts)
            {
                return _hosts.Where(host => string.Equals(host.ApplicationName, applicationName, StringComparison.OrdinalIgnoreCase) && (!localOnly || IsLocal(host))).ToList();
            }
        }

        private ExternalServicesCartographyV1 Cartography(bool localOnly)
        {
            var cartography = new ExternalServicesCartographyV1();
            lock (_hosts)
            {
                foreach (ServiceHostApplicationInfosV1 host in _hosts.Concat(_webApiHosts.Values).Where(host => !localOnly || IsLocal(host)))
                {
                    cartography.ServiceHostApplications.Add(host);
                }
            }
            return cartography;
        }

        private static bool IsSameHost(ServiceHostApplicationInfosV1 host, ServiceHostApplicationInfosV1 other)
        {
            return string.Equals(host.ApplicationName, other.ApplicationName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(host.ApplicationVersion, other.ApplicationVersion, StringComparison.OrdinalIgnoreCase)
                && host.PointsOfAccess.Select(point => point.Address).OrderBy(address => address)
                    .SequenceEqual(other.PointsOfAccess.Select(point => point.Address).OrderBy(address => address), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>A host is local when one of its points of access names this machine.</summary>
        private static bool IsLocal(ServiceHostApplicationInfosV1 host)
        {
            return host.PointsOfAccess.Any(point => Uri.TryCreate(point.Address, UriKind.Absolute, out Uri uri)
                && (uri.IsLoopback || string.Equals(uri.Host, Environment.MachineName, StringComparison.OrdinalIgnoreCase) || string.Equals(uri.Host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)));
        }

        private static string Describe(ServiceHostApplicationInfosV1 infos)
        {
            return infos.ApplicationName + " " + infos.ApplicationVersion + " (" + string.Join(", ", infos.PointsOfAccess.Select(point => point.ConfigType + " " + point.Address)) + ")";
        }

        /// <summary>
        /// A Web API host (name, root url, endpoints) posted by the Web API's Referencing; it is kept
        /// under its name, with one point of access per endpoint, and answered with 204.
        /// </summary>
        private void ServeWebApiRegistrations()
        {
            while (_webApi.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _webApi.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/WebApi/webapihost", StringComparison.OrdinalIgnoreCase))
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    try
                    {
                        JObject webApiHost;
                        using (var reader = new StreamReader(context.Request.InputStream))
                        {
                            webApiHost = JObject.Parse(reader.ReadToEnd());
                        }
                        var host = new ServiceHostApplicationInfosV1 { ApplicationName = (string)webApiHost["Name"], ApplicationVersion = (string)webApiHost["ApplicationVersion"] };
                        string root = ((string)webApiHost["ApiEndpointsRootUrl"] ?? string.Empty).TrimEnd('/');
                        foreach (JToken endpoint in webApiHost["ApiEndpoints"] ?? new JArray())
                        {
                            host.PointsOfAccess.Add(new AccessPointV1 { Address = root + "/" + ((string)endpoint["Url"] ?? string.Empty).TrimStart('/'), ConfigType = ConfigurationType.FAH });
                        }
                        lock (_hosts)
                        {
                            _webApiHosts[host.ApplicationName ?? string.Empty] = host;
                        }
                        Console.WriteLine("Registered Web API " + Describe(host));
                        context.Response.StatusCode = 204;
                    }
                    catch (JsonException)
                    {
                        context.Response.StatusCode = 400;
                    }
                }
                context.Response.Close();
            }
        }
    }
}
