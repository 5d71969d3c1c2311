/*
 * A message link over TCP (battle server, remote-debug server). Each message goes as one frame,
 * big-endian: 2 bytes the length of what follows, 2 bytes the message type, then the body; e.g.
 * type 258 with body "ab" is 00 04 01 02 61 62. Connect runs on the read thread, calls back once
 * it succeeded or failed (Connected tells which) and then keeps reading until the link closes.
 */
namespace Net
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using UnityEngine;

    /// <summary>
    /// Connect resets the buffers and starts one background thread per attempt; that thread
    /// connects, calls back, then moves received bytes through socketBuffer into dataBuffer.
    /// Update, on the main thread, cuts whole frames out of dataBuffer into messages that Recv
    /// dequeues. The thread compares the shared socket field with its own socket, so a link
    /// replaced or closed stops it quietly.
    /// </summary>
    internal class TransferTcp : Transfer
    {
        private readonly Queue<Message> messages = new Queue<Message>();

        public override void Connect(IPEndPoint remote, Action cb)
        {
            // Closes any earlier link first; its thread sees that socket changed and ends without
            // reporting an error.
            Disconnect();
            lock (dataBuffer)
            {
                dataBuffer.len = 0;
            }
            socketBuffer.len = 0;
            messages.Clear();
            Connected = false;
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            socket = s;
            // The thread gets its own socket while the field already points at it, so it can tell
            // whether it is still the current attempt.
            threadRead = new Thread(() => read(s, remote, cb));
            threadRead.IsBackground = true;
            threadRead.Start();
        }

        private void read(Socket s, IPEndPoint remote, Action cb)
        {
            try
            {
                s.Connect(remote);
                Connected = true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(string.Format("[ TransferTcp ] connect {0} failed: {1}", remote, e.Message));
                // Clears the field only if no later Connect or Disconnect has replaced it.
                if (socket == s)
                {
                    socket = null;
                }
                s.Close();
            }
            // Runs on this thread after either outcome; the caller reads Connected to know which.
            cb();
            if (!Connected)
            {
                return;
            }
            try
            {
                while (socket == s)
                {
                    if (socketBuffer.len == socketBuffer.bt.Length)
                    {
                        // dataBuffer is full until the main thread's next Update.
                        Thread.Sleep(1);
                        copyToDataBuffer();
                        continue;
                    }
                    int len = s.Receive(socketBuffer.bt, socketBuffer.len, socketBuffer.bt.Length - socketBuffer.len, SocketFlags.None);
                    if (len < 1)
                    {
                        throw new Exception("closed by the server");
                    }
                    socketBuffer.len += len;
                    copyToDataBuffer();
                }
            }
            catch (Exception e)
            {
                // Errors after the link was closed or replaced belong to an old attempt and are
                // dropped.
                if (socket == s)
                {
                    error(e);
                }
            }
        }

        public override Message Recv()
        {
            return messages.Count > 0 ? messages.Dequeue() : null;
        }

        public override void Send(int msgType, byte[] msg)
        {
            int bodyLen = msg == null ? 0 : msg.Length;
            // The length field holds the 2 type bytes plus the body in 16 bits, so the body is at
            // most 65533 bytes.
            if (bodyLen + 2 > ushort.MaxValue)
            {
                Debug.LogError(string.Format("[ TransferTcp ] message {0} too long: {1} bytes", msgType, bodyLen));
                return;
            }
            byte[] frame = new byte[bodyLen + 4];
            frame[0] = (byte)((bodyLen + 2) >> 8);
            frame[1] = (byte)(bodyLen + 2);
            frame[2] = (byte)(msgType >> 8);
            frame[3] = (byte)msgType;
            if (bodyLen > 0)
            {
                Array.Copy(msg, 0, frame, 4, bodyLen);
            }
            // After a Disconnect socket is null; Send then throws, and error returns at once
            // because socket is null.
            Socket s = socket;
            try
            {
                s.Send(frame);
            }
            catch (Exception e)
            {
                error(e);
            }
        }

        public override void Update()
        {
            lock (dataBuffer)
            {
                byte[] bt = dataBuffer.bt;
                int offset = 0;
                while (dataBuffer.len - offset >= 4)
                {
                    // size counts type and body, so a frame is size + 2 bytes: 00 04 01 02 61 62
                    // gives size 4, type 258, a 2-byte body and a step of 6.
                    int size = (bt[offset] << 8) | bt[offset + 1];
                    if (size < 2)
                    {
                        // A size below 2 cannot hold the type, so the stream is out of step: the
                        // buffered bytes are dropped and the link closed.
                        dataBuffer.len = 0;
                        error(new Exception("invalid frame length " + size));
                        return;
                    }
                    if (dataBuffer.len - offset - 2 < size)
                    {
                        break;
                    }
                    Message message = new Message();
                    // Types above 32767 come out negative from the cast to short.
                    message.msgType = (short)((bt[offset + 2] << 8) | bt[offset + 3]);
                    message.msg = new byte[size - 2];
                    Array.Copy(bt, offset + 4, message.msg, 0, size - 2);
                    messages.Enqueue(message);
                    offset += size + 2;
                }
                // Moves an incomplete frame to the front so the read thread appends after it.
                Array.Copy(bt, offset, bt, 0, dataBuffer.len - offset);
                dataBuffer.len -= offset;
            }
        }
    }
}
