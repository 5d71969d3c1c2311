/*
 * Settings of the game-server link: the size of each receive buffer (NetTransfer's two, NetBuffer,
 * hence NetReciever's) and the seconds between heartbeats (message 17) on an idle link. A frame's
 * length is 16 bits, so a buffer holds at least one whole frame.
 */
public static class NetworkDef
{
    public static int ms_nBufferSize = 128 * 1024;
    public static float ms_fHeartBeatTime = 15.0f;
}
