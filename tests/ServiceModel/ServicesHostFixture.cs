using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Lanlavik.Configuration;
using Lanlavik.Progiciel.Data.DatabaseUtils;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.ApplicationDirectory;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime;
using Xunit;

namespace Backend.Tests.ServiceModel
{
    /// <summary>
    /// Runs the program's start, ServicesHost.exe, from its own output folder under Mono, and makes
    /// this test process a client of it through ServicesHost's shipped configuration.
    /// </summary>
    public sealed class ServicesHostFixture : IDisposable
    {
        private readonly StringBuilder _output = new StringBuilder();
        private readonly string _arguments;
        private Process _process;

        public ServicesHostFixture() : this(string.Empty)
        {
        }

        /// <summary>Runs ServicesHost with the given command line (e.g. "/DebugWeb").</summary>
        internal ServicesHostFixture(string arguments)
        {
            _arguments = arguments;
            HostDirectory = BuiltHostDirectory;
            InitializeClient();
            // The application directory that the shipped configuration names (stubs/ApplicationDirectory):
            // ServicesHost registers with it at start.
            ApplicationDirectoryStandIn = Stubs.ApplicationDirectory.ApplicationDirectory.Start(EndpointAddress<IApplicationDirectoryServiceV1>());
            try
            {
                Start();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>Another ServicesHost, run from the folder given (no client set-up).</summary>
        internal ServicesHostFixture(DirectoryInfo hostDirectory)
        {
            HostDirectory = hostDirectory.FullName;
            Start();
        }

        public string HostDirectory { get; }

        /// <summary>The application directory stand-in that the host registers with.</summary>
        internal Stubs.ApplicationDirectory.ApplicationDirectory ApplicationDirectoryStandIn { get; }

        internal static string BuiltHostDirectory
        {
            get
            {
                // tests/bin/<Configuration>/net48 -> ServicesHost/bin/<Configuration>/net48
                var testBin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                return Path.GetFullPath(Path.Combine(testBin.FullName, "..", "..", "..", "..", "ServicesHost", "bin", testBin.Parent.Name, testBin.Name));
            }
        }

        public string Output
        {
            get { lock (_output) { return _output.ToString(); } }
        }

        public int ExitCode { get; private set; }

        public void Start()
        {
            // Another test run on this machine may hold the host's port for a while: wait for it.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    StartOnce();
                    return;
                }
                catch (Exception) when (attempt < 30 && Output.Contains("Address already in use"))
                {
                    _process.WaitForExit();
                    Thread.Sleep(10000);
                }
            }
        }

