/*
 * Keeps a TCP connection to the game server and counts the traffic going both ways. ConnectHost
 * connects, blocking until done, and starts a chain of async reads: each DoRead drains what has
 * arrived, hands it to the receiver and starts the next read. Send writes at once and records when
 * it did so. Update, called each frame, uses that time to send heartbeats and takes byte-rate
 * samples every second and every minute. Disconnect marks the close as intended, so OnDisconncet
 * raises Game's connection-lost event only when the server drops the link.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class NetConnector
{
    private NetBuffer           m_kReadBuffer   = null;
    private TcpClient           m_kSocket       = null;
    private NetReciever         m_kReciever     = null;
    public  bool                m_bConnect      = false;
    /// <summary>
    /// True only for a close started by Disconnect. OnDisconncet checks it to tell that case apart
    /// from the server going away.
    /// </summary>
    private bool                m_bPDisconnect  = false;
    /// <summary>
    /// Stays -1 until the first Send, so heartbeats start only after the client has sent something.
    /// </summary>
    private float             m_fLastMsgSendTime = -1.0f;

    public String               m_strError      = String.Empty;

    /// <summary>
    /// Running totals of bytes. The Prelog fields keep their values at the last sample, and a rate
    /// is the difference.
    /// </summary>
    private int                 m_nRecTotalBytes;
    private int                 m_nSendTotalBytes;
    private float               m_fPrelogTime;
    private float               m_fPrelogTimeMinute;
    private int                 m_nRecBytePerSecond;
    private int                 m_nSendBytePerSecond;
    private int                 m_nRecPrelogByteSecond;
    private int                 m_nSendPrelogByteSecond;
    private int                 m_nRecBytePerMinute;
    private int                 m_nSendBytePerMinute;
    private int                 m_nRecPrelogByteMinute;
    private int                 m_nSendPrelogByteMinute;
    private String              m_strSecondLog = String.Empty;
    private String              m_strMinuteLog = String.Empty;

    public NetConnector()
    {
        m_kReadBuffer = new NetBuffer();
        m_kSocket = new TcpClient();
        m_bConnect = false;
        m_fLastMsgSendTime = -1.0f;
    }

    public bool IsConnected()
    {
        return m_bConnect;
    }

    public void Disconnect()
    {
        Debug.LogError("Disconnected.");
        // The flag is set before Close because closing ends the pending read with an error, which
        // leads to OnDisconncet. The flag stops that path from reporting a lost connection.
        m_bPDisconnect = true;
        m_bConnect = false;
        m_kSocket.Close();
        m_kSocket = new TcpClient();
    }

    public bool ConnectHost(String strIP, int nPort)
    {
		if(this.m_kSocket.Connected)
		{
			// An existing connection is kept as it is, and no second read chain is started.
			return true;
		}
		
        try
        {
            m_kSocket.Connect(strIP, nPort);
        }
        catch (Exception e)
        {
            Debug.LogError("connect failed." + e);
            return false;
        }
        m_bConnect = true;
        m_bPDisconnect = false;
        m_kSocket.GetStream().BeginRead(m_kReadBuffer.m_bytes, 0, NetworkDef.ms_nBufferSize, new AsyncCallback(DoRead), m_kSocket);
        return true;
    }

    public void Update()
    {
        HeartBeat();
        rateLog();
    }

    private void rateLog()
    {
        // m_fPrelogTime starts at 0, so the first sample is taken once the app has run for 1
        // second, and then about once a second.
        if (m_fPrelogTime <= Time.realtimeSinceStartup - 1.0f)
        {
            secondSample();
            updateSecondLog();
            m_fPrelogTime = Time.realtimeSinceStartup;
        }
        if(m_fPrelogTimeMinute <= Time.realtimeSinceStartup - 60.0f)
        {
            minuteSample();
            updateMinuteLog();
            m_fPrelogTimeMinute = Time.realtimeSinceStartup;
        }
    }

    private void secondSample()
    {
        // Example: a total of 5000 with 3976 at the last sample gives 1024 bytes, shown as 1KB/s.
        m_nRecBytePerSecond = m_nRecTotalBytes - m_nRecPrelogByteSecond;
        m_nRecPrelogByteSecond = m_nRecTotalBytes;
        m_nSendBytePerSecond = m_nSendTotalBytes - m_nSendPrelogByteSecond;
        m_nSendPrelogByteSecond = m_nSendTotalBytes;
    }

    private void updateSecondLog()
    {
        m_strSecondLog = "recieve:" + (float)m_nRecBytePerSecond / 1024 + "KB/s\nsend:" + (float)m_nSendBytePerSecond / 1024 + "KB/s";
    }

    private void minuteSample()
    {
        m_nRecBytePerMinute = m_nRecTotalBytes - m_nRecPrelogByteMinute;
        m_nRecPrelogByteMinute = m_nRecTotalBytes;
        m_nSendBytePerMinute = m_nSendTotalBytes - m_nSendPrelogByteMinute;
        m_nSendPrelogByteMinute = m_nSendTotalBytes;
    }

    private void updateMinuteLog()
    {
        m_strMinuteLog = "recieve:" + (float)m_nRecBytePerMinute / 1024 + "KB/m\nsend:" + (float)m_nSendBytePerMinute / 1024 + "KB/m";
    }

    public void Logout()
    {
        VALSANEX.Singleton<SYSServerSystem>.Instance().LogoutServer();
    }

    public void SetReciever(NetReciever rReciever)
    {
        m_kReciever = rReciever;
    }

    /// <summary>
    /// SetReciever must be called before ConnectHost. Otherwise CopyBuffer throws here, and the
    /// catch treats the error as a disconnect.
    /// </summary>
    private void DoRead(IAsyncResult ar)
    {
        // The socket that started this read; a callback left over from an earlier socket is ignored.
        TcpClient kSocket = ar.AsyncState as TcpClient;
        if (kSocket != m_kSocket)
        {
            return;
        }
        try
        {
            int bytesRead = kSocket.GetStream().EndRead(ar);

            // A read of 0 bytes means the server closed the stream.
            if (bytesRead < 1)
            {
                if (kSocket == m_kSocket)
                {
                    OnDisconncet();
                }
                return;
            }

            m_kReadBuffer.m_nBytes = bytesRead;
            // Drains bytes that are already waiting into the rest of the buffer. Once the buffer
            // is full, Read is asked for 0 bytes and returns 0, which ends the loop.
            while (m_kSocket.GetStream().DataAvailable)
            {
                int available = m_kSocket.GetStream().Read(m_kReadBuffer.m_bytes, m_kReadBuffer.m_nBytes, NetworkDef.ms_nBufferSize - m_kReadBuffer.m_nBytes);
                if (available < 1)
                {
                    break;
                }
                m_kReadBuffer.m_nBytes += available;
            }
            
            m_nRecTotalBytes += m_kReadBuffer.m_nBytes;
            m_kReciever.CopyBuffer(m_kReadBuffer);

            // The next read writes into the same array from offset 0, so the receiver must take
            // what it needs during CopyBuffer.
            kSocket.GetStream().BeginRead(m_kReadBuffer.m_bytes, 0, NetworkDef.ms_nBufferSize, new AsyncCallback(DoRead), kSocket);

        }
        catch
        {
            if (kSocket != m_kSocket)
            {
                return;
            }
            m_strError = "Disconnected";
            OnDisconncet();
        }
    }

    public void Send(byte[] sendBuf, int iSize)
    {
        // Calls made while disconnected are dropped silently and do not count toward the totals.
        if (!m_bConnect)
        {
            return;
        }

        try
        {
            m_kSocket.GetStream().Write(sendBuf, 0, iSize);
            m_kSocket.GetStream().Flush();
            // Every send, heartbeats included, resets the heartbeat timer, so an idle link gets
            // one heartbeat per interval.
            m_fLastMsgSendTime = Time.realtimeSinceStartup;   

            m_nSendTotalBytes += iSize;
        }
        catch (Exception e)
        {

            Debug.LogError(e);
            m_bConnect = false;
        }
    }

    public void OnDisconncet()
    {
        Debug.LogError("server closed");
        m_bConnect = false;
        m_kSocket.Close();
        m_kSocket = new TcpClient();

        // Game is told only about a drop it did not ask for.
        if (!m_bPDisconnect)
        {
            Game.Instance().OnConnectionLost();
        }
    }

    private void LogBin(byte[] sendBuf)
    {
        string str = String.Empty;
        for (int i = 0; i < sendBuf.Length; i++)
        {
            // Writes each byte as two hex digits, so bytes 10 and 17 print as " 0A 11".
            str += " " + BitConverter.ToString(sendBuf, i, 1);
        }
        Debug.Log("SendMsg Detail " + str);
    }

    private void HeartBeat()
    {
        if (m_fLastMsgSendTime < 0)
        {
            return;
        }

        // Fires after NetworkDef.ms_fHeartBeatTime seconds with no send.
        if (Time.realtimeSinceStartup - m_fLastMsgSendTime > NetworkDef.ms_fHeartBeatTime)
        {
            byte[] lengthBytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)10));
            byte[] idBytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)17));
            byte[] uidBytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Game.Instance().m_iUID));
            // Layout, big-endian: bytes 0-1 hold the total length 10, bytes 2-3 stay 0, bytes 4-5
            // hold 17, and the UID fills bytes 6-9.
            byte[] heartBeat = new byte[10];
            lengthBytes.CopyTo(heartBeat, 0);
            idBytes.CopyTo(heartBeat, 4);
            uidBytes.CopyTo(heartBeat, 6);
            Send(heartBeat, heartBeat.Length);
        }
    }
}
