/*
 * Receive buffer sized by NetworkDef, with a count of valid bytes.
 */
using System;

public class NetBuffer
{
    public int m_nBytes;
    public Byte[] m_bytes;

    public NetBuffer()
    {
        m_bytes = new Byte[NetworkDef.ms_nBufferSize];
    }
}
