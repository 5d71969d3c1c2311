// Stand-in for the game server (gateway) that NetworkSystem talks to over TCP. Frames, big-endian:
// 2 bytes total length, 2 bytes zero, 2 bytes message type, 4 bytes uid, then the body. It answers
// the heartbeat (17 → 19) and N_ENTER_GAME (2009): when the body's md5(uid + playerid + key)
// matches the key LoginServer gave that uid, SC_LOGIN (2) carries uid, playerid and serverid back;
// otherwise N_KICK_PLAYER (2008) and the link is closed. Every other message is printed; a typed
// line "game TYPE TEXT" is sent to every client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public sealed class GameServer : IDisposable
{
    private const int CS_HEART_BEAT = 17;
    private const int SC_HEART_BEAT = 19;
    private const int SC_LOGIN = 2;
    private const int N_KICK_PLAYER = 2008;
    private const int N_ENTER_GAME = 2009;
    private const int HEADER = 10;

    public const int DefaultPort = 7100;

    private readonly TcpListener listener;
    private readonly List<TcpClient> clients = new List<TcpClient>();

    public GameServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public void Start()
    {
        listener.Start();
        Wire.StartThread(accept);
        Console.WriteLine("[game] listening on " + listener.LocalEndpoint);
    }

    public void Dispose()
    {
        listener.Stop();
        lock (clients)
        {
            foreach (TcpClient client in clients)
            {
                client.Close();
            }
            clients.Clear();
        }
    }

    // A typed line "game TYPE TEXT" sends message TYPE with the text as its body to every client.
    public void Typed(string line)
    {
        string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        int msgType;
        if (words.Length < 2 || words[0] != "game" || !int.TryParse(words[1], out msgType))
        {
            return;
        }
        byte[] frame = pack(msgType, 0, Encoding.UTF8.GetBytes(words.Length > 2 ? words[2] : string.Empty));
        lock (clients)
        {
            foreach (TcpClient client in clients)
            {
                Wire.Send(client, frame, Console.Out, "game");
            }
            Console.WriteLine(string.Format("[game] pushed {0} to {1} client(s)", msgType, clients.Count));
        }
    }

    private void accept()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            lock (clients)
            {
                clients.Add(client);
            }
            Wire.StartThread(() => serve(client));
        }
    }

    private void serve(TcpClient client)
    {
        Console.WriteLine("[game] client connected");
        NetworkStream stream = client.GetStream();
        byte[] header = new byte[HEADER];
        try
        {
            while (Wire.ReadFully(stream, header, HEADER))
            {
                int length = (header[0] << 8) | header[1];
                int msgType = (header[4] << 8) | header[5];
                int uid = (header[6] << 24) | (header[7] << 16) | (header[8] << 8) | header[9];
                if (length < HEADER)
                {
                    Console.WriteLine("[game] bad frame length " + length);
                    break;
                }
                byte[] body = new byte[length - HEADER];
                if (!Wire.ReadFully(stream, body, body.Length))
                {
                    break;
                }
                if (!answer(client, msgType, uid, body))
                {
                    break;
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("[game] " + e.Message);
        }
        lock (clients)
        {
            clients.Remove(client);
        }
        client.Close();
        Console.WriteLine("[game] client gone");
    }

    // False closes the link.
    private bool answer(TcpClient client, int msgType, int uid, byte[] body)
    {
        if (msgType == CS_HEART_BEAT)
        {
            Wire.Send(client, pack(SC_HEART_BEAT, uid, null), Console.Out, "game");
            return true;
        }
        if (msgType != N_ENTER_GAME)
        {
            Console.WriteLine(string.Format("[game] uid {0} sent {1}: {2} byte(s) {3}", uid, msgType, body.Length, BitConverter.ToString(body)));
            return true;
        }
        Dictionary<int, object> fields = Proto.Read(body);
        int enterUid = Proto.Int(fields, 1);
        int playerId = Proto.Int(fields, 2);
        int serverId = Proto.Int(fields, 4);
        string key = LoginServer.KeyOf(enterUid);
        string md5 = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(enterUid.ToString() + playerId.ToString() + key)));
        if (key == null || !md5.Equals(Proto.Text(fields, 7), StringComparison.OrdinalIgnoreCase))
        {
            Console.WriteLine(string.Format("[game] uid {0} not signed in: kicked", enterUid));
            Wire.Send(client, pack(N_KICK_PLAYER, enterUid, null), Console.Out, "game");
            return false;
        }
        Console.WriteLine(string.Format("[game] uid {0} player {1} entered server {2} ({3})", enterUid, playerId, serverId, Proto.Text(fields, 6)));
        Wire.Send(client, pack(SC_LOGIN, enterUid, Proto.Write(enterUid, playerId, serverId)), Console.Out, "game");
        return true;
    }

    private static byte[] pack(int msgType, int uid, byte[] body)
    {
        int bodyLength = body == null ? 0 : body.Length;
        byte[] frame = new byte[HEADER + bodyLength];
        frame[0] = (byte)(frame.Length >> 8);
        frame[1] = (byte)frame.Length;
        frame[4] = (byte)(msgType >> 8);
        frame[5] = (byte)msgType;
        frame[6] = (byte)(uid >> 24);
        frame[7] = (byte)(uid >> 16);
        frame[8] = (byte)(uid >> 8);
        frame[9] = (byte)uid;
        if (bodyLength > 0)
        {
            Array.Copy(body, 0, frame, HEADER, bodyLength);
        }
        return frame;
    }

    // The protocol-buffers wire format, as far as the messages above need it: varints and
    // length-delimited fields by number, and a message of varint fields 1, 2, 3.
    private static class Proto
    {
        public static Dictionary<int, object> Read(byte[] data)
        {
            Dictionary<int, object> fields = new Dictionary<int, object>();
            int pos = 0;
            while (pos < data.Length)
            {
                ulong tag = varint(data, ref pos);
                int wire = (int)(tag & 7);
                int field = (int)(tag >> 3);
                if (wire == 0)
                {
                    fields[field] = varint(data, ref pos);
                }
                else if (wire == 2)
                {
                    int length = (int)varint(data, ref pos);
                    fields[field] = Encoding.UTF8.GetString(data, pos, length);
                    pos += length;
                }
                else
                {
                    throw new InvalidDataException("wire type " + wire);
                }
            }
            return fields;
        }

        public static int Int(Dictionary<int, object> fields, int field)
        {
            object value;
            return fields.TryGetValue(field, out value) && value is ulong ? (int)(ulong)value : 0;
        }

        public static string Text(Dictionary<int, object> fields, int field)
        {
            object value;
            return fields.TryGetValue(field, out value) ? value as string : null;
        }

        public static byte[] Write(params int[] values)
        {
            MemoryStream stream = new MemoryStream();
            for (int i = 0; i < values.Length; i++)
            {
                writeVarint(stream, (ulong)((i + 1) << 3));
                writeVarint(stream, (ulong)(long)values[i]);
            }
            return stream.ToArray();
        }

        private static ulong varint(byte[] data, ref int pos)
        {
            ulong value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = data[pos++];
                value |= (ulong)(b & 0x7f) << shift;
                if (b < 0x80)
                {
                    return value;
                }
            }
        }

        private static void writeVarint(Stream stream, ulong value)
        {
            while (value >= 0x80)
            {
                stream.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            stream.WriteByte((byte)value);
        }
    }
}
