using System;
using System.Threading;
using Lanlavik.Configuration;
using Lanlavik.Runtime;
using Lanlavik.ServiceModel.Activation;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.UpdaterService;
using Lanlavik.ServiceModel.WebApi;

namespace Lanlavik.ServicesHost
{
    /// <summary>
    /// The services host: deploys this machine's WCF configuration from the application's service
    /// model files beside the program, starts the service application, opens the service manager
    /// and the persistent services, and serves until it is stopped (Enter or Ctrl+C).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string binPath = AppDomain.CurrentDomain.BaseDirectory;
            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            // A line on the input stops the host; without an input (end of stream) only Ctrl+C does.
            new Thread(() => { if (Console.In.ReadLine() != null) stopped.Set(); }) { IsBackground = true }.Start();

            InitializerManager.Initialize();
            ConfigDeployment.DeployServeurConfiguration(SetupParameters.Default.Service.ConfigFilePrefix, binPath, TypeHost.ServicesHostTools);
            ServiceApplicationInitBase.InitServiceApplication(TypeHost.ServicesHostTools);
            // In debug web mode (/DebugWeb) the web server mounted at start answers its API explorer (api/explore).
            WebHostManager.IsModeDev = CommandLineHelper.IsDebugWebMode();

            using (var serviceHostManager = new ServiceHostManager())
            {
                serviceHostManager.Log += (sender, e) => Console.WriteLine("{0:HH:mm:ss} {1}", e.Date, e.MessageLog);
                serviceHostManager.OpenedService += (sender, e) => Console.WriteLine("Opened service {0}", e.ServiceParameter.ImplementationType);
                serviceHostManager.ClosedService += (sender, e) => Console.WriteLine("Closed service {0}", e.ServiceParameter.ImplementationType);
                // The updater service's update manager starts with it and stops with the host.
                serviceHostManager.OpenedService += (sender, e) => { if (e.ServiceParameter.ImplementationType == typeof(DeploymentService).FullName) DeploymentService.StartUpdateManager(); };
                serviceHostManager.LoadConfiguration(binPath);
                // Beside the services, which hold the port by now.
                var singleChannelServer = new SingleChannelServer();
                Console.WriteLine("ServicesHost started.");

                // Idle on-demand services are closed by CheckServiceHosts while the host serves.
                while (!stopped.WaitOne(TimeSpan.FromSeconds(30)))
                {
                    serviceHostManager.CheckServiceHosts();
                }

                DeploymentService.StopUpdateManager();
                singleChannelServer.Dispose();
                // The application stops (unregisters from the application directory) while its hosts still serve:
                // under Mono, a process that goes on after its hosts are aborted may crash in their listener loop.
                ServiceApplicationInitBase.StopServiceApplication(TypeHost.ServicesHostTools);
            }

            Console.WriteLine("ServicesHost stopped.");
            return 0;
        }
    }
}
