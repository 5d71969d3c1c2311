/*
 * A small reliable layer over datagrams, as TransferUdp uses it. Send cuts a message into numbered
 * fragments. Update takes the bytes that came in (packages one after another; a cut-off tail waits
 * for the next call), then returns the packages to send: the acknowledgement of what arrived in
 * order, new fragments, and fragments not acknowledged within RESEND_MS. A package is at most
 * MAX_PACKAGE bytes, so with TransferUdp's type byte it fits one 512-byte read. Recv hands out the
 * messages whose fragments all arrived, in order. Crashed is set when a fragment goes
 * unacknowledged MAX_TRIES times (the peer is gone) or the input holds no valid record.
 * Records, big-endian: 1 seq(2) len(2) bytes = a fragment; 2 seq len bytes = a message's last
 * fragment; 3 seq(2) = every fragment before seq arrived. Sequence numbers wrap at 65536.
 */
namespace Net
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Send only queues fragments in unacked and nothing goes out until Update. Update first passes
    /// the incoming bytes through read and take, which drop acknowledged fragments and reassemble
    /// messages into received, then lets write pack the acknowledgement and the due fragments.
    /// Reading before writing lets this call's acknowledgement cover what just arrived. Once
    /// Crashed is set, every Update returns null without reading.
    /// </summary>
    internal class Rudp
    {
        public class PackageBuffer
        {
            public byte[] buffer;
            public int len;
        }

        private class Fragment
        {
            public byte kind;
            public ushort seq;
            public byte[] data;
            /// <summary>
            /// -1 marks a fragment never sent, so write sends it at once; otherwise this holds the
            /// clock reading of its last send.
            /// </summary>
            public long sentAt = -1;
            /// <summary>
            /// How many times write has sent the fragment; a due resend that finds this at
            /// MAX_TRIES crashes the link.
            /// </summary>
            public int tries;
        }

        private const int MAX_PACKAGE = 511;
        /// <summary>
        /// A full fragment record is 5 + 480 = 485 bytes, and 488 with a 3-byte acknowledgement in
        /// front, so it always fits under MAX_PACKAGE.
        /// </summary>
        private const int MAX_FRAGMENT = 480;
        private const int RESEND_MS = 100;
        private const int MAX_TRIES = 50;
        private const byte FRAGMENT = 1;
        private const byte LAST = 2;
        private const byte ACK = 3;

        /// <summary>
        /// Fragments sent or still to send, in sequence order, until an acknowledgement past their
        /// seq removes them.
        /// </summary>
        private readonly List<Fragment> unacked = new List<Fragment>();
        /// <summary>
        /// Fragments that arrived ahead of nextRecv, keyed by seq, held until the gap before them
        /// fills.
        /// </summary>
        private readonly Dictionary<ushort, Fragment> early = new Dictionary<ushort, Fragment>();
        private readonly Queue<byte[]> received = new Queue<byte[]>();
        private readonly MemoryStream assembling = new MemoryStream();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Bytes of a record cut off at the end of the last input, put in front of the next input.
        /// </summary>
        private byte[] tail = new byte[0];
        private ushort nextSend;
        /// <summary>
        /// The next seq expected in order; it is also the value sent in the acknowledgement.
        /// </summary>
        private ushort nextRecv;
        private bool ackDue;

        public bool Crashed { get; private set; }

        public void Send(byte[] data, int len)
        {
            int offset = 0;
            do
            {
                Fragment f = new Fragment();
                // A 1000-byte message becomes fragments of 480, 480 and 40 bytes, the last one
                // marked LAST; with len 0 the loop still makes one empty LAST fragment.
                int n = Math.Min(MAX_FRAGMENT, len - offset);
                f.seq = nextSend++;
                f.data = new byte[n];
                Array.Copy(data, offset, f.data, 0, n);
                offset += n;
                f.kind = offset == len ? LAST : FRAGMENT;
                unacked.Add(f);
            }
            while (offset < len);
        }

        public byte[] Recv()
        {
            return received.Count > 0 ? received.Dequeue() : null;
        }

        public List<PackageBuffer> Update(byte[] input, int len)
        {
            if (!Crashed)
            {
                read(input, len);
            }
            return Crashed ? null : write();
        }

        private void read(byte[] input, int len)
        {
            byte[] bytes = new byte[tail.Length + len];
            tail.CopyTo(bytes, 0);
            Array.Copy(input, 0, bytes, tail.Length, len);
            int pos = 0;
            while (pos < bytes.Length)
            {
                byte kind = bytes[pos];
                if (kind == ACK)
                {
                    if (bytes.Length - pos < 3)
                    {
                        break;
                    }
                    ushort next = (ushort)((bytes[pos + 1] << 8) | bytes[pos + 2]);
                    // Casting the difference to short compares seqs across the wrap: with next 2,
                    // seq 65535 gives (short)65533 = -3, so it counts as before next and is
                    // removed.
                    unacked.RemoveAll(f => (short)(f.seq - next) < 0);
                    pos += 3;
                }
                else if (kind == FRAGMENT || kind == LAST)
                {
                    // When the header, or below it the body, is not all here yet, the loop stops
                    // and the rest becomes tail.
                    if (bytes.Length - pos < 5)
                    {
                        break;
                    }
                    int n = (bytes[pos + 3] << 8) | bytes[pos + 4];
                    if (bytes.Length - pos - 5 < n)
                    {
                        break;
                    }
                    Fragment f = new Fragment();
                    f.kind = kind;
                    f.seq = (ushort)((bytes[pos + 1] << 8) | bytes[pos + 2]);
                    f.data = new byte[n];
                    Array.Copy(bytes, pos + 5, f.data, 0, n);
                    take(f);
                    pos += 5 + n;
                }
                else
                {
                    Crashed = true;
                    return;
                }
            }
            tail = new byte[bytes.Length - pos];
            Array.Copy(bytes, pos, tail, 0, tail.Length);
        }

        private void take(Fragment f)
        {
            // Set even for duplicates, so a peer whose acknowledgement was lost hears it again.
            ackDue = true;
            // With nextRecv 10: seq 9 gives -1 and is dropped as already taken, seq 12 gives 2 and
            // waits in early, seq 10 is taken now.
            short ahead = (short)(f.seq - nextRecv);
            if (ahead < 0)
            {
                return;
            }
            if (ahead > 0)
            {
                early[f.seq] = f;
                return;
            }
            while (f != null)
            {
                // Drops this seq from early in case it was held there; the loop then pulls each
                // following fragment that already waited.
                early.Remove(nextRecv);
                nextRecv++;
                assembling.Write(f.data, 0, f.data.Length);
                if (f.kind == LAST)
                {
                    received.Enqueue(assembling.ToArray());
                    assembling.SetLength(0);
                }
                // TryGetValue sets f to null when the next seq has not arrived, which ends the
                // loop.
                early.TryGetValue(nextRecv, out f);
            }
        }

        private List<PackageBuffer> write()
        {
            List<PackageBuffer> packages = new List<PackageBuffer>();
            MemoryStream package = new MemoryStream();
            if (ackDue)
            {
                package.WriteByte(ACK);
                package.WriteByte((byte)(nextRecv >> 8));
                package.WriteByte((byte)nextRecv);
                ackDue = false;
            }
            long now = clock.ElapsedMilliseconds;
            foreach (Fragment f in unacked)
            {
                if (f.sentAt >= 0 && now - f.sentAt < RESEND_MS)
                {
                    continue;
                }
                // The fragment has gone out MAX_TRIES times without an acknowledgement, so the
                // link is given up and Update returns null.
                if (f.tries == MAX_TRIES)
                {
                    Crashed = true;
                    return null;
                }
                f.tries++;
                f.sentAt = now;
                // Starts a new package when this record would push the current one past
                // MAX_PACKAGE bytes.
                if (package.Length + 5 + f.data.Length > MAX_PACKAGE)
                {
                    flush(package, packages);
                }
                package.WriteByte(f.kind);
                package.WriteByte((byte)(f.seq >> 8));
                package.WriteByte((byte)f.seq);
                package.WriteByte((byte)(f.data.Length >> 8));
                package.WriteByte((byte)f.data.Length);
                package.Write(f.data, 0, f.data.Length);
            }
            flush(package, packages);
            return packages.Count > 0 ? packages : null;
        }

        private static void flush(MemoryStream package, List<PackageBuffer> packages)
        {
            if (package.Length == 0)
            {
                return;
            }
            PackageBuffer p = new PackageBuffer();
            p.buffer = package.ToArray();
            p.len = p.buffer.Length;
            packages.Add(p);
            package.SetLength(0);
        }
    }
}
