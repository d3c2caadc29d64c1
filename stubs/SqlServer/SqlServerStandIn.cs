// Stand-in for SQL Server, which no machine here runs: listens on 127.0.0.1, takes its tables from an
// SSDL file, keeps rows in memory and speaks only the TDS that System.Data.SqlClient sends for
// SqlBulkCopy and for Entity Framework's SELECT of a whole table.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

public static class SqlServerStandIn
{
    // Table name -> its columns (name, SSDL type), its key column and its rows, each value length-prefixed as TDS sends it.
    static Dictionary<string, (List<(string Name, string Type)> Columns, string Key, List<byte[][]> Rows)> tables;

    public static void Main(string[] args)
    {
        Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 1433);
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1");
        Thread.Sleep(Timeout.Infinite);
    }

    public static TcpListener Start(string ssdlPath, int port)
    {
        tables = XDocument.Load(ssdlPath).Descendants().Where(e => e.Name.LocalName == "EntityType").ToDictionary(
            e => (string)e.Attribute("Name"),
            e => (e.Elements().Where(p => p.Name.LocalName == "Property")
                .Select(p => ((string)p.Attribute("Name"), (string)p.Attribute("Type"))).ToList(),
                (string)e.Descendants().First(k => k.Name.LocalName == "PropertyRef").Attribute("Name"), new List<byte[][]>()));
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () => { while (true) { var client = await listener.AcceptTcpClientAsync(); _ = Task.Run(() => Serve(client)); } });
        return listener;
    }

    static void Serve(TcpClient client)
    {
        using var stream = client.GetStream();
        string bulkTable = null;
        try
        {
            while (true)
            {
                var (type, m) = Read(stream);
                var w = new BinaryWriter(new MemoryStream());
                lock (tables)
                {
                    if (type == 0x12) w.Write(new byte[] { 0x01, 0, 6, 0, 1, 0xFF, 0x02 }); // PRELOGIN: encryption not supported
                    else if (type == 0x10) // LOGIN7: LOGINACK for TDS 7.4
                    {
                        // Every login is accepted without checking user or password, unlike SQL
                        // Server, which authenticates each LOGIN7 and answers a bad one with a
                        // login-failed error.
                        w.Write(new byte[] { 0xAD, 10, 0, 1, 0x74, 0, 0, 4, 0, 16, 0, 0, 0 });
                        Done(w, 0, 0);
                    }
                    else if (type == 0x07) BulkLoad(w, m, bulkTable);
                    else bulkTable = Batch(w, Encoding.Unicode.GetString(m[BitConverter.ToInt32(m)..]));
                }
                Send(stream, ((MemoryStream)w.BaseStream).ToArray());
            }
        }
        catch (IOException) { }
    }

    static (byte Type, byte[] Data) Read(Stream stream)
    {
        var data = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            data.Write(body);
        } while ((header[1] & 1) == 0);
        return (header[0], data.ToArray());
    }

    static void Send(Stream stream, byte[] data)
    {
        for (int at = 0; ; at += 4000)
        {
            int length = Math.Min(4000, data.Length - at);
            bool last = at + length == data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
            stream.Write(data, at, length);
            if (last) return;
        }
    }

    // Answers one SQL batch; returns the table of an "insert bulk", whose rows come in the next message.
    static string Batch(BinaryWriter w, string sql)
    {
        string name = Regex.Match(sql, @"(from|bulk)\s+(\[dbo\]\.)?\[?(\w+)", RegexOptions.IgnoreCase).Groups[3].Value;
        if (!tables.TryGetValue(name, out var table)) Error(w, 208, $"Invalid object name '{name}'.");
        else if (sql.StartsWith("insert bulk")) { Done(w, 0, 0); return name; }
        else if (sql.Contains("FMTONLY"))
        {
            // SqlBulkCopy's query: @@trancount, the table's metadata, and its collations (read from column 3).
            Columns(w, [("", "int")]); Done(w, 1, 0);
            Columns(w, table.Columns); Done(w, 1, 0);
            Columns(w, Enumerable.Repeat(("", "nvarchar"), 4));
            foreach (var column in table.Columns) w.Write(new byte[] { 0xD1, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF });
            Done(w, 0x10, table.Columns.Count);
        }
        else
        {
            // Any batch that is neither insert bulk nor FMTONLY is answered as a select of the
            // listed columns over every stored row, with any WHERE clause ignored, unlike SQL
            // Server, which runs the statement as written.
            var selected = Regex.Matches(sql[..sql.IndexOf("FROM")], @"\.\[(\w+)\]")
                .Select(c => table.Columns.FindIndex(t => t.Name == c.Groups[1].Value)).ToList();
            Columns(w, selected.Select(i => table.Columns[i]));
            foreach (var row in table.Rows) w.Write([0xD1, .. selected.SelectMany(i => row[i])]);
            Done(w, 0x10, table.Rows.Count);
        }
        return null;
    }

    // A BULKLOAD message: the client's COLMETADATA (echoing ours), then ROW tokens, then DONE.
    static void BulkLoad(BinaryWriter w, byte[] m, string name)
    {
        var table = tables[name];
        int count = m[1] | m[2] << 8, p = 3;
        var rows = new List<byte[][]>();
        var wide = new bool[count];
        for (int i = 0; i < count; i++)
        {
            wide[i] = m[p + 6] == 0xE7;
            p += wide[i] ? 14 : 8;
            p += 1 + 2 * m[p];
        }
        while (m[p] == 0xD1)
        {
            p++;
            var row = new byte[count][];
            for (int i = 0; i < count; i++)
            {
                int length = wide[i] ? m[p] | m[p + 1] << 8 : m[p];
                row[i] = m[p..(p += wide[i] ? (length == 0xFFFF ? 2 : 2 + length) : 1 + length)];
            }
            rows.Add(row);
        }
        int key = table.Columns.FindIndex(c => c.Name == table.Key);
        var keys = table.Rows.Concat(rows).Select(r => Convert.ToHexString(r[key])).ToList();
        if (keys.Distinct().Count() < keys.Count) Error(w, 2627, $"Violation of PRIMARY KEY constraint: duplicate {table.Key}.");
        else
        {
            // Rows live only in this process's memory and are gone when it stops, unlike SQL
            // Server, which keeps them in the database.
            table.Rows.AddRange(rows);
            Done(w, 0x10, rows.Count);
        }
    }

    static void Error(BinaryWriter w, int number, string message)
    {
        var text = Encoding.Unicode.GetBytes(message);
        w.Write((byte)0xAA); w.Write((ushort)(14 + text.Length)); w.Write(number); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)(text.Length / 2)); w.Write(text); w.Write((ushort)0); w.Write(1);
        Done(w, 2, 0);
    }

    static void Columns(BinaryWriter w, IEnumerable<(string Name, string Type)> columns)
    {
        w.Write((byte)0x81); w.Write((ushort)columns.Count());
        foreach (var (name, type) in columns)
        {
            // Every column is reported nullable with user type 0, unlike SQL Server, which reports
            // each column's declared nullability.
            w.Write(0); w.Write((ushort)1); // user type; flags: nullable
            w.Write(type switch
            {
                "bigint" => [0x26, 8],
                "int" => [0x26, 4],
                "bit" => [0x68, 1],
                "float" => [0x6D, 8],
                "datetime2" => [0x2A, 7],
                _ => new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 }, // nvarchar(4000), Latin1 CI_AS
            });
            w.Write((byte)name.Length); w.Write(Encoding.Unicode.GetBytes(name));
        }
    }

    static void Done(BinaryWriter w, ushort status, long count)
    {
        w.Write((byte)0xFD); w.Write(status); w.Write((ushort)0); w.Write(count);
    }
}
