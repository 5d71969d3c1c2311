/*
 * Runs a UDP session with a single remote endpoint and carries framed messages through the Rudp
 * object U. Connect starts two threads: read waits until the socket has sent once, then takes
 * datagrams from the remote, and connect sends Sync packets until read sees a SyncAck or the tries
 * run out. After the handshake, Data payloads go into socketBuffer and on through
 * copyToDataBuffer. Update then passes dataBuffer to U and sends each package U returns as a Data
 * datagram. Send and Recv only pack or unpack the two-byte type header around what U takes and
 * gives back.
 */
namespace Net
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using UnityEngine;

    internal class TransferUdp : Transfer
    {
        /// <summary>
        /// Set by the first successful SendTo, which gives the socket a local port; until then read
        /// only sleeps, because ReceiveFrom needs a bound socket.
        /// </summary>
        private bool binded = false;
        private Rudp U = new Rudp();
        private Action cbConnect;
        private EndPoint rep;
        /// <summary>
        /// Shared across threads: read sets it on SyncAck and clears it on a receive error, and
        /// connect polls it.
        /// </summary>
        private bool synced = false;
        private Thread threadConnect;

        public TransferUdp()
        {
        }

        public override void Connect(IPEndPoint remote, Action cb)
        {
            try
            {
                this.rep = remote;
                this.cbConnect = cb;
                this.Connected = false;
                base.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                base.threadRead = new Thread(new ThreadStart(this.read));
                base.threadRead.Start();
                this.threadConnect = new Thread(new ThreadStart(this.connect));
                this.threadConnect.Start();
            }
            catch (Exception exception)
            {
                // The callback runs even on failure, with Connected still false, so the caller is
                // never left waiting.
                cb();
                base.error(exception);
            }
        }

        private void connect()
        {
            this.synced = false;
            // At most 50 Sync packets 100 ms apart, so the handshake gives up after about 5
            // seconds.
            int num = 0;
            while (!this.synced && (num < 50))
            {
                this.sendSync();
                num++;
                Thread.Sleep(100);
            }
            // The callback runs in both cases, and Connected tells the caller whether the
            // handshake worked.
            this.Connected = this.synced;
            this.cbConnect();
        }

        protected override void dispose()
        {
            // Fin is sent only after a completed handshake.
            if (this.synced)
            {
                this.sendFin();
            }
            if (this.threadConnect != null)
            {
                this.threadConnect.Abort();
            }
        }

        private void read()
        {
            byte[] buffer = new byte[0x200];
            while (true)
            {
                try
                {
                    if (!this.binded)
                    {
                        Thread.Sleep(10);
                    }
                    else
                    {
                        EndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
                        int num = base.socket.ReceiveFrom(buffer, 0, 0x200, SocketFlags.None, ref remoteEP);
                        // Datagrams from any other endpoint, and empty ones, are ignored.
                        if ((num >= 1) && remoteEP.Equals(this.rep))
                        {
                            int num2 = buffer[0];
                            // Before the handshake only a SyncAck counts; after it only a Data
                            // packet with at least one payload byte does, and every other type is
                            // dropped.
                            if (this.synced)
                            {
                                if ((num2 == 3) && (num > 1))
                                {
                                    // The payload, without its type byte, is added only if it fits
                                    // in the 0x80000 bytes past socketBuffer.len; otherwise the
                                    // whole packet is dropped.
                                    if ((0x80000 - base.socketBuffer.len) >= (num - 1))
                                    {
                                        Array.Copy(buffer, 1, base.socketBuffer.bt, base.socketBuffer.len, num - 1);
                                        base.socketBuffer.len += num - 1;
                                        base.copyToDataBuffer();
                                    }
                                }
                            }
                            else if (num2 == 2)
                            {
                                this.synced = true;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any receive error ends the session and stops this thread for good.
                    this.synced = false;
                    base.error(exception);
                    break;
                }
            }
        }

        public override Message Recv()
        {
            byte[] btData = this.U.Recv();
            if (btData == null)
            {
                return null;
            }
            return this.unpack(btData);
        }

        private byte[] pack(int msgType, byte[] msg)
        {
            // Type header, big-endian: msgType 258 becomes bytes 0x01 0x02. The casts keep only
            // the low 16 bits.
            byte[] bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) ((ushort) msgType)));
            // A null msg gives a header-only packet of 2 bytes.
            int num = (msg == null) ? 2 : (msg.Length + 2);
            byte[] sourceArray = new byte[num];
            Array.Copy(bytes, 0, sourceArray, 0, 2);
            if (msg != null)
            {
                Array.Copy(msg, 0, sourceArray, 2, msg.Length);
            }
            return sourceArray;
        }

        private void send(byte[] data, int len)
        {
            try
            {
                base.socket.SendTo(data, len, SocketFlags.None, this.rep);
                if (!this.binded)
                {
                    this.binded = true;
                }
            }
            catch (Exception exception)
            {
                base.error(exception);
            }
        }

        private void sendFin()
        {
            this.send(new byte[] { 4 }, 1);
        }

        private void sendSync()
        {
            this.send(new byte[] { 1 }, 1);
        }

        public override void Send(int msgType, byte[] msg)
        {
            byte[] pkg = this.pack(msgType, msg);
            this.U.Send(pkg, pkg.Length);
        }

        public override void Update()
        {
            if (this.U.Crashed)
            {
                base.error(new Exception("udp disconnect"));
            }
            else
            {
                lock (base.dataBuffer)
                {
                    // The lock is held while the bytes go to U and len is reset, so nothing is
                    // added in between. Each byte reaches U once, since len goes back to 0
                    // afterward.
                    List<Rudp.PackageBuffer> list = this.U.Update(base.dataBuffer.bt, base.dataBuffer.len);
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Each package from U goes out with a Data type byte (3) in front, so
                            // one 10-byte package becomes an 11-byte datagram.
                            byte[] data = new byte[list[i].len + 1];
                            data[0] = 3;
                            Array.Copy(list[i].buffer, 0, data, 1, list[i].len);
                            this.send(data, data.Length);
                        }
                    }
                    base.dataBuffer.len = 0;
                }
            }
        }

        private Message unpack(byte[] btData)
        {
            // Reads the two-byte type header that pack wrote and treats the rest as the body.
            // btData must be at least 2 bytes long.
            short num = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(btData, 0));
            Message message = new Message();
            message.msgType = num;
            message.msg = new byte[btData.Length - 2];
            Array.Copy(btData, 2, message.msg, 0, btData.Length - 2);
            return message;
        }

        /// <summary>
        /// These values match the type bytes that read, send, sendSync and sendFin use as literals.
        /// </summary>
        private enum EDataType
        {
            Sync = 1,
            SyncAck = 2,
            Data = 3,
            Fin = 4
        }
    }
}
