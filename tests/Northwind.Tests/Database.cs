/*
 * Starts SqlServerStandIn.Program on a background thread over a new temporary database file built
 * from northwind.sql, then waits until its port accepts connections. DatabaseCollection makes
 * xUnit create one StandInFixture for all test classes in the "database" collection.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Northwind.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on the tests' own port (App.config) over a fresh database file
    /// made from the schema script.
    /// </summary>
    public class StandInFixture
    {
        public static readonly string Root = FindRoot();

        public StandInFixture()
        {
            string db = Path.Combine(Path.GetTempPath(), "northwind-tests-" + Guid.NewGuid().ToString("N") + ".db");
            string[] args = { "14331", db, Path.Combine(Root, "Northwind.Data", "northwind.sql") };
            new Thread(() => SqlServerStandIn.Program.Main(args)) { IsBackground = true }.Start();
            // Polls up to 200 times, 50 ms apart, which is about 10 seconds; if the port never
            // opens, the constructor returns anyway.
            for (int i = 0; i < 200; i++)
            {
                try { new TcpClient("127.0.0.1", 14331).Close(); return; }
                catch (SocketException) { Thread.Sleep(50); }
            }
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Northwind.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<StandInFixture> { }
}
