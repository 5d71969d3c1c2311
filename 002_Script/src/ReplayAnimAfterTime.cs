/*
 * Waits m_fTimeToPlay seconds after each enable, then replays the object's animation through
 * UnityTools at m_fSpeed, forwards or backwards according to m_eType.
 */
using UnityEngine;
using System.Collections;

public class ReplayAnimAfterTime : MonoBehaviour 
{
    public enum PLAYTYPE
    {
        PT_FORWARD,
        PT_BACKWARD,
    }

    public PLAYTYPE m_eType = PLAYTYPE.PT_FORWARD;

    public float m_fTimeToPlay = 3.0f;
    public float m_fSpeed = 1.0f;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    IEnumerator WaitToPlay()
    {
        yield return new WaitForSeconds(m_fTimeToPlay);
        // Any value other than PT_FORWARD takes the backwards branch.
        if(m_eType == PLAYTYPE.PT_FORWARD)
        {
            UnityTools.ReplayAnimatioinForwards(gameObject, m_fSpeed);
        }
        else
        {
            UnityTools.ReplayAnimatioinBackwards(gameObject, m_fSpeed);
        }
    }

    void OnEnable()
    {
        StartCoroutine(WaitToPlay());
    }
}
