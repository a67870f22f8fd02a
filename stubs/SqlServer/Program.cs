// Stand-in for SQL Server: the program. It listens on loopback, keeps each database as a SQLite file in its data
// folder, reads the instance's settings (registry values, server properties) from SqlServer.settings beside it,
// and appends every batch and RPC it is sent to SqlServer.log in the data folder.
// Start: dotnet SqlServer.dll [port (1433)] [data folder (./data)]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.SqlServer
{
    internal sealed class Server
    {
        private readonly object _logLock = new object();

        public Server(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "SqlServer.settings")))
            {
                int equal = line.IndexOf('=');
                if (!line.StartsWith("#") && equal > 0) Settings[line.Substring(0, equal).Trim()] = line.Substring(equal + 1).Trim();
            }
            Name = Settings.TryGetValue("ServerName", out string name) ? name : Environment.MachineName;
            Version = Version.Parse(Settings["ProductVersion"]);
            Sql.Create(this, "master");
        }

        public string DataFolder { get; }
        public string Name { get; }
        public Version Version { get; }
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The databases: the SQLite files of the data folder.</summary>
        public string[] Databases => Directory.GetFiles(DataFolder, "*.db").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n != "master").ThenBy(n => n).ToArray();

        public bool Exists(string database) => Databases.Any(d => string.Equals(d, database, StringComparison.OrdinalIgnoreCase));

        public string Canonical(string database) => Databases.FirstOrDefault(d => string.Equals(d, database, StringComparison.OrdinalIgnoreCase)) ?? database;

        public string FileOf(string database) => Path.Combine(DataFolder, Canonical(database) + ".db");

        /// <summary>A setting that names a folder, made absolute against the data folder (and created).</summary>
        public string Folder(string key)
        {
            if (!Settings.TryGetValue(key, out string value)) return null;
            string path = Path.GetFullPath(Path.Combine(DataFolder, value));
            Directory.CreateDirectory(path);
            return path;
        }

        public void Log(string text)
        {
            lock (_logLock)
            {
                File.AppendAllText(Path.Combine(DataFolder, "SqlServer.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {text}\n");
            }
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            var server = new Server(args.Length > 1 ? args[1] : Path.Combine(Directory.GetCurrentDirectory(), "data"));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, databases in {server.DataFolder}");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() =>
                {
                    using (var session = new Session(server, client))
                    {
                        try
                        {
                            session.Run();
                        }
                        catch (IOException)
                        {
                        }
                        catch (Exception e)
                        {
                            server.Log("FAILED " + e);
                        }
                    }
                    client.Dispose();
                }) { IsBackground = true }.Start();
            }
        }
    }
}
