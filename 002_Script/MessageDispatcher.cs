/*
 * Hands every message that the game-server link unpacks (NetworkSystem, NetReciever) to Lua:
 * ScriptMgr.PollSCMessage gets the message type and the body's bytes. Runs on the thread that
 * pumps the link, the main thread.
 */
using System.IO;

public class MessageDispatcher : VALSANEX.Singleton<MessageDispatcher>
{
    public void ProcessMsg(int msgType, byte[] data)
    {
        ScriptMgr.Instance().PollSCMessage(msgType, data);
    }

    public void ProcessMsg(int msgType, MemoryStream stream)
    {
        ProcessMsg(msgType, stream.ToArray());
    }
}
