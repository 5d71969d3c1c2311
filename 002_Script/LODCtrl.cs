/*
 * Hides an object's renderers while it is farther than showDist from where the main camera looks on
 * the ground; EnableLOD/DisableLOD switch this for every LODCtrl at once (off shows everything).
 */
using UnityEngine;

public class LODCtrl : MonoBehaviour
{
    private static bool s_enabled = true;

    public float showDist = 100f;

    private Renderer[] m_renderers;
    private bool m_shown = true;

    public static void EnableLOD()
    {
        s_enabled = true;
    }

    public static void DisableLOD()
    {
        s_enabled = false;
    }

    protected virtual bool IsLODEnabled()
    {
        return s_enabled;
    }

    protected virtual bool ShouldShow(Vector3 focal)
    {
        Vector3 d = transform.position - focal;
        d.y = 0f;
        return d.sqrMagnitude <= showDist * showDist;
    }

    void LateUpdate()
    {
        Camera camera = Camera.main;
        bool show = true;
        if (IsLODEnabled() && camera != null)
        {
            show = ShouldShow(UnityTools.CalFocalPos(camera, transform.position.y));
        }
        if (show == m_shown && m_renderers != null)
        {
            return;
        }
        m_renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < m_renderers.Length; ++i)
        {
            m_renderers[i].enabled = show;
        }
        m_shown = show;
    }
}
