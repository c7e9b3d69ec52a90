/*
 * Gives the tests a private SQL Server database. It picks a free local port, starts
 * stubs/sqlserver/server.py under python3 with a temporary data folder, and waits until the server
 * reports that it is listening. The constructor then points the LocalhostType and OldAccType
 * configuration connection strings at the TSB and OldAcc databases and registers the AutoMapper
 * profile, so code that reads those entries reaches this server. Exec, Scalar and Query open a new
 * connection on each call; Dispose stops the process and removes the folder.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>Starts the SQL Server stand-in on a free port with a fresh database: the schema plus tests/data/rows.sql.</summary>
    public class DatabaseFixture : IDisposable
    {
        /// <summary>
        /// Resolved once, when the type is first used; every script path is built from it.
        /// </summary>
        public static readonly string Root = FindRoot();
        private readonly Process _server;
        /// <summary>
        /// A new GUID per fixture keeps separate runs from sharing data files.
        /// </summary>
        private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "prepay-tests-" + Guid.NewGuid().ToString("N"));
        public int Port { get; private set; }

        public DatabaseFixture()
        {
            Port = FreePort();
            Directory.CreateDirectory(_dataDir);
            _server = StartServer(Port, _dataDir);
            // Configuration connection strings are read-only at run time, so SetConnectionString
            // lifts that flag before assigning the value.
            SetConnectionString("LocalhostType", ConnectionString("TSB"));
            SetConnectionString("OldAccType", ConnectionString("OldAcc"));
            // The profile is added to AutoMapper's static Mapper, which is shared by the whole
            // process.
            AutoMapper.Mapper.AddProfile(new PrePay.Interface.AutoMapperProfile.tsbPrePayProfile());
        }

        public string ConnectionString(string database) { return ConnectionString(Port, database); }

        public static string ConnectionString(int port, string database)
        {
            return "Data Source=127.0.0.1," + port + ";Initial Catalog=" + database + ";User ID=sa;Password=sa;Encrypt=false";
        }

        public static Process StartServer(int port, string dataDir)
        {
            // TSB loads schema.sql and then rows.sql, in that order; OldAcc loads oldacc.sql. Each
            // path is quoted for the command line.
            var psi = new ProcessStartInfo("python3", string.Join(" ", new[] {
                Q(Path.Combine(Root, "stubs/sqlserver/server.py")), "--port", port.ToString(), "--data", Q(dataDir),
                "--db", Q("TSB=" + Path.Combine(Root, "database/schema.sql") + "," + Path.Combine(Root, "tests/data/rows.sql")),
                "--db", Q("OldAcc=" + Path.Combine(Root, "stubs/sqlserver/oldacc.sql")) }))
            { UseShellExecute = false, RedirectStandardOutput = true };
            var p = Process.Start(psi);
            string line;
            // Blocks until a line contains "listening". If the output ends first, the server has
            // exited and startup fails with an exception.
            while ((line = p.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null) throw new InvalidOperationException("the SQL Server stand-in did not start");
            return p;
        }

        /// <summary>Runs statements on the test database (the test's own rows).</summary>
        public int Exec(string sql)
        {
            using (var conn = new SqlConnection(ConnectionString("TSB")))
            {
                conn.Open();
                return new SqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public object Scalar(string sql, string database = "TSB") { return Query(ConnectionString(database), sql); }

        public static object Query(string connectionString, string sql)
        {
            using (var conn = new SqlConnection(connectionString))
            {
                conn.Open();
                return new SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        /// <summary>
        /// Finds the non-public bool fields of ConfigurationElement whose names contain "readonly"
        /// and sets them to false on this entry. The entry must already exist in the config file,
        /// or setting is null and SetValue fails.
        /// </summary>
        private static void SetConnectionString(string name, string value)
        {
            var setting = ConfigurationManager.ConnectionStrings[name];
            var readOnly = typeof(ConfigurationElement).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(bool) && f.Name.ToLower().Contains("readonly"));
            foreach (var f in readOnly) f.SetValue(setting, false);
            setting.ConnectionString = value;
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped so the server can
            // bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string Q(string s) { return "\"" + s + "\""; }

        private static string FindRoot()
        {
            // Walks up from the test output folder to the first folder holding
            // database/schema.sql. If none holds it, dir becomes null and the loop throws.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "database/schema.sql"))) dir = dir.Parent;
            return dir.FullName;
        }

        public void Dispose()
        {
            // Errors while stopping the process or deleting the folder are swallowed, so teardown
            // does not fail the run.
            try { _server.Kill(); _server.WaitForExit(); Directory.Delete(_dataDir, true); } catch { }
        }
    }

    /// <summary>
    /// xUnit creates a single DatabaseFixture for all classes in collection "db" and runs those
    /// classes one after another.
    /// </summary>
    [CollectionDefinition("db")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
