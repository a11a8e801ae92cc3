// Stand-in for Microsoft SQL Server, which these machines lack: it speaks TDS on loopback, answers
// the SQL Server Browser (SSRP) on UDP 1434, registers its instance where Mono's registry keeps
// HKLM, and keeps each catalog in a SQLite file.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

class Settings
{
    public int Port = 1433;
    public string Instance = "LIZARD";
    public string ServerName = "localhost";
    public string Catalogs = ".";
    public string Login = "sa";
    public string Password = "";
    // SQL Server's own databases: always there, holding no user tables.
    public static readonly string[] SystemCatalogs = { "master", "tempdb", "model", "msdb" };

    public static Settings Parse(string[] args)
    {
        var s = new Settings();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string v = args[i + 1];
            switch (args[i])
            {
                case "--port": s.Port = int.Parse(v); break;
                case "--instance": s.Instance = v; break;
                case "--server": s.ServerName = v; break;
                case "--catalogs": s.Catalogs = v; break;
                case "--login": s.Login = v; break;
                case "--password": s.Password = v; break;
                default: throw new ArgumentException("unknown setting " + args[i]);
            }
        }
        return s;
    }

    // The catalog NAME is the file NAME.db in the catalogs folder; any other name gets an empty
    // in-memory database, as SQL Server's system databases hold no user tables.
    public string CatalogFile(string name)
    {
        string file = Path.Combine(Catalogs, name + ".db");
        return File.Exists(file) ? file : null;
    }

    public IEnumerable<string> CatalogNames()
    {
        return Directory.GetFiles(Catalogs, "*.db").Select(f => Path.GetFileNameWithoutExtension(f))
            .OrderBy(n => n, StringComparer.OrdinalIgnoreCase);
    }
}

static class Program
{
    static void Main(string[] args)
    {
        var settings = Settings.Parse(args);
        CreateCatalogs(settings);
        RegisterInstance(settings);

        foreach (var address in LoopbackAddresses())
        {
            var listener = new TcpListener(address, settings.Port);
            listener.Start();
            new Thread(() => Accept(listener, settings)) { IsBackground = true }.Start();
            var udp = new UdpClient(new IPEndPoint(address, 1434));
            new Thread(() => Browser(udp, settings)) { IsBackground = true }.Start();
        }
        Console.WriteLine($"SQL Server stand-in: {settings.ServerName}\\{settings.Instance} on port {settings.Port}");
        Thread.Sleep(Timeout.Infinite);
    }

    static IEnumerable<IPAddress> LoopbackAddresses()
    {
        yield return IPAddress.Loopback;
        if (Socket.OSSupportsIPv6)
            yield return IPAddress.IPv6Loopback;
    }

    // A NAME.sql script with no NAME.db beside it creates the catalog NAME.
    static void CreateCatalogs(Settings settings)
    {
        foreach (string script in Directory.GetFiles(settings.Catalogs, "*.sql"))
        {
            string db = Path.ChangeExtension(script, ".db");
            if (File.Exists(db))
                continue;
            using var conn = new SqliteConnection("Data Source=" + db);
            conn.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "PRAGMA journal_mode=WAL;\n" + File.ReadAllText(script);
            cmd.ExecuteNonQuery();
        }
    }

    // Like SQL Server's setup: the instance name is a value under HKLM\SOFTWARE\Microsoft\Microsoft
    // SQL Server\Instance Names\SQL, in the layout Mono keeps under MONO_REGISTRY_PATH (lower-case folders).
    static void RegisterInstance(Settings settings)
    {
        string machine = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
        if (string.IsNullOrEmpty(machine))
            return;
        string key = Path.Combine(machine, "LocalMachine", "software", "microsoft", "microsoft sql server", "instance names", "sql");
        Directory.CreateDirectory(key);
        File.WriteAllText(Path.Combine(key, "values.xml"),
            $"<values>\n<value name=\"{settings.Instance}\" type=\"string\">MSSQL11.{settings.Instance}</value>\n</values>\n");
    }

    static void Accept(TcpListener listener, Settings settings)
    {
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() =>
            {
                try { new TdsSession(client, settings).Run(); }
                catch (Exception e) when (e is IOException || e is SocketException || e is EndOfStreamException) { }
                finally { client.Close(); }
            }) { IsBackground = true }.Start();
        }
    }

    // SQL Server Browser: 0x02/0x03 ask for every instance, 0x04 for the named one; the answer is
    // 0x05, its length, then "ServerName;..;InstanceName;..;IsClustered;No;Version;..;tcp;PORT;;".
    static void Browser(UdpClient udp, Settings settings)
    {
        while (true)
        {
            IPEndPoint from = null;
            byte[] request;
            try { request = udp.Receive(ref from); }
            catch (SocketException) { continue; }
            if (request.Length == 0)
                continue;
            if (request[0] == 0x04)
            {
                string asked = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0');
                if (!asked.Equals(settings.Instance, StringComparison.OrdinalIgnoreCase))
                    continue;
            }
            else if (request[0] != 0x02 && request[0] != 0x03)
                continue;
            byte[] text = Encoding.ASCII.GetBytes(
                $"ServerName;{settings.ServerName};InstanceName;{settings.Instance};IsClustered;No;Version;11.0.0.0;tcp;{settings.Port};;");
            var answer = new byte[3 + text.Length];
            answer[0] = 0x05;
            BitConverter.GetBytes((ushort)text.Length).CopyTo(answer, 1);
            text.CopyTo(answer, 3);
            udp.Send(answer, answer.Length, from);
        }
    }
}
