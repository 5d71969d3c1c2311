/*
 * The battle-server link that Lua opens with ConnectBattleServer: one Net.Transfer at a time,
 * TransferTcp or TransferUdp. It lives on its own kept GameObject so that the engine calls its
 * Update on the main thread: there the Lua success or failure function runs once the transfer has
 * called back from its socket thread, the transfer is pumped, and every message it received goes
 * to ScriptMgr.ProcessMsg_BattleServer.
 */
using System.Net;
using LuaInterface;
using Net;
using UnityEngine;

public class NetSystem : MonoBehaviour
{
    private static NetSystem s_instance;

    private Transfer transfer;
    private LuaFunction onSuccess;
    private LuaFunction onFailure;
    private bool waiting;
    private int attempt;
    private volatile int answeredAttempt;

    public static NetSystem Instance()
    {
        if (s_instance == null)
        {
            GameObject go = new GameObject("NetSystem");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<NetSystem>();
        }
        return s_instance;
    }

    public void Connect(NetProtocol protocol, string ip, int port, LuaFunction ok, LuaFunction fail)
    {
        Dispose();
        onSuccess = ok;
        onFailure = fail;
        waiting = true;
        int thisAttempt = ++attempt;
        transfer = protocol == NetProtocol.Udp ? (Transfer)new TransferUdp() : new TransferTcp();
        transfer.Connect(new IPEndPoint(IPAddress.Parse(ip), port), () => { answeredAttempt = thisAttempt; });
    }

    public void Send(int msgType, byte[] data)
    {
        if (transfer != null && transfer.Connected)
        {
            transfer.Send(msgType, data);
        }
    }

    public void Dispose()
    {
        if (transfer != null)
        {
            transfer.Disconnect();
            transfer = null;
        }
        onSuccess = null;
        onFailure = null;
        waiting = false;
    }

    void Update()
    {
        if (transfer == null)
        {
            return;
        }
        if (waiting && answeredAttempt == attempt)
        {
            bool connected = transfer.Connected;
            LuaFunction callback = connected ? onSuccess : onFailure;
            onSuccess = null;
            onFailure = null;
            waiting = false;
            if (!connected)
            {
                Dispose();
            }
            if (callback != null)
            {
                callback.Call();
            }
        }
        if (transfer == null || !transfer.Connected)
        {
            return;
        }
        transfer.Update();
        Message msg;
        while (transfer != null && (msg = transfer.Recv()) != null)
        {
            ScriptMgr.Instance().ProcessMsg_BattleServer(msg.msgType, msg.msg);
        }
    }

    void OnDestroy()
    {
        Dispose();
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
