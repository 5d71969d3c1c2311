/*
 * Base of the message links to the battle server (TransferUdp, TransferTcp) and the remote-debug
 * server (TransferTcp). A read thread fills socketBuffer and moves what fits on into dataBuffer
 * with copyToDataBuffer; dataBuffer is also the lock under which the main thread, in Update, turns
 * those bytes into messages that Recv hands out one by one. error() logs and closes the link;
 * Disconnect closes it on purpose (the subclass's dispose runs first, while the socket is open).
 */
namespace Net
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using UnityEngine;

    internal abstract class Transfer
    {
        protected Socket socket;
        protected Thread threadRead;
        protected Buffer socketBuffer = new Buffer();
        protected Buffer dataBuffer = new Buffer();

        private volatile bool connected;

        public bool Connected
        {
            get { return connected; }
            protected set { connected = value; }
        }

        public abstract void Connect(IPEndPoint remote, Action cb);

        public abstract Message Recv();

        public abstract void Send(int msgType, byte[] msg);

        public abstract void Update();

        protected virtual void dispose()
        {
        }

        protected void copyToDataBuffer()
        {
            lock (dataBuffer)
            {
                int len = Math.Min(socketBuffer.len, dataBuffer.bt.Length - dataBuffer.len);
                Array.Copy(socketBuffer.bt, 0, dataBuffer.bt, dataBuffer.len, len);
                dataBuffer.len += len;
                Array.Copy(socketBuffer.bt, len, socketBuffer.bt, 0, socketBuffer.len - len);
                socketBuffer.len -= len;
            }
        }

        protected void error(Exception e)
        {
            // A link closed on purpose ends its threads with exceptions too; those are not errors.
            if (socket == null)
            {
                return;
            }
            Debug.LogError(string.Format("[ {0} ] {1}", GetType().Name, e.Message));
            Disconnect();
        }

        public void Disconnect()
        {
            Socket s = socket;
            if (s == null)
            {
                return;
            }
            try
            {
                dispose();
            }
            catch (PlatformNotSupportedException)
            {
                // Thread.Abort (TransferUdp's connect thread) does not exist on .NET; that thread
                // ends by itself after its last try.
            }
            socket = null;
            Connected = false;
            s.Close();
        }
    }
}
