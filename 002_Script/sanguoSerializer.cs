/*
 * Writes a pp2 message in protocol-buffers form for the game-server link, through protobuf-net's
 * model built from the messages' [ProtoContract]/[ProtoMember] attributes.
 */
using System.IO;
using ProtoBuf.Meta;

public class sanguoSerializer
{
    public void Serialize(Stream dest, object obj)
    {
        RuntimeTypeModel.Default.Serialize(dest, obj);
    }
}
