/*
 * Game's part in the battle that Lua reports: an exception found in a battle goes to the game
 * server (CS_BATTLE_EXCEPTION) with the record Lua built as its body.
 */
using UnityEngine;

public partial class Game
{
    public void SendBattleException(int id, string name, byte[] record)
    {
        Debug.LogError("battle exception " + id + ": " + name);
        NetworkSystem.Instance().SendData((int)ProtocolType.CS_BATTLE_EXCEPTION, record ?? new byte[0]);
    }
}