        private void StartOnce()
        {
            lock (_output)
            {
                _output.Clear();
            }

            var startInfo = new ProcessStartInfo("mono", ("ServicesHost.exe " + _arguments).TrimEnd())
            {
                WorkingDirectory = HostDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            _process = new Process { StartInfo = startInfo };
            _process.OutputDataReceived += (sender, e) => { lock (_output) { _output.AppendLine(e.Data); } };
            _process.ErrorDataReceived += (sender, e) => { lock (_output) { _output.AppendLine(e.Data); } };
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            WaitFor("ServicesHost started.", TimeSpan.FromSeconds(90));
        }

        /// <summary>Stops the host as a line typed on its input does, and waits for its end.</summary>
        public void Stop()
        {
            if (_process == null || _process.HasExited)
            {
                return;
            }

            _process.StandardInput.WriteLine();
            if (!_process.WaitForExit(30000))
            {
                _process.Kill();
            }

            _process.WaitForExit();
            ExitCode = _process.ExitCode;
        }

        public void WaitFor(string text, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (!Output.Contains(text))
            {
                Assert.True(DateTime.UtcNow < deadline && !_process.HasExited, "ServicesHost did not write '" + text + "':\n" + Output);
                Thread.Sleep(200);
            }
        }

        /// <summary>What the host has written so far to its error log (Params/ErrLogService.isa).</summary>
        public string ReadErrorLog()
        {
            using (var log = new FileStream(Path.Combine(HostDirectory, "Params", "ErrLogService.isa"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(log))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>The client side, as a client application sets it up, on ServicesHost's shipped configuration.</summary>
        private void InitializeClient()
        {
            Lanlavik.Runtime.InitializerManager.Initialize();
            SetupParameters.Default = SetupParameters.Load(Path.Combine(HostDirectory, SetupProvider.SetupConfigFileName));
            ConfigDeployment.DeployClientConfiguration("ServicesHost", HostDirectory);
            // The service provider is set up once per process; another part's test may have set it
            // up with other parameters (a Web API application's server side), which this client
            // set-up replaces.
            typeof(ServiceProvider).GetProperty(nameof(ServiceProvider.IsInitialized), BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, false);
            ServiceProvider.Initialize(new ServiceParametersBase(Side.Client));
            Assert.Equal("Client", ServiceProvider.DefaultClientConfigurationName);

            // The principal provider, which the test threads' providers are made from, may be missing
            // even where this thread has a provider of its own (made while another test's TestServiceProvider was set).
            try
            {
                ServiceProvider.CreateSingletonInstance(new ClientContextBase());
            }
            catch (InitializeServiceProviderException)
            {
            }
            UseClientConfiguration();
        }

        /// <summary>
        /// Loads the client configuration into the service provider of the calling thread (each
        /// thread has its own, which may have been created by an earlier test with another default).
        /// </summary>
        public static void UseClientConfiguration()
        {
            ServiceProvider.Instance.ChangeConfig(ServiceProvider.DefaultClientConfigurationName, ServiceProvider.DefaultClientConfigurationType);
        }

        internal static WcfClientConfiguration ClientConfiguration
        {
            get { return (WcfClientConfiguration)ServiceProvider.Instance.ClientConfiguration[ProtocolType.WCF]; }
        }

        internal static string ExternalServiceManagerAddress
        {
            get { return EndpointAddress<IExternalServiceManagerV1>().ToString(); }
        }

        /// <summary>The address of the client endpoint for the contract.</summary>
        internal static Uri EndpointAddress<TContract>()
        {
            return ClientConfiguration.EndPointCollection.Values
                .Single(endPoint => endPoint.EndpointElement.Contract == typeof(TContract).FullName)
                .EndpointElement.Address;
        }

        /// <summary>The client's service manager access (ApplicationHost) for the services host.</summary>
        internal static ApplicationHost CreateApplicationHost()
        {
            string wcfFile = WcfClientConfigurationFile;
            return new ApplicationHost(HostManagerName, wcfFile, ServiceProvider.Instance);
        }

        /// <summary>The client's service manager endpoint for the services host (the messaging service has another).</summary>
        internal static string HostManagerName
        {
            get
            {
                string authority = new Uri(ExternalServiceManagerAddress).Authority;
                return ClientConfiguration.HostManagerByNameCollection.Single(manager => manager.Value.Address.Authority == authority).Key;
            }
        }

        internal static string WcfClientConfigurationFile
        {
            get { return Path.Combine(WcfConfigurationDeployment.WcfClientParamsDirectory, WcfConfigurationDeployment.FileApplicationConfig); }
        }

        public void Dispose()
        {
            Stop();
            ApplicationDirectoryStandIn?.Dispose();
        }
    }

    /// <summary>The SQL Server stand-in, listening where the host's shipped connection string (Parameter.Setup.Config) points, port 1433:
    /// one for the collection, as a server that stays up, since the host keeps its connections to it in its pools. Its common
    /// database IW-Master is deployed: the administrator's key and login, then UpdateCommonBase.</summary>
    public sealed class ShippedSqlServer : IDisposable
    {
        internal SqlServerStandIn StandIn { get; } = Start();

        private static SqlServerStandIn Start()
        {
            var server = new SqlServerStandIn(1433);
            server.CreateCommonDatabaseKeyAndLogin();
            // The common base is set up with the shipped configuration, whichever fixture or test ran before.
            SetupParameters.Default = SetupParameters.Load(Path.Combine(ServicesHostFixture.BuiltHostDirectory, SetupProvider.SetupConfigFileName));
            Data.SqlClientTests.OnFreshThread(() => DataBaseManager.UpdateCommonBase(server.DataSource));
            return server;
        }

        public void Dispose() => StandIn.Dispose();
    }

    [CollectionDefinition("ServicesHost")]
    public class ServicesHostCollection : ICollectionFixture<ServicesHostFixture>, ICollectionFixture<ShippedSqlServer>
    {
    }
}
