// Stand-in for Microsoft SQL Server, which can't be had on these machines.
// It listens on 127.0.0.1 and speaks TDS 7.4 the way SqlClient does (PRELOGIN without encryption,
// LOGIN7, SQL batches and RPC sp_executesql), translates the T-SQL that Mimero sends for SQLite,
// and keeps each database (Initial Catalog) in one SQLite file of the data folder.
//   dotnet SqlServer.dll --port 1433 --data build/data --user sa --password mimero --init MimeroCMS=001_web/sql/Mimero.CMS.sql
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433;
        string data = "data", user = "sa", password = "";
        var inits = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--port": port = int.Parse(value); break;
                case "--data": data = value; break;
                case "--user": user = value; break;
                case "--password": password = value; break;
                case "--init":
                    int eq = value.IndexOf('=');
                    inits[value.Substring(0, eq)] = Path.GetFullPath(value.Substring(eq + 1));
                    break;
                default:
                    Console.Error.WriteLine("unknown option " + args[i]);
                    return 2;
            }
        }
        var store = new Store(Path.GetFullPath(data), inits);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{port}; data in {Path.GetFullPath(data)}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            var session = new Session(client, store, user, password);
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }
}
