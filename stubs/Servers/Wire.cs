// Stand-in servers: what the socket servers share — background threads, whole reads, logged sends.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

public static class Wire
{
    public static void StartThread(ThreadStart work)
    {
        Thread thread = new Thread(work);
        thread.IsBackground = true;
        thread.Start();
    }

    // Reads exactly count bytes; false once the peer has gone.
    public static bool ReadFully(Stream stream, byte[] buffer, int count)
    {
        int done = 0;
        while (done < count)
        {
            int n = stream.Read(buffer, done, count - done);
            if (n < 1)
            {
                return false;
            }
            done += n;
        }
        return true;
    }

    // One whole frame to the client (writes from several threads don't interleave); a failure is logged.
    public static void Send(TcpClient client, byte[] frame, TextWriter log, string tag)
    {
        try
        {
            lock (client)
            {
                client.GetStream().Write(frame, 0, frame.Length);
            }
        }
        catch (Exception e)
        {
            log.WriteLine("[" + tag + "] send failed: " + e.Message);
        }
    }
}
