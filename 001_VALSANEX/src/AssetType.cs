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
        Shader,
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
