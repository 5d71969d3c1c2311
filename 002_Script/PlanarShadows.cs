/*
 * The light of the planar shadows under one root (the battle's soldier root, a scene's shadow
 * manager): the direction the shadows are cast in. The static helper turns the PlanarShadow of
 * one object on or off.
 */
using UnityEngine;

public class PlanarShadows : MonoBehaviour
{
    public Vector3 ShadowDir = new Vector3(0f, -1f, 0f);

    /// <summary>
    /// On: the object's PlanarShadow (added if missing), shown from the given quality level up.
    /// Off: its PlanarShadow is removed, and null returned.
    /// </summary>
    public static PlanarShadow EnableShadowOnGameObject(GameObject go, bool enable, QualityLevel level)
    {
        if (go == null)
        {
            return null;
        }
        PlanarShadow shadow = go.GetComponent<PlanarShadow>();
        if (!enable)
        {
            if (shadow != null)
            {
                Destroy(shadow);
            }
            return null;
        }
        if (shadow == null)
        {
            shadow = go.AddComponent<PlanarShadow>();
        }
        shadow.qualityLevel = level;
        shadow.UseQualityLevel(VALSANEX.Singleton<QualityManager>.Instance().GetQualityLevel());
        return shadow;
    }
}
