// Stand-in for the panel's SQL Server: a minimal TDS listener that answers the one query the
// service sends, "uspUsers_GetTopParentUserIdByUsername @userName" (as sp_executesql), from
// users.csv: one int row with the top parent's Id, or no row for an unknown user name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    public static class SqlServer
    {
        static readonly List<User> Users = User.Load();

        public static void Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Run(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    Run(() => Serve(client));
                }
            });
        }

        static void Run(ThreadStart work) => new Thread(work) { IsBackground = true }.Start();

        static void Serve(TcpClient client)
        {
            // Under Mono an exception on a listener thread ends the process, so a broken connection is dropped.
            try
            {
                using (client)
                using (var stream = client.GetStream())
                    for (var request = Read(stream, out var type); request != null; request = Read(stream, out type))
                        Write(stream, type == 0x12 ? PreLogin : type == 0x10 ? Login() : type == 0x03 ? Query(request) : Tokens(Done));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>One request, packet by packet up to the one whose status has the end-of-message bit.</summary>
        static byte[] Read(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            byte[] header;
            do
            {
                header = ReadExactly(stream, 8);
                if (header == null)
                {
                    type = 0;
                    return null;
                }
                var body = ReadExactly(stream, (header[2] << 8 | header[3]) - 8);
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return null;
            return buffer;
        }

        /// <summary>Sends a reply as one tabular-result packet.</summary>
        static void Write(Stream stream, byte[] payload)
        {
            var length = payload.Length + 8;
            var packet = new byte[] { 0x04, 0x01, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 }.Concat(payload).ToArray();
            stream.Write(packet, 0, packet.Length);
        }

        static byte[] Tokens(Action<BinaryWriter> write)
        {
            var buffer = new MemoryStream();
            write(new BinaryWriter(buffer));
            return buffer.ToArray();
        }

        static void Done(BinaryWriter w)
        {
            w.Write((byte)0xFD);
            w.Write(new byte[12]);
        }

        // Options VERSION, ENCRYPTION (0x02: not supported, so no TLS) and MARS (off), then their data.
        static readonly byte[] PreLogin =
            { 0x00, 0, 16, 0, 6, 0x01, 0, 22, 0, 1, 0x04, 0, 23, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00 };

        /// <summary>Any credentials are accepted: LOGINACK for TDS 7.4, the collation (LCID 0x0409), DONE.</summary>
        static byte[] Login() => Tokens(w =>
        {
            var name = Encoding.Unicode.GetBytes("SqlServer stand-in");
            w.Write((byte)0xAD);
            w.Write((ushort)(10 + name.Length));
            w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
            w.Write(name);
            w.Write(new byte[] { 15, 0, 0, 0, 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
            Done(w);
        });

        /// <summary>
        /// One nullable INTN(4) column (the client reads a non-nullable one as fixed length), with one
        /// row when the user name is known.
        /// </summary>
        static byte[] Query(byte[] rpc)
        {
            var topParentId = User.TopParentId(Users, Parameter(rpc, "@userName"));
            return Tokens(w =>
            {
                w.Write(new byte[] { 0x81, 1, 0, 0, 0, 0, 0, 1, 0, 0x26, 4, 0 });
                if (topParentId != null)
                {
                    w.Write(new byte[] { 0xD1, 4 });
                    w.Write(topParentId.Value);
                }
                Done(w);
            });
        }

        /// <summary>The value of a named NVARCHAR parameter of an RPC request.</summary>
        static string Parameter(byte[] rpc, string name)
        {
            var r = new BinaryReader(new MemoryStream(rpc));
            r.BaseStream.Position = r.ReadInt32();
            var procedureNameLength = r.ReadUInt16();
            r.ReadBytes(procedureNameLength == 0xFFFF ? 4 : procedureNameLength * 2 + 2);
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                var parameter = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadBytes(9);
                var length = r.ReadUInt16();
                var value = length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
                if (parameter == name)
                    return value;
            }
            return null;
        }
    }
}
