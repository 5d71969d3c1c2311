/*
 * CS_LOGOUT's body: SYSServerSystem tells the game server the client leaves.
 */
using ProtoBuf;

namespace pp2
{
    [ProtoContract]
    public class CSLogout
    {
        [ProtoMember(1)] public int prototype;
        [ProtoMember(2)] public int sizetooshort;
    }
}
