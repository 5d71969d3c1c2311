/*
 * Tints every material under this object with a colour sent through the battle change-colour
 * message, and later puts back the colours recorded at start. Start caches the child renderers
 * once and records each material's colour in a jagged array indexed by renderer, then material.
 * Both restore paths write back through the same indices, so the renderers and their material
 * counts must stay as they were at Start. m_bRestored tracks whether a tint is live, so OnDestroy
 * restores only when needed. The listener lives from Start to OnDestroy.
 */
using UnityEngine;

public class ColorAnim : MonoBehaviour
{
    public UnityEngine.Color m_kChangeColor = Color.grey;
    /// <summary>
    /// Original colours as [renderer][material], in the order sharedMaterials or materials returned
    /// them; null material slots keep the default zero colour and are skipped on restore.
    /// </summary>
    private UnityEngine.Color[][] m_kInitColor;
    private Renderer[] m_kCachedRenderers;
    /// <summary>
    /// True edits the shared material assets, so every renderer using them changes too; false works
    /// on this renderer's own material instances.
    /// </summary>
    public bool m_bUseSharedMaterial;

    /// <summary>
    /// False while a tint is applied; lets OnDestroy skip restoring colours that are already
    /// original.
    /// </summary>
    private bool m_bRestored = true;

	void Start ()
    {
        MessageHelper.AddListener<bool, Color>(MessageName.MN_BATTLE_CHANGE_COLOR, OnBattleStateChange);

        // Captured once, so renderers added later are never tinted or restored.
        m_kCachedRenderers = gameObject.GetComponentsInChildren<Renderer>();
        m_kInitColor      = new Color[m_kCachedRenderers.Length][];

        // 保存初始化颜色
        for (int i = 0, iend = m_kCachedRenderers.Length; i < iend; ++i)
        {
            Material[] kMaterials = null;
            if (m_bUseSharedMaterial)
            {
                kMaterials = m_kCachedRenderers[i].sharedMaterials;
            }
            else
            {
                kMaterials = m_kCachedRenderers[i].materials;
            }

            m_kInitColor[i] = new Color[kMaterials.Length];
            for (int j = 0, jend = kMaterials.Length; j < jend; ++j)
            {
                if (kMaterials[j] != null)
                {
                    m_kInitColor[i][j] = kMaterials[j].color;
                }
            }
        }
	}

    /// <summary>
    /// Restoring here matters most with shared materials, whose edits outlive this object.
    /// </summary>
    void OnDestroy()
    {
        //
        // 消亡时（销毁场景），继续使用该材质就把材质恢复
        //
        if (!m_bRestored && null != m_kCachedRenderers)
        {
            for (int i = 0, iend = m_kCachedRenderers.Length; i < iend; ++i)
            {
                Material[] kMaterials = null;
                if (m_bUseSharedMaterial)
                {
                    kMaterials = m_kCachedRenderers[i].sharedMaterials;
                }
                else
                {
                    kMaterials = m_kCachedRenderers[i].materials;
                }

                for (int j = 0, jend = kMaterials.Length; j < jend; ++j)
                {
                    if (kMaterials[j] != null)
                    {
                        kMaterials[j].color = m_kInitColor[i][j];
                    }
                }
            }

            m_bRestored = true;
        }

        MessageHelper.RemoveListener<bool, Color>(MessageName.MN_BATTLE_CHANGE_COLOR, OnBattleStateChange);
    }

    //
    // 受到战斗状态改变的消息
    //  - <param name="useSkill"> 传进来- 释放技能颜色改变，反之恢复（只有当第一次改变和最近一次恢复需要调用） </param>
    //  - <param name="color"> 传进来 - 指定要显示的颜色 </param>
    //
    public void OnBattleStateChange(bool useSkill, Color color)
    {
        //
        // 传进来的参数为true，改变为指定颜色
        //
        if (useSkill)
        {
            // Repeated true calls just overwrite the tint; the originals stay intact because they
            // are recorded only in Start.
            for (int i = 0, iend = m_kCachedRenderers.Length; i < iend; ++i)
            {
                Material[] kMaterials = null;
                if (m_bUseSharedMaterial)
                {
                    kMaterials = m_kCachedRenderers[i].sharedMaterials;
                }
                else
                {
                    kMaterials = m_kCachedRenderers[i].materials;
                }

                for (int j = 0, jend = kMaterials.Length; j < jend; ++j)
                {
                    if (kMaterials[j] != null)
                    {
                        kMaterials[j].color = color;
                    }
                }
            }

            m_bRestored = false;
        }

        //
        // 传进来的参数为false，改变为原始颜色
        //
        else
        {
            // For example, renderer 2's third material gets m_kInitColor[2][2] back.
            for (int i = 0, iend = m_kCachedRenderers.Length; i < iend; ++i)
            {
                Material[] kMaterials = null;
                if (m_bUseSharedMaterial)
                {
                    kMaterials = m_kCachedRenderers[i].sharedMaterials;
                }
                else
                {
                    kMaterials = m_kCachedRenderers[i].materials;
                }

                for (int j = 0, jend = kMaterials.Length; j < jend; ++j)
                {
                    if (kMaterials[j] != null)
                    {
                        kMaterials[j].color = m_kInitColor[i][j];
                    }
                }
            }

            m_bRestored = true;
        }
    }
}
