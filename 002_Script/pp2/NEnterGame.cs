/*
 * N_ENTER_GAME's body: SYSLogin asks the game server to let the signed-in player in; jsonParam is
 * md5(uid + playerid + the login key), playerInfo a JSON text (IP, UName, LoginType), uabVersion the
 * resource version in use.
 */
using ProtoBuf;

namespace pp2
{
    [ProtoContract]
    public class NEnterGame
    {
        [ProtoMember(1)] public int uid;
        [ProtoMember(2)] public int playerid;
        [ProtoMember(3)] public int bDebug;
        [ProtoMember(4)] public int serverid;
        [ProtoMember(5)] public int logic_serverid;
        [ProtoMember(6)] public string accountID;
        [ProtoMember(7)] public string jsonParam;
        [ProtoMember(8)] public string playerInfo;
        [ProtoMember(9)] public string uabVersion;
    }
}
