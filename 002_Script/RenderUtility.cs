/*
 * Puts a texture from the resources on an NGUI UITexture, drawn with the material of the given kind
 * (or the one passed); pixelPerfect sizes the widget to the texture.
 */
using UnityEngine;
using VALSANEX;

public static class RenderUtility
{
    public enum MATERIALTYPE
    {
        MT_UNLIT_TRANSPARENT_COLORED,
    }

    private static readonly string[] s_shaders = { "Unlit/Transparent Colored" };

    public static void LoadUITexture(UITexture target, string path, MATERIALTYPE type, Material material = null, bool pixelPerfect = false)
    {
        if (target == null)
        {
            return;
        }
        Texture2D texture = ResourceMgr.SyncLoadTexture(path);
        target.mainTexture = texture;
        target.material = material != null ? material : new Material(ResourceMgr.FindShader(s_shaders[(int)type]));
        if (pixelPerfect && texture != null && texture.width > 0 && texture.height > 0)
        {
            target.width = texture.width;
            target.height = texture.height;
        }
    }
}
