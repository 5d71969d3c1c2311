/*
 * The click effect Lua creates (EffectExport2Lua.CreateClickEffect): the named effect is loaded once,
 * kept hidden, and shown again wherever the player touches.
 */
using UnityEngine;

public class DefaultClickEffect
{
    private GameObject m_kEffect;

    public DefaultClickEffect(string effectName)
    {
        m_kEffect = VALSANEX.ResourceMgr.SyncLoadResource(effectName, true, false);
        if (m_kEffect != null)
        {
            m_kEffect.SetActive(false);
        }
    }

    public void Play(Vector3 position)
    {
        if (m_kEffect != null)
        {
            m_kEffect.transform.position = position;
            m_kEffect.SetActive(false);
            m_kEffect.SetActive(true);
        }
    }
}
