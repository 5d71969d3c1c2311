/*
 * Makes a UI texture "breathe" (EffectExport2Lua.AddRespireMaterial): its alpha, or its scale, rises
 * and falls over period seconds between minValue and 1.
 */
using UnityEngine;

public class RespireMaterial : MonoBehaviour
{
    public enum RespireType
    {
        Alpha = 0,
        Scale = 1,
    }

    public RespireType type = RespireType.Alpha;
    public float period = 2f;
    public float minValue = 0.3f;

    private float m_fTime;

    void Update()
    {
        m_fTime += Time.deltaTime;
        float wave = 0.5f + 0.5f * Mathf.Cos(m_fTime * Mathf.PI * 2f / period);
        float value = Mathf.Lerp(minValue, 1f, wave);
        if (type == RespireType.Scale)
        {
            transform.localScale = Vector3.one * value;
        }
        else
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.alpha = value;
            }
        }
    }
}
