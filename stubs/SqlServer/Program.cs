// Stand-in for SQL Server: a TDS 7.4 server without encryption on 127.0.0.1 that runs the T-SQL it
// is sent on SQLite (Engine.cs). Usage: SqlServer <port> <schema.sql>. Each database named at login
// is made on first use, in a folder that is emptied at start, and given the schema file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static string dataDirectory, schemaFile;

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            schemaFile = Path.GetFullPath(args[1]);
            dataDirectory = Path.Combine(Path.GetTempPath(), "sqlserver-stand-in-" + port);
            if (Directory.Exists(dataDirectory)) Directory.Delete(dataDirectory, true);
            Directory.CreateDirectory(dataDirectory);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            Engine engine = null;
            long transaction = 0;
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    byte type;
                    byte[] message;
                    while ((message = Read(stream, out type)) != null)
                    {
                        Writer reply = new Writer();
                        switch (type)
                        {
                            case 0x12: // PRELOGIN: version, and encryption not supported
                                reply.Bytes(0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2);
                                break;
                            case 0x10: // LOGIN7
                                // Only the database name is read from LOGIN7. The user name and
                                // password are never looked at, so every login succeeds, unlike
                                // SQL Server, which rejects wrong credentials.
                                string database = Utf16(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70));
                                if (database == "") database = "master";
                                engine = new Engine(dataDirectory, database, schemaFile);
                                reply.EnvChange(1, database, "master");
                                reply.Byte(0xE3).UShort(8).Byte(7).Byte(5).Bytes(Writer.Collation).Byte(0);
                                Writer ack = new Writer().Byte(1).Bytes(0x74, 0, 0, 4).BVarChar("SQL Server stand-in").Bytes(16, 0, 0, 0);
                                reply.Byte(0xAD).UShort(ack.Length).Bytes(ack.ToArray());
                                reply.Done(0xFD, 0, 0);
                                break;
                            case 0x01: // SQL batch
                                int start = Headers(message);
                                Answer(reply, engine, Utf16(message, start, (message.Length - start) / 2), new Dictionary<string, object>(), false);
                                break;
                            case 0x03: // RPC: sp_executesql
                                Dictionary<string, object> parameters;
                                string sql = ReadRpc(message, Headers(message), out parameters);
                                Answer(reply, engine, sql, parameters, true);
                                break;
                            case 0x0E: // transaction manager: begin, commit, rollback
                                int request = BitConverter.ToUInt16(message, Headers(message));
                                // Only request 5 (begin) starts a transaction. Every other request
                                // ends the current one, as a commit for 7 and a rollback
                                // otherwise. The isolation level and name that a begin request
                                // carries are ignored, unlike SQL Server.
                                byte[] descriptor = BitConverter.GetBytes(request == 5 ? ++transaction : transaction);
                                if (request == 5)
                                {
                                    engine.Execute("BEGIN");
                                    engine.InTransaction = true;
                                    reply.Byte(0xE3).UShort(11).Byte(8).Byte(8).Bytes(descriptor).Byte(0);
                                }
                                else
                                {
                                    if (engine.InTransaction) engine.Execute(request == 7 ? "COMMIT" : "ROLLBACK");
                                    engine.InTransaction = false;
                                    reply.Byte(0xE3).UShort(11).Byte((byte)(request == 7 ? 9 : 10)).Byte(0).Byte(8).Bytes(descriptor);
                                }
                                reply.Done(0xFD, 0, 0);
                                break;
                            case 0x06: // attention
                                // Attention cancels nothing here, since each batch was answered in
                                // full before this message was read. The stub only acknowledges
                                // it, whereas SQL Server stops the request that is running.
                                reply.Done(0xFD, 0x20, 0);
                                break;
                            default:
                                return;
                        }
                        Send(stream, reply.ToArray());
                    }
                }
            }
            catch (IOException) { }
            catch (Exception e)
            {
                // A connection that breaks ends only itself, not the server.
                Console.Error.WriteLine(e.Message);
            }
            finally
            {
                if (engine != null) engine.Close();
            }
        }

        /// <summary>Runs a batch and writes its result sets and counts, or the error that stopped it.</summary>
        static void Answer(Writer reply, Engine engine, string sql, Dictionary<string, object> parameters, bool rpc)
        {
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            try
            {
                foreach (Result result in engine.Run(sql, parameters))
                {
                    if (result.Names != null) reply.ResultSet(result);
                    reply.Done(done, 0x11, result.Count);
                }
            }
            catch (IOException) { }
            catch (Exception e)
            {
                SqlError error = e as SqlError;
                Writer token = new Writer().Int(error != null ? error.Number : 50000).Byte(1).Byte(16)
                    .UShort(e.Message.Length).Bytes(Encoding.Unicode.GetBytes(e.Message)).BVarChar("stand-in").BVarChar("").Int(1);
                reply.Byte(0xAA).UShort(token.Length).Bytes(token.ToArray());
                reply.Done(done, 0x02, 0);
            }
            reply.Done(rpc ? (byte)0xFE : (byte)0xFD, 0, 0);
        }

        /// <summary>The offset past ALL_HEADERS.</summary>
        static int Headers(byte[] message) { return BitConverter.ToInt32(message, 0); }

        static string Utf16(byte[] data, int offset, int chars) { return Encoding.Unicode.GetString(data, offset, chars * 2); }

        /// <summary>Reads sp_executesql's statement and the values of its parameters.</summary>
        static string ReadRpc(byte[] m, int p, out Dictionary<string, object> parameters)
        {
            int nameLength = BitConverter.ToUInt16(m, p);
            p += 2 + (nameLength == 0xFFFF ? 2 : nameLength * 2) + 2;
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
            while (p < m.Length)
            {
                string name = Utf16(m, p + 1, m[p]);
                p += 1 + m[p] * 2 + 1;
                values.Add(new KeyValuePair<string, object>(name, ReadValue(m, ref p)));
            }
            parameters = values.Skip(2).ToDictionary(v => v.Key, v => v.Value);
            return (string)values[0].Value;
        }

        static object ReadValue(byte[] m, ref int p)
        {
            byte type = m[p++];
            switch (type)
            {
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: // NVARCHAR, VARCHAR, NCHAR, CHAR
                    int max = BitConverter.ToUInt16(m, p);
                    p += 7;
                    byte[] bytes;
                    if (max == 0xFFFF)
                    {
                        long total = BitConverter.ToInt64(m, p);
                        p += 8;
                        if (total == -1) return null;
                        MemoryStream chunks = new MemoryStream();
                        for (int chunk; (chunk = BitConverter.ToInt32(m, p)) != 0; p += 4 + chunk) chunks.Write(m, p + 4, chunk);
                        p += 4;
                        bytes = chunks.ToArray();
                    }
                    else
                    {
                        int length = BitConverter.ToUInt16(m, p);
                        p += 2;
                        if (length == 0xFFFF) return null;
                        bytes = m.Skip(p).Take(length).ToArray();
                        p += length;
                    }
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                case 0x6A: case 0x6C: // DECIMAL, NUMERIC
                    byte scale = m[p + 2];
                    p += 3;
                    int size = m[p++];
                    if (size == 0) return null;
                    decimal number = new decimal(BitConverter.ToInt32(m, p + 1), size > 5 ? BitConverter.ToInt32(m, p + 5) : 0, size > 9 ? BitConverter.ToInt32(m, p + 9) : 0, m[p] == 0, scale);
                    p += size;
                    // Decimal and numeric parameters reach the engine as double, so digits beyond
                    // double precision are lost, unlike SQL Server, which keeps the exact decimal.
                    return (double)number;
                default: // INTN, BITN, FLTN, MONEYN, DATETIMN
                    p++;
                    int n = m[p++];
                    p += n;
                    if (n == 0) return null;
                    if (type == 0x6F && n == 8)
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, p - 8)).AddMilliseconds(BitConverter.ToUInt32(m, p - 4) * 10 / 3).ToString("yyyy-MM-dd HH:mm:ss");
                    if (type == 0x6D) return n == 4 ? BitConverter.ToSingle(m, p - 4) : BitConverter.ToDouble(m, p - 8);
                    if (type == 0x6E) return (n == 4 ? BitConverter.ToInt32(m, p - 4) : ((long)BitConverter.ToInt32(m, p - 8) << 32 | BitConverter.ToUInt32(m, p - 4))) / 10000.0;
                    if (type == 0x26 || type == 0x68) return n == 1 ? m[p - 1] : n == 2 ? BitConverter.ToInt16(m, p - 2) : n == 4 ? BitConverter.ToInt32(m, p - 4) : BitConverter.ToInt64(m, p - 8);
                    throw new SqlError(8016, "The stand-in does not take parameters of TDS type 0x" + type.ToString("X2") + ".");
            }
        }

        /// <summary>Reads one message, packet by packet; null at the end of the stream.</summary>
        static byte[] Read(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!Fill(stream, header)) return null;
                type = header[0];
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(stream, body)) return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 1) != 0) return message.ToArray();
            }
        }

        static bool Fill(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
            return true;
        }

        static void Send(Stream stream, byte[] data)
        {
            // Replies are always cut into 4096-byte packets, because the stub neither reads nor
            // confirms the packet size asked for at login, as SQL Server does.
            const int size = 4096 - 8;
            for (int offset = 0, id = 1; offset < data.Length || offset == 0; offset += size, id++)
            {
                int length = Math.Min(size, data.Length - offset);
                bool last = offset + length >= data.Length;
                stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, (byte)id, 0 }, 0, 8);
                stream.Write(data, offset, length);
                if (last) break;
            }
        }
    }

    /// <summary>Writes TDS tokens.</summary>
    sealed class Writer
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream data = new MemoryStream();

        public int Length { get { return (int)data.Length; } }
        public byte[] ToArray() { return data.ToArray(); }
        public Writer Byte(byte b) { data.WriteByte(b); return this; }
        public Writer Bytes(params byte[] b) { data.Write(b, 0, b.Length); return this; }
        public Writer UShort(int v) { return Bytes(BitConverter.GetBytes((ushort)v)); }
        public Writer Int(int v) { return Bytes(BitConverter.GetBytes(v)); }
        public Writer BVarChar(string s) { return Byte((byte)s.Length).Bytes(Encoding.Unicode.GetBytes(s)); }

        public Writer EnvChange(byte type, string value, string old)
        {
            Writer change = new Writer().Byte(type).BVarChar(value).BVarChar(old);
            return Byte(0xE3).UShort(change.Length).Bytes(change.ToArray());
        }

        public Writer Done(byte token, int status, long count)
        {
            return Byte(token).UShort(status).UShort(0).Bytes(BitConverter.GetBytes(count));
        }

        /// <summary>
        /// COLMETADATA and ROWs. Each column's type comes from the type it was declared with, else
        /// from its values: integers that fit are int, as SQL Server's would be.
        /// </summary>
        public void ResultSet(Result result)
        {
            int columns = result.Names.Length;
            char[] kinds = new char[columns];
            Byte(0x81).UShort(columns);
            for (int c = 0; c < columns; c++)
            {
                kinds[c] = Kind(result.DeclaredTypes[c], result.Rows.Select(r => r[c]).Where(v => v != null).ToList());
                Int(0).UShort(1);
                // Money, decimal and numeric columns go out as float, and text or unrecognised
                // columns as nvarchar(max), unlike SQL Server, which describes each column by its
                // declared type.
                switch (kinds[c])
                {
                    case 'i': Byte(0x26).Byte(4); break;
                    case 'l': Byte(0x26).Byte(8); break;
                    case 'b': Byte(0x68).Byte(1); break;
                    case 'f': Byte(0x6D).Byte(8); break;
                    case 'd': Byte(0x6F).Byte(8); break;
                    default: Byte(0xE7).UShort(0xFFFF).Bytes(Collation); break;
                }
                BVarChar(result.Names[c]);
            }
            foreach (object[] row in result.Rows)
            {
                Byte(0xD1);
                for (int c = 0; c < columns; c++)
                {
                    object v = row[c];
                    if (v == null)
                    {
                        if (kinds[c] == 's') Bytes(BitConverter.GetBytes(-1L)); else Byte(0);
                        continue;
                    }
                    switch (kinds[c])
                    {
                        case 'i': Byte(4).Int(Convert.ToInt32(v)); break;
                        case 'l': Byte(8).Bytes(BitConverter.GetBytes(Convert.ToInt64(v))); break;
                        case 'b': Byte(1).Byte(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
                        case 'f': Byte(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture))); break;
                        case 'd':
                            DateTime t = DateTime.Parse((string)v, CultureInfo.InvariantCulture);
                            Byte(8).Int((t.Date - new DateTime(1900, 1, 1)).Days).Bytes(BitConverter.GetBytes((uint)(t.TimeOfDay.TotalMilliseconds * 3 / 10)));
                            break;
                        default:
                            byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                            Bytes(BitConverter.GetBytes((long)text.Length));
                            if (text.Length > 0) Int(text.Length).Bytes(text);
                            Int(0);
                            break;
                    }
                }
            }
        }

        static char Kind(string declared, List<object> values)
        {
            string d = (declared ?? "").ToLowerInvariant();
            bool integers = values.All(v => v is long), fit = values.All(v => v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue);
            DateTime date;
            if (d.Contains("bit") && integers) return 'b';
            if (d.Contains("date") || d.Contains("time"))
                return values.All(v => v is string && DateTime.TryParse((string)v, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) ? 'd' : 's';
            if (d.Contains("char") || d.Contains("text")) return 's';
            if (integers && (d.Contains("int") || !d.Contains("money") && !d.Contains("dec") && !d.Contains("num") && !d.Contains("float") && !d.Contains("real")))
                return fit && d != "bigint" ? 'i' : 'l';
            return values.All(v => v is long || v is double) ? 'f' : 's';
        }
    }
}
