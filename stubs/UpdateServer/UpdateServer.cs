// Stand-in for the central update server (the vendor's service behind the contract
// Lanlavik.Deployment.IUpdateServiceV1), which cannot be had here. It answers on loopback from a
// folder: each package is "<id>.dplx" beside "<id>.xml", the package's PackageUpdateV1
// description (DataContract XML). Packages are served over HTTP under /packages/ on the next port
// (Mono's WCF host holds its own port).
// Notifications and installation feedback are appended to "received.log" in the folder.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using Lanlavik.Data;
using Lanlavik.Data.Deployment;
using Lanlavik.Deployment;

namespace Stubs.UpdateServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class UpdateServer : IUpdateServiceV1, IDisposable
    {
        private const int SetupType = 0;
        private const int UnknownPackage = 9108;
        private readonly string _folder;
        private readonly Uri _address;
        private readonly Uri _packages;
        private readonly ServiceHost _host;
        private readonly HttpListener _files = new HttpListener();

        private UpdateServer(string folder, Uri address)
        {
            _folder = Path.GetFullPath(folder);
            _address = address;
            _packages = new UriBuilder(address.Scheme, address.Host, address.Port + 1, "packages/").Uri;
            _host = new ServiceHost(this, address);
            _host.AddServiceEndpoint(typeof(IUpdateServiceV1), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, string.Empty);
        }

        /// <summary>
        /// Answers at address (http://127.0.0.1:port/path/) from the folder, and serves its packages at
        /// http://127.0.0.1:port+1/packages/.
        /// </summary>
        public static UpdateServer Start(string folder, Uri address)
        {
            var server = new UpdateServer(folder, address);
            server._host.Open();
            server._files.Prefixes.Add(server._packages.AbsoluteUri);
            server._files.Start();
            new Thread(server.ServeFiles) { IsBackground = true }.Start();
            return server;
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("UpdateServer <folder> <address, e.g. http://127.0.0.1:8733/UpdateServer/>");
                return;
            }
            using (Start(args[0], new Uri(args[1])))
            {
                Console.WriteLine("Update server on " + args[1] + " serving " + args[0] + ". Enter stops it.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            _files.Close();
            _host.Close();
        }

        /// <summary>
        /// The packages of the application that are newer than its version (setups) or made for
        /// it (patches and parameters, by version range), for the client and model asked.
        /// </summary>
        public SimpleBusinessResult<UpdateDescriptionV1Collection> GetUpdates(AuthenticationHeaderV1 header, GetUpdatesParamsV1 parameters)
        {
            var updates = new UpdateDescriptionV1Collection();
            foreach (PackageUpdateV1 package in ReadPackages().Where(package => IsFor(package.PackageDescription, parameters)))
            {
                string id = package.PackageDescription.Id.ToString();
                string fileName = id + ".dplx";
                var file = new Uri(_packages, fileName);
                updates.Add(new UpdateDescriptionV1
                {
                    FileName = fileName,
                    UpdateId = id,
                    Hash = Hash(Path.Combine(_folder, fileName)),
                    TransactionId = Guid.NewGuid().ToString(),
                    Url = file,
                    DirectDownloadHttpUrl = file,
                    DownloadService = _address
                });
            }
            return new SimpleBusinessResult<UpdateDescriptionV1Collection> { Value = updates };
        }

        public SimpleBusinessResult<List<PackageUpdateV1>> GetUpdatePackagesInfos(AuthenticationHeaderV1 header, Collection<string> updateIds)
        {
            return new SimpleBusinessResult<List<PackageUpdateV1>> { Value = updateIds.Select(ReadPackage).Where(package => package != null).ToList() };
        }

        public SimpleBusinessResult<PackageUpdateV1> GetUpdatePackageInfos(AuthenticationHeaderV1 header, string updateId)
        {
            PackageUpdateV1 package = ReadPackage(updateId);
            return package == null
                ? new SimpleBusinessResult<PackageUpdateV1> { ErrorId = UnknownPackage, ErrorMessage = "Unknown package " + updateId }
                : new SimpleBusinessResult<PackageUpdateV1> { Value = package };
        }

        public SimpleBusinessResult<bool> IsSetupStillValid(AuthenticationHeaderV1 header, string updateId)
        {
            return new SimpleBusinessResult<bool> { Value = ReadPackage(updateId)?.IsValid ?? false };
        }

        public SimpleBusinessResult Notify(AuthenticationHeaderV1 header, string transactionId, SimpleBusinessResult updaterError)
        {
            Record("Notify " + transactionId + " : " + updaterError?.ErrorId + " " + updaterError?.ErrorMessage);
            return new SimpleBusinessResult();
        }

        public SimpleBusinessResult SendInstallationFeedback(AuthenticationHeaderV1 header, InstallationFeedback feedback)
        {
            Record("Feedback " + feedback?.ApplicationName + " " + feedback?.ApplicationVersion + " " + feedback?.UpdateType + " : " + (feedback?.IsSuccess == true ? "success" : feedback?.ErrorMessage));
            return new SimpleBusinessResult();
        }

        private static bool IsFor(SetupDescriptionV1 description, GetUpdatesParamsV1 parameters)
        {
            if (!string.Equals(description.ApplictionName, parameters.ApplicationName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            Version version, min, max;
            if (description.PackageDataType == SetupType)
            {
                return Version.TryParse(description.Version, out version) && (parameters.CurrentVersion == null || version > parameters.CurrentVersion);
            }
            return parameters.CurrentVersion == null
                || (!Version.TryParse(description.VersionMin, out min) || min <= parameters.CurrentVersion)
                && (!Version.TryParse(description.VersionMax, out max) || parameters.CurrentVersion <= max);
        }

        private IEnumerable<PackageUpdateV1> ReadPackages()
        {
            return Directory.GetFiles(_folder, "*.xml").Select(file => ReadPackage(Path.GetFileNameWithoutExtension(file))).Where(package => package != null);
        }

        private PackageUpdateV1 ReadPackage(string id)
        {
            string file = Path.Combine(_folder, Path.GetFileName(id ?? string.Empty) + ".xml");
            if (!File.Exists(file))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(file))
            {
                return (PackageUpdateV1)new DataContractSerializer(typeof(PackageUpdateV1)).ReadObject(stream);
            }
        }

        private static string Hash(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }
            using (var sha1 = SHA1.Create())
            using (FileStream stream = File.OpenRead(file))
            {
                return BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        private void Record(string line)
        {
            lock (_folder)
            {
                File.AppendAllText(Path.Combine(_folder, "received.log"), DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
            }
        }

        private void ServeFiles()
        {
            while (_files.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _files.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    string file = Path.Combine(_folder, Path.GetFileName(context.Request.Url.AbsolutePath));
                    if (file.EndsWith(".dplx", StringComparison.OrdinalIgnoreCase) && File.Exists(file))
                    {
                        using (FileStream stream = File.OpenRead(file))
                        {
                            context.Response.ContentLength64 = stream.Length;
                            stream.CopyTo(context.Response.OutputStream);
                        }
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
                catch (Exception exception) when (exception is IOException || exception is HttpListenerException || exception is ObjectDisposedException)
                {
                    // A client that cuts its download ends this answer only.
                    context.Response.Abort();
                }
            }
        }
    }
}
