/*
 * A round blob shadow from the scene's ShadowPool under an object, for models without planar
 * shadows: taken from the pool while the quality level is at least qualityLevel, kept under the
 * feet (or on the ground at y 0) each frame, given back when disabled.
 */
using UnityEngine;

public class FakeShadow : MonoBehaviour
{
    public QualityLevel qualityLevel = QualityLevel.Medium;
    public ShadowPool.SHADOWTYPE m_eShadowType = ShadowPool.SHADOWTYPE.ST_ATTACH_FEET;

    private float m_fRadius = ShadowPool.SHADOW_RADIUS;
    private int m_nShadowID = -1;
    private ShadowPool m_kPool;

    public void SetRadius(float radius)
    {
        m_fRadius = radius;
    }

    void LateUpdate()
    {
        if (VALSANEX.Singleton<QualityManager>.Instance().GetQualityLevel() < qualityLevel)
        {
            _Release();
            return;
        }
        if (m_nShadowID < 0)
        {
            ShadowPool[] pools = FindObjectsOfType<ShadowPool>();
            m_kPool = pools.Length > 0 ? pools[0] : null;
            if (m_kPool == null)
            {
                return;
            }
            m_nShadowID = m_kPool.ApplyShadow(0);
        }
        m_kPool.UpdateShadowPosition(m_nShadowID, transform.position, m_eShadowType, m_fRadius);
    }

    void OnDisable()
    {
        _Release();
    }

    private void _Release()
    {
        if (m_nShadowID >= 0 && m_kPool != null)
        {
            m_kPool.ReleaseShadow(m_nShadowID);
        }
        m_nShadowID = -1;
    }
}
