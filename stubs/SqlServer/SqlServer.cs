// Stand-in for SQL Server, which no registry serves: a TDS server on 127.0.0.1:PORT that runs each SQL
// batch as it stands on the SQLite file DATABASE. Usage: mono SqlServer.exe PORT DATABASE
using System;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class SqlServer
{
    public static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client, args[1])) { IsBackground = true }.Start();
        }
    }

    private static void Serve(TcpClient client, string database)
    {
        using (client)
        using (var connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
        {
            connection.ConnectionString = "Data Source=" + database;
            connection.Open();
            var stream = client.GetStream();
            var reader = new BinaryReader(stream);
            for (var message = new MemoryStream(); ; message.SetLength(0))
            {
                byte[] header;
                do
                {
                    header = reader.ReadBytes(8);
                    if (header.Length < 8)
                        return;
                    var body = reader.ReadBytes((header[2] << 8 | header[3]) - 8);
                    message.Write(body, 0, body.Length);
                }
                while ((header[1] & 1) == 0);
                var reply = new MemoryStream();
                var writer = new BinaryWriter(reply);
                if (header[0] == 0x12)
                    writer.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 10, 0, 0, 0, 0, 0, 2 });
                // Any login is answered with success without its credentials being read, unlike
                // SQL Server, which checks them.
                if (header[0] == 0x10)
                {
                    writer.Write(new byte[] { 0xAD, 28, 0, 1, 0x74, 0, 0, 4, 9 });
                    writer.Write(Encoding.Unicode.GetBytes("SqlServer"));
                    writer.Write(1);
                    Done(writer, 0, 0, 0);
                }
                if (header[0] == 1)
                {
                    var length = BitConverter.ToInt32(message.GetBuffer(), 0);
                    Batch(connection, Encoding.Unicode.GetString(message.GetBuffer(), length, (int)message.Length - length), writer);
                }
                // Packet types other than the three handled above get an empty reply here, unlike
                // SQL Server, which acts on them.
                for (var at = 0; at == 0 || at < reply.Length; at += 4088)
                {
                    var size = (int)Math.Min(4088, reply.Length - at);
                    var last = at + size == reply.Length;
                    stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 1, 0 }, 0, 8);
                    stream.Write(reply.GetBuffer(), at, size);
                }
            }
        }
    }

    private static void Batch(DbConnection connection, string sql, BinaryWriter writer)
    {
        try
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            using (command)
            using (var reader = command.ExecuteReader())
            {
                var sizes = new int[reader.FieldCount];
                long rows = sizes.Length > 0 ? 0 : reader.RecordsAffected;
                if (sizes.Length > 0)
                {
                    writer.Write((byte)0x81);
                    writer.Write((short)sizes.Length);
                }
                for (var i = 0; i < sizes.Length; i++)
                {
                    var type = reader.GetFieldType(i);
                    // Only bool and integer columns keep a numeric type; every other column, such
                    // as a double, is sent as text from ToString, unlike SQL Server, which reports
                    // each column's own type.
                    sizes[i] = type == typeof(bool) ? 1 : type == typeof(long) || type == typeof(int) ? 8 : 0;
                    writer.Write(new byte[] { 0, 0, 0, 0, 1, 0 });
                    writer.Write(sizes[i] == 1 ? new byte[] { 0x68, 1 } : sizes[i] == 8
                        ? new byte[] { 0x26, 8 } : new byte[] { 0xE7, 0x40, 0x1F, 9, 4, 0xD0, 0, 0x34 });
                    writer.Write((byte)reader.GetName(i).Length);
                    writer.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
                }
                for (; reader.Read(); rows++)
                {
                    writer.Write((byte)0xD1);
                    for (var i = 0; i < sizes.Length; i++)
                    {
                        var value = reader.GetValue(i);
                        if (sizes[i] > 0)
                        {
                            writer.Write((byte)(value is DBNull ? 0 : sizes[i]));
                            if (!(value is DBNull))
                                writer.Write(BitConverter.GetBytes(Convert.ToInt64(value)), 0, sizes[i]);
                        }
                        else
                        {
                            var bytes = Encoding.Unicode.GetBytes(value.ToString());
                            writer.Write((short)(value is DBNull ? -1 : bytes.Length));
                            writer.Write(bytes);
                        }
                    }
                }
                Done(writer, 0x10, sizes.Length > 0 ? 0xC1 : 0, rows);
            }
        }
        catch (DbException e)
        {
            writer.BaseStream.SetLength(0);
            writer.Write((byte)0xAA);
            writer.Write((short)(14 + 2 * e.Message.Length));
            writer.Write(e.ErrorCode);
            writer.Write(new byte[] { 1, 0x10 });
            writer.Write((short)e.Message.Length);
            writer.Write(Encoding.Unicode.GetBytes(e.Message));
            writer.Write((short)0);
            writer.Write(1);
            Done(writer, 2, 0, 0);
        }
    }

    private static void Done(BinaryWriter writer, short status, int command, long rows)
    {
        writer.Write((byte)0xFD);
        writer.Write(status);
        writer.Write((short)command);
        writer.Write(rows);
    }
}
