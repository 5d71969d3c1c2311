/*
 * Asset categories; AT_Font and AT_Shader are aliases sharing the values of Font and Shader, not
 * separate members.
 */
namespace VALSANEX
{
    public enum AssetType
    {
        None,
        Scene,
        Audio,
        Texture,
        Material,
        Font,
        AT_Font = Font,
        Shader,
        AT_Shader = Shader,
        Animation,
        Model,
        UI,
        Fx,
        Text,
        Script,
        Prefab,

        Pure,
    }
}
