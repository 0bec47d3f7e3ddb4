// Stand-in for SQL Server written for this project: command line, schema load, TCP listener (one thread per client).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 1433;
            string user = "sa", password = "", schema = "sql/SYLEROCarManager.sql", db = "SYLEROCarManager.db";
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "--trace") { TdsSession.Trace = true; continue; }
                    if (Array.IndexOf(new[] { "--port", "--user", "--password", "--schema", "--db" }, args[i]) < 0)
                        throw new ArgumentException("unknown option " + args[i]);
                    if (i + 1 >= args.Length) throw new ArgumentException("missing value after " + args[i]);
                    string value = args[i + 1];
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(value); break;
                        case "--user": user = value; break;
                        case "--password": password = value; break;
                        case "--schema": schema = value; break;
                        case "--db": db = value; break;
                    }
                    i++;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SqlServer stand-in: " + e.Message);
                Console.Error.WriteLine("usage: mono SqlServer.exe [--port N] [--user NAME] [--password PW] [--schema FILE] [--db FILE] [--trace]");
                return 2;
            }

            TcpListener listener;
            SqliteBackend backend;
            try
            {
                backend = new SqliteBackend(Path.GetFullPath(db));
                backend.LoadSchema(schema);
                // Listens only on the loopback address, whereas SQL Server can accept TCP
                // connections on other interfaces.
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SqlServer stand-in: cannot start: " + e.Message);
                return 1;
            }
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Console.WriteLine("SqlServer stand-in listening on 127.0.0.1:" + port);
            Console.Out.Flush();

            int spid = 50;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new TdsSession(client, Interlocked.Increment(ref spid), user, password, backend);
                new Thread(session.Run) { IsBackground = true, Name = "tds-" + spid }.Start();
            }
        }
    }
}
