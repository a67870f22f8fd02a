using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace Backend.Tests
{
    /// <summary>The SQL Server stand-in (stubs/SqlServer, built by the solution), started on the given loopback port
    /// (a free one by default) with a data folder of its own.</summary>
    internal sealed class SqlServerStandIn : IDisposable
    {
        private readonly Process _process;

        public SqlServerStandIn(int port = 0)
        {
            port = port == 0 ? Loopback.FreePort() : port;
            DataSource = "127.0.0.1," + port;
            DataFolder = Path.Combine(Path.GetTempPath(), "SqlServerStandIn-" + Guid.NewGuid().ToString("N"));
            // tests/bin/<configuration>/net48 -> stubs/SqlServer/bin/<configuration>/net10.0
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string program = Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "stubs", "SqlServer", "bin", output.Parent.Name, "net10.0", "SqlServer.dll");
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{program}\" {port} \"{DataFolder}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            if (_process.StandardOutput.ReadLine() == null)
            {
                throw new InvalidOperationException("The SQL Server stand-in did not start: " + program);
            }
        }

        /// <summary>The server as a connection string names it.</summary>
        public string DataSource { get; }

        public string DataFolder { get; }

        /// <summary>What the server's administrator does before the common database IW-Master is deployed: the key
        /// and login of its assembly.</summary>
        public void CreateCommonDatabaseKeyAndLogin()
        {
            using (var connection = new SqlConnection($"Data Source={DataSource};Initial Catalog=master;User ID=sa;Enlist=false"))
            {
                connection.Open();
                foreach (string sql in new[] { "CREATE ASYMMETRIC KEY [IWCLRKey] WITH ALGORITHM = RSA_2048", "CREATE LOGIN [IWCLR] FROM ASYMMETRIC KEY [IWCLRKey]" })
                    using (var command = new SqlCommand(sql, connection)) command.ExecuteNonQuery();
            }
        }

        /// <summary>What the stand-in was sent.</summary>
        public string Log => File.ReadAllText(Path.Combine(DataFolder, "SqlServer.log"));

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
            }
            _process.WaitForExit();
            Directory.Delete(DataFolder, true);
        }
    }
}
