// Stand-in for the battle server that NetSystem connects to, over TCP and over UDP on the same
// port. TCP frames, big-endian: 2 bytes length of what follows, 2 bytes message type, body.
// UDP datagrams start with a type byte: Sync (1) is answered with SyncAck (2) and opens a
// session, Data (3) carries a package of the reliable layer (a copy of the client's Rudp, below),
// Fin (4) ends the session. Inside, a message is 2 bytes type then body, as over TCP. Every
// message a client sends is relayed to every client in the battle, the sender too.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class BattleServer : IDisposable
{
    private const byte Sync = 1;
    private const byte SyncAck = 2;
    private const byte Data = 3;
    private const byte Fin = 4;

    public const int DefaultPort = 7200;

    private class Session
    {
        public Rudp U = new Rudp();
        public MemoryStream input = new MemoryStream();
    }

    private readonly TcpListener listener;
    private readonly Socket udp;
    private readonly List<TcpClient> tcpClients = new List<TcpClient>();
    private readonly Dictionary<EndPoint, Session> sessions = new Dictionary<EndPoint, Session>();
    private volatile bool running;

    public BattleServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        udp.Bind(new IPEndPoint(IPAddress.Loopback, port));
    }

    public void Start()
    {
        running = true;
        listener.Start();
        Wire.StartThread(acceptTcp);
        Wire.StartThread(readUdp);
        Wire.StartThread(tickUdp);
        Console.WriteLine("[battle] listening on tcp and udp " + listener.LocalEndpoint);
    }

    public void Dispose()
    {
        running = false;
        listener.Stop();
        udp.Close();
        lock (tcpClients)
        {
            foreach (TcpClient client in tcpClients)
            {
                client.Close();
            }
        }
    }

    private void relay(string from, int msgType, byte[] body)
    {
        Console.WriteLine(string.Format("[battle] {0} sent {1}: {2} byte(s)", from, msgType, body.Length));
        byte[] message = new byte[body.Length + 2];
        message[0] = (byte)(msgType >> 8);
        message[1] = (byte)msgType;
        Array.Copy(body, 0, message, 2, body.Length);
        byte[] frame = new byte[message.Length + 2];
        frame[0] = (byte)(message.Length >> 8);
        frame[1] = (byte)message.Length;
        Array.Copy(message, 0, frame, 2, message.Length);
        lock (tcpClients)
        {
            foreach (TcpClient client in tcpClients)
            {
                try
                {
                    client.GetStream().Write(frame, 0, frame.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[battle] tcp send failed: " + e.Message);
                }
            }
        }
        lock (sessions)
        {
            foreach (Session session in sessions.Values)
            {
                session.U.Send(message, message.Length);
            }
        }
    }

    private void acceptTcp()
    {
        while (running)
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
            lock (tcpClients)
            {
                tcpClients.Add(client);
            }
            Wire.StartThread(() => serveTcp(client));
        }
    }

    private void serveTcp(TcpClient client)
    {
        string name = "tcp " + client.Client.RemoteEndPoint;
        Console.WriteLine("[battle] " + name + " connected");
        NetworkStream stream = client.GetStream();
        byte[] size = new byte[2];
        try
        {
            while (Wire.ReadFully(stream, size, 2))
            {
                byte[] message = new byte[(size[0] << 8) | size[1]];
                if (message.Length < 2 || !Wire.ReadFully(stream, message, message.Length))
                {
                    break;
                }
                byte[] body = new byte[message.Length - 2];
                Array.Copy(message, 2, body, 0, body.Length);
                relay(name, (message[0] << 8) | message[1], body);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("[battle] " + e.Message);
        }
        lock (tcpClients)
        {
            tcpClients.Remove(client);
        }
        client.Close();
        Console.WriteLine("[battle] " + name + " gone");
    }

    private void readUdp()
    {
        byte[] buffer = new byte[2048];
        while (running)
        {
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            int n;
            try
            {
                n = udp.ReceiveFrom(buffer, ref from);
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                    continue;
                }
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            if (n < 1)
            {
                continue;
            }
            lock (sessions)
            {
                Session session;
                sessions.TryGetValue(from, out session);
                if (buffer[0] == Sync)
                {
                    if (session == null)
                    {
                        sessions[from] = new Session();
                        Console.WriteLine("[battle] udp " + from + " connected");
                    }
                    sendTo(new byte[] { SyncAck }, from);
                }
                else if (buffer[0] == Data && session != null)
                {
                    session.input.Write(buffer, 1, n - 1);
                }
                else if (buffer[0] == Fin && session != null)
                {
                    sessions.Remove(from);
                    Console.WriteLine("[battle] udp " + from + " gone");
                }
            }
        }
    }

    // Every 10 ms: each session's reliable layer takes what came in and gives what to send; the
    // messages it completed are relayed.
    private void tickUdp()
    {
        while (running)
        {
            Thread.Sleep(10);
            List<KeyValuePair<EndPoint, byte[]>> messages = new List<KeyValuePair<EndPoint, byte[]>>();
            lock (sessions)
            {
                foreach (KeyValuePair<EndPoint, Session> pair in new List<KeyValuePair<EndPoint, Session>>(sessions))
                {
                    Session session = pair.Value;
                    byte[] input = session.input.ToArray();
                    session.input.SetLength(0);
                    List<byte[]> packages = session.U.Update(input, input.Length);
                    if (session.U.Crashed)
                    {
                        sessions.Remove(pair.Key);
                        Console.WriteLine("[battle] udp " + pair.Key + " lost");
                        continue;
                    }
                    foreach (byte[] package in packages)
                    {
                        byte[] datagram = new byte[package.Length + 1];
                        datagram[0] = Data;
                        package.CopyTo(datagram, 1);
                        sendTo(datagram, pair.Key);
                    }
                    byte[] message;
                    while ((message = session.U.Recv()) != null)
                    {
                        messages.Add(new KeyValuePair<EndPoint, byte[]>(pair.Key, message));
                    }
                }
            }
            foreach (KeyValuePair<EndPoint, byte[]> pair in messages)
            {
                byte[] message = pair.Value;
                if (message.Length < 2)
                {
                    continue;
                }
                byte[] body = new byte[message.Length - 2];
                Array.Copy(message, 2, body, 0, body.Length);
                relay("udp " + pair.Key, (message[0] << 8) | message[1], body);
            }
        }
    }

    private void sendTo(byte[] datagram, EndPoint to)
    {
        try
        {
            udp.SendTo(datagram, to);
        }
        catch (Exception e)
        {
            Console.WriteLine("[battle] udp send failed: " + e.Message);
        }
    }

    // The server's copy of the client's reliable layer (Net.Rudp): records, big-endian,
    // 1 seq len bytes = fragment, 2 seq len bytes = last fragment, 3 seq = all before seq arrived.
    private class Rudp
    {
        private const int MaxPackage = 511;
        private const int MaxFragment = 480;
        private const int ResendMs = 100;
        private const int MaxTries = 50;

        private class Fragment
        {
            public byte kind;
            public ushort seq;
            public byte[] data;
            public long sentAt = -1;
            public int tries;
        }

        private readonly List<Fragment> unacked = new List<Fragment>();
        private readonly Dictionary<ushort, Fragment> early = new Dictionary<ushort, Fragment>();
        private readonly Queue<byte[]> received = new Queue<byte[]>();
        private readonly MemoryStream assembling = new MemoryStream();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private byte[] tail = new byte[0];
        private ushort nextSend;
        private ushort nextRecv;
        private bool ackDue;

        public bool Crashed;

        public void Send(byte[] data, int len)
        {
            int offset = 0;
            do
            {
                int n = Math.Min(MaxFragment, len - offset);
                Fragment f = new Fragment();
                f.seq = nextSend++;
                f.data = new byte[n];
                Array.Copy(data, offset, f.data, 0, n);
                offset += n;
                f.kind = (byte)(offset == len ? 2 : 1);
                unacked.Add(f);
            }
            while (offset < len);
        }

        public byte[] Recv()
        {
            return received.Count > 0 ? received.Dequeue() : null;
        }

        public List<byte[]> Update(byte[] input, int len)
        {
            byte[] bytes = new byte[tail.Length + len];
            tail.CopyTo(bytes, 0);
            Array.Copy(input, 0, bytes, tail.Length, len);
            int pos = 0;
            while (pos < bytes.Length)
            {
                int kind = bytes[pos];
                if (kind == 3 && bytes.Length - pos >= 3)
                {
                    ushort next = (ushort)((bytes[pos + 1] << 8) | bytes[pos + 2]);
                    unacked.RemoveAll(f => (short)(f.seq - next) < 0);
                    pos += 3;
                }
                else if ((kind == 1 || kind == 2) && bytes.Length - pos >= 5 && bytes.Length - pos - 5 >= ((bytes[pos + 3] << 8) | bytes[pos + 4]))
                {
                    Fragment f = new Fragment();
                    f.kind = (byte)kind;
                    f.seq = (ushort)((bytes[pos + 1] << 8) | bytes[pos + 2]);
                    f.data = new byte[(bytes[pos + 3] << 8) | bytes[pos + 4]];
                    Array.Copy(bytes, pos + 5, f.data, 0, f.data.Length);
                    take(f);
                    pos += 5 + f.data.Length;
                }
                else if (kind < 1 || kind > 3)
                {
                    Crashed = true;
                    return new List<byte[]>();
                }
                else
                {
                    break;
                }
            }
            tail = new byte[bytes.Length - pos];
            Array.Copy(bytes, pos, tail, 0, tail.Length);
            return write();
        }

        private void take(Fragment f)
        {
            ackDue = true;
            short ahead = (short)(f.seq - nextRecv);
            if (ahead > 0)
            {
                early[f.seq] = f;
            }
            while (ahead == 0 && f != null)
            {
                early.Remove(nextRecv);
                nextRecv++;
                assembling.Write(f.data, 0, f.data.Length);
                if (f.kind == 2)
                {
                    received.Enqueue(assembling.ToArray());
                    assembling.SetLength(0);
                }
                early.TryGetValue(nextRecv, out f);
            }
        }

        private List<byte[]> write()
        {
            List<byte[]> packages = new List<byte[]>();
            MemoryStream package = new MemoryStream();
            if (ackDue)
            {
                package.Write(new byte[] { 3, (byte)(nextRecv >> 8), (byte)nextRecv }, 0, 3);
                ackDue = false;
            }
            long now = clock.ElapsedMilliseconds;
            foreach (Fragment f in unacked)
            {
                if (f.sentAt >= 0 && now - f.sentAt < ResendMs)
                {
                    continue;
                }
                if (f.tries++ == MaxTries)
                {
                    Crashed = true;
                    break;
                }
                f.sentAt = now;
                if (package.Length + 5 + f.data.Length > MaxPackage)
                {
                    packages.Add(package.ToArray());
                    package.SetLength(0);
                }
                package.Write(new byte[] { f.kind, (byte)(f.seq >> 8), (byte)f.seq, (byte)(f.data.Length >> 8), (byte)f.data.Length }, 0, 5);
                package.Write(f.data, 0, f.data.Length);
            }
            if (package.Length > 0)
            {
                packages.Add(package.ToArray());
            }
            return packages;
        }
    }
}
