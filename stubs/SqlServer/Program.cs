// Stand-in for SQL Server (it can't be had on this machine): a TDS 7.4 listener on 127.0.0.1 that runs
// every statement it is sent for real on a SQLite file through Mono.Data.Sqlite, translating only the
// T-SQL that this program sends. Usage: mono SqlServer.exe <port> <database file> <schema script>;
// a new database file is created from the schema script.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        static string connectionString;

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            bool isNew = !File.Exists(args[1]);
            connectionString = "Data Source=" + args[1];
            if (isNew)
            {
                using (SqliteConnection db = Open())
                    foreach (string statement in Split(File.ReadAllText(args[2])))
                        using (SqliteCommand cmd = new SqliteCommand(Translate(statement), db))
                            cmd.ExecuteNonQuery();
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, database {1}", port, args[1]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }

        internal static SqliteConnection Open()
        {
            SqliteConnection db = new SqliteConnection(connectionString);
            db.Open();
            using (SqliteCommand cmd = new SqliteCommand("PRAGMA busy_timeout = 10000", db))
                cmd.ExecuteNonQuery();
            return db;
        }

        /// <summary>Splits a batch on the semicolons that stand outside quotes.</summary>
        internal static List<string> Split(string sql)
        {
            List<string> statements = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i <= sql.Length; i++)
            {
                if (i < sql.Length && sql[i] == '\'')
                    quoted = !quoted;
                else if (i == sql.Length || (sql[i] == ';' && !quoted))
                {
                    string statement = sql.Substring(start, i - start).Trim();
                    if (statement.Length > 0)
                        statements.Add(statement);
                    start = i + 1;
                }
            }
            return statements;
        }

        static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);

        /// <summary>Rewrites the T-SQL that SQLite does not take.</summary>
        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"@@ROWCOUNT\b", "changes()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+(NOT\s+NULL\s+)?PRIMARY\s+KEY", "INTEGER PRIMARY KEY", RegexOptions.IgnoreCase);
            // SQLite's NOCASE folds only ASCII letters, so text with other letters still compares
            // case-sensitively, unlike SQL Server's default collation.
            if (Regex.IsMatch(sql, @"\bCREATE\s+TABLE\b", RegexOptions.IgnoreCase))
            {
                // Text compares case-insensitively, and a table keyed by text is stored in key order, as
                // under SQL Server's default collation and clustered primary key.
                sql = Regex.Replace(sql, @"\b(n?(var)?char\s*\(\s*\d+\s*\)|ntext)", "$1 COLLATE NOCASE", RegexOptions.IgnoreCase);
                if (!sql.Contains("INTEGER PRIMARY KEY"))
                    sql += " WITHOUT ROWID";
            }
            Match top;
            // Only TOP with a literal count in parentheses is rewritten. TOP n without
            // parentheses, or TOP (@n), both of which SQL Server accepts, reach SQLite unchanged.
            while ((top = Top.Match(sql)).Success)
            {
                // LIMIT goes at the end of the SELECT that TOP starts: where its enclosing parenthesis closes.
                int depth = 0, end = top.Index;
                for (; end < sql.Length && depth >= 0; end++)
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                if (depth < 0)
                    end--;
                sql = sql.Substring(0, top.Index) + "SELECT" + sql.Substring(top.Index + top.Length, end - top.Index - top.Length)
                    + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
            }
            return sql;
        }
    }

    /// <summary>One client connection: reads TDS messages and answers them from the SQLite file.</summary>
    class Session
    {
        const byte NVarChar = 0xE7, IntN = 0x26, BitN = 0x68, MoneyN = 0x6E, DateTimeN = 0x6F, FloatN = 0x6D;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly byte[] TransactionId = { 1, 0, 0, 0, 0, 0, 0, 0 };

        readonly TcpClient client;
        readonly NetworkStream stream;
        MemoryStream output;
        BinaryWriter w;
        SqliteConnection db;

        public Session(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                using (db = Program.Open())
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(out type)) != null)
                    {
                        output = new MemoryStream();
                        w = new BinaryWriter(output, Encoding.Unicode);
                        switch (type)
                        {
                            case 0x12: PreLogin(); break;
                            case 0x10: Login(); break;
                            case 0x01: Batch(message); break;
                            case 0x03: Rpc(message); break;
                            case 0x0E: Transaction(message); break;
                            case 0x06: Done(0xFD, 0x20, 0); break;
                        }
                        Send();
                    }
                }
            }
            catch (IOException) { }
            catch (Exception ex) { Console.WriteLine(ex); }
            finally { client.Close(); }
        }

        byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(header))
                    return null;
                type = header[0];
                byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(payload))
                    return null;
                message.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        bool ReadFully(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        void Send()
        {
            byte[] data = output.ToArray();
            int offset = 0;
            do
            {
                int size = Math.Min(4088, data.Length - offset);
                bool last = offset + size == data.Length;
                byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 1, 0 };
                stream.Write(header, 0, 8);
                stream.Write(data, offset, size);
                offset += size;
            } while (offset < data.Length);
        }

        void PreLogin()
        {
            // VERSION, ENCRYPTION = not supported (the session stays in clear text), INSTOPT, MARS off.
            byte[] options = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                11, 0, 0x08, 0x34, 0, 0, 0x02, 0x00, 0x00 };
            w.Write(options);
        }

        /// <summary>
        /// Any login succeeds because the message is never read: credentials and the requested
        /// database are ignored, and northwind is always reported. SQL Server checks the login and
        /// opens the database it names.
        /// </summary>
        void Login()
        {
            EnvChange(1, "northwind", "master");
            Token(0xE3, () => { w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0); });
            EnvChange(2, "us_english", "");
            Token(0xAD, () =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0, 0, 0x04 });
                BVarChar("Microsoft SQL Server");
                w.Write(new byte[] { 11, 0, 0x08, 0x34 });
            });
            EnvChange(4, "8000", "4096");
            Done(0xFD, 0, 0);
        }

        void Transaction(byte[] message)
        {
            // Only begin (5) and commit (7) are told apart, and every other request, a save point
            // included, rolls back. Every transaction also gets the same fixed descriptor, whereas
            // SQL Server keeps save points and gives each transaction its own descriptor.
            int request = BitConverter.ToUInt16(message, BitConverter.ToInt32(message, 0));
            string sql = request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK";
            try
            {
                Execute(sql, null);
            }
            catch (Exception ex)
            {
                Error(ex.Message);
                Done(0xFD, 0x02, 0);
                return;
            }
            Token(0xE3, () =>
            {
                w.Write((byte)(request == 5 ? 8 : request == 7 ? 9 : 10));
                if (request == 5) { w.Write((byte)8); w.Write(TransactionId); w.Write((byte)0); }
                else { w.Write((byte)0); w.Write((byte)8); w.Write(TransactionId); }
            });
            Done(0xFD, 0, 0);
        }

        void Batch(byte[] message)
        {
            int start = BitConverter.ToInt32(message, 0);
            Run(Encoding.Unicode.GetString(message, start, message.Length - start), null, 0xFD);
        }

        void Rpc(byte[] message)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            r.ReadBytes(r.ReadInt32() - 4);
            // Only sp_executesql calls are served. Any other procedure throws, and Run then closes
            // the connection, where SQL Server would run the procedure.
            if (r.ReadUInt16() != 0xFFFF || r.ReadUInt16() != 10)
                throw new NotSupportedException("only sp_executesql is served");
            r.ReadUInt16();
            string sql = null;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int index = 0; r.BaseStream.Position < r.BaseStream.Length; index++)
            {
                string name = new string(r.ReadChars(r.ReadByte()));
                r.ReadByte();
                object value = ReadValue(r);
                if (index == 0)
                    sql = (string)value;
                else if (index > 1)
                    parameters[name] = value;
            }
            Run(sql, parameters, 0xFF);
            Token(0x79, () => w.Write(0));
            Done(0xFE, 0, 0);
        }

        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                    bool unicode = type == 0xE7 || type == 0xEF;
                    ushort max = r.ReadUInt16();
                    r.ReadBytes(5);
                    byte[] bytes;
                    if (max == 0xFFFF)
                    {
                        if (r.ReadUInt64() == ulong.MaxValue)
                            return null;
                        MemoryStream chunks = new MemoryStream();
                        for (int size; (size = r.ReadInt32()) != 0; )
                            chunks.Write(r.ReadBytes(size), 0, size);
                        bytes = chunks.ToArray();
                    }
                    else
                    {
                        ushort length = r.ReadUInt16();
                        if (length == 0xFFFF)
                            return null;
                        bytes = r.ReadBytes(length);
                    }
                    return unicode ? Encoding.Unicode.GetString(bytes) : Encoding.ASCII.GetString(bytes);
                case 0x63:
                    r.ReadInt32();
                    r.ReadBytes(5);
                    int textLength = r.ReadInt32();
                    return textLength < 0 ? null : Encoding.Unicode.GetString(r.ReadBytes(textLength));
                case 0x6A: case 0x6C:
                    r.ReadByte();
                    r.ReadByte();
                    byte scale = r.ReadByte();
                    int numericLength = r.ReadByte();
                    if (numericLength == 0)
                        return null;
                    bool positive = r.ReadByte() == 1;
                    byte[] magnitude = r.ReadBytes(numericLength - 1);
                    decimal number = 0;
                    for (int i = magnitude.Length - 1; i >= 0; i--)
                        number = number * 256 + magnitude[i];
                    number /= (decimal)Math.Pow(10, scale);
                    return positive ? number : -number;
            }
            r.ReadByte();
            int n = r.ReadByte();
            if (n == 0)
                return null;
            switch (type)
            {
                case IntN: return n == 1 ? r.ReadByte() : n == 2 ? r.ReadInt16() : n == 4 ? r.ReadInt32() : (object)r.ReadInt64();
                case BitN: return r.ReadByte() != 0;
                case FloatN: return n == 4 ? r.ReadSingle() : r.ReadDouble();
                case MoneyN:
                    long money = n == 4 ? r.ReadInt32() : ((long)r.ReadInt32() << 32) | r.ReadUInt32();
                    return money / 10000m;
                case DateTimeN:
                    if (n == 4)
                        return new DateTime(1900, 1, 1).AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
                    return new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() * 10 / 3.0);
            }
            throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }

        /// <summary>Runs each statement of the text; done is DONE for a batch, DONEINPROC for an RPC.</summary>
        void Run(string text, Dictionary<string, object> parameters, byte done)
        {
            List<string> statements = Program.Split(text);
            for (int i = 0; i < statements.Count; i++)
            {
                ushort more = (ushort)(i < statements.Count - 1 || done == 0xFF ? 0x01 : 0);
                try
                {
                    Done(done, (ushort)(0x10 | more), Execute(Program.Translate(statements[i]), parameters));
                }
                catch (Exception ex)
                {
                    Error(ex.Message);
                    Done(done, (ushort)(0x02 | more), 0);
                    return;
                }
            }
            if (statements.Count == 0)
                Done(done, 0, 0);
        }

        /// <summary>Runs one statement, writes its rows if it has any, and returns its row count.</summary>
        long Execute(string sql, Dictionary<string, object> parameters)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, db))
            {
                if (parameters != null)
                    foreach (KeyValuePair<string, object> p in parameters)
                        if (sql.IndexOf(p.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                            cmd.Parameters.AddWithValue(p.Key, p.Value is decimal ? (object)(double)(decimal)p.Value : p.Value ?? DBNull.Value);
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                        return reader.RecordsAffected;
                    byte[] types = new byte[reader.FieldCount];
                    for (int i = 0; i < types.Length; i++)
                        types[i] = TypeOf(reader.GetDataTypeName(i) == "" ? reader.GetFieldType(i).Name : reader.GetDataTypeName(i));
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[types.Length];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.IsDBNull(i) ? null : Value(reader, i, types[i]);
                        rows.Add(row);
                    }
                    Token(0x81, () =>
                    {
                        w.Write((ushort)types.Length);
                        for (int i = 0; i < types.Length; i++)
                        {
                            w.Write(0);
                            w.Write((ushort)0x0001);
                            w.Write(types[i]);
                            // Types are reported by kind, not as declared, unlike SQL Server.
                            // Every text column is described as nvarchar(8000), every integer as a
                            // 4-byte int, and every decimal as 8-byte money. As a result,
                            // WriteValue rounds decimals to four places.
                            if (types[i] == NVarChar) { w.Write((ushort)8000); w.Write(Collation); }
                            else w.Write((byte)(types[i] == BitN ? 1 : 8 >> (types[i] == IntN ? 1 : 0)));
                            BVarChar(reader.GetName(i));
                        }
                    });
                    foreach (object[] row in rows)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < row.Length; i++)
                            WriteValue(types[i], row[i]);
                    }
                    return rows.Count;
                }
            }
        }

        static byte TypeOf(string declared)
        {
            declared = (declared ?? "").ToLowerInvariant();
            if (declared.Contains("money") || declared.Contains("decimal") || declared.Contains("numeric")) return MoneyN;
            if (declared.Contains("int")) return IntN;
            if (declared == "bit") return BitN;
            if (declared.Contains("date") || declared.Contains("time")) return DateTimeN;
            if (declared.Contains("real") || declared.Contains("float") || declared.Contains("double")) return FloatN;
            return NVarChar;
        }

        static object Value(SqliteDataReader reader, int i, byte type)
        {
            switch (type)
            {
                case IntN: return Convert.ToInt32(reader.GetValue(i));
                case BitN: return Convert.ToBoolean(reader.GetValue(i));
                case MoneyN: return Convert.ToDecimal(reader.GetValue(i));
                case FloatN: return Convert.ToDouble(reader.GetValue(i));
                case DateTimeN: return reader.GetDateTime(i);
            }
            return Convert.ToString(reader.GetValue(i));
        }

        void WriteValue(byte type, object value)
        {
            if (type == NVarChar)
            {
                if (value == null) { w.Write((ushort)0xFFFF); return; }
                byte[] text = Encoding.Unicode.GetBytes((string)value);
                w.Write((ushort)text.Length);
                w.Write(text);
                return;
            }
            if (value == null) { w.Write((byte)0); return; }
            switch (type)
            {
                case IntN: w.Write((byte)4); w.Write((int)value); break;
                case BitN: w.Write((byte)1); w.Write((bool)value ? (byte)1 : (byte)0); break;
                case FloatN: w.Write((byte)8); w.Write((double)value); break;
                case MoneyN:
                    long money = (long)decimal.Round((decimal)value * 10000);
                    w.Write((byte)8); w.Write((int)(money >> 32)); w.Write((uint)money);
                    break;
                case DateTimeN:
                    TimeSpan since = (DateTime)value - new DateTime(1900, 1, 1);
                    w.Write((byte)8); w.Write(since.Days);
                    w.Write((uint)Math.Round((since - TimeSpan.FromDays(since.Days)).TotalMilliseconds * 0.3));
                    break;
            }
        }

        void Token(byte token, Action body)
        {
            MemoryStream outer = output;
            output = new MemoryStream();
            w = new BinaryWriter(output, Encoding.Unicode);
            body();
            byte[] data = output.ToArray();
            output = outer;
            w = new BinaryWriter(output, Encoding.Unicode);
            w.Write(token);
            if (token != 0x81 && token != 0x79)
                w.Write((ushort)data.Length);
            w.Write(data);
        }

        void EnvChange(byte type, string value, string old)
        {
            Token(0xE3, () => { w.Write(type); BVarChar(value); BVarChar(old); });
        }

        void Error(string message)
        {
            Token(0xAA, () =>
            {
                // Every error goes out as number 50000, state 1, class 16 with SQLite's message,
                // not SQL Server's own error numbers. Code that tests SqlException.Number
                // therefore only ever sees 50000.
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                BVarChar("stand-in");
                BVarChar("");
                w.Write(1);
            });
        }

        void Done(byte token, ushort status, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }

        void BVarChar(string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
