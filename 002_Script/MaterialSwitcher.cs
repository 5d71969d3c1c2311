/*
 * On the scene's InitObject: swaps the scene renderers between their day and night materials
 * (EffectExport2Lua.SwitchSceneMaterial; 0 = day, otherwise night).
 */
using UnityEngine;

public class MaterialSwitcher : MonoBehaviour
{
    public Renderer[] m_kRenderers = new Renderer[0];
    public Material[] m_kDayMaterials = new Material[0];
    public Material[] m_kNightMaterials = new Material[0];

    public void SwitchMaterial(int dayOrNight)
    {
        Material[] set = dayOrNight == 0 ? m_kDayMaterials : m_kNightMaterials;
        for (int i = 0; i < m_kRenderers.Length && i < set.Length; i++)
        {
            if (m_kRenderers[i] != null && set[i] != null)
            {
                m_kRenderers[i].sharedMaterial = set[i];
            }
        }
    }
}
