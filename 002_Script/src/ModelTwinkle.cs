/*
 * Tints the first SkinnedMeshRenderer found under this object with the colour given to SetColor,
 * and about every 0.33 seconds adds a random 0 to 0.2 to each channel for one frame, so the model
 * flickers.
 */
using UnityEngine;

public class ModelTwinkle : MonoBehaviour {
    private SkinnedMeshRenderer	    m_kRenderer = null;
    private Color                   m_kColor;
    private float                   m_fTimeTick = 0f;
	
    public void SetColor(Color kColor)
    {
        m_kColor = kColor;
    }
	void Start () 
    {
        m_kRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
	}
	
	void Update () 
    {
        if(m_kRenderer != null)
        {
            m_fTimeTick += Time.deltaTime;

            Color kColor = m_kColor;
            // Only the frame where the timer passes 0.33 gets the boost; every other frame writes
            // the plain colour back.
            if(m_fTimeTick > 0.33f)
            {
                kColor.r += Random.Range(0f,0.2f);
                kColor.g += Random.Range(0f,0.2f);
                kColor.b += Random.Range(0f,0.2f);
                m_fTimeTick = 0f;
            }  
            m_kRenderer.material.SetColor("_Color",kColor);    
        }
        else
        {
            Debug.LogWarning("has no renderer!");
        }
	}
}
