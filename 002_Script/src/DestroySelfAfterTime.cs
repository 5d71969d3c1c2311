/*
 * Destroys the object _timeToHide seconds after it is enabled, first running the m_kLeftWork
 * subscribers and clearing them so they fire at most once.
 */
using UnityEngine;
using System.Collections;

public class DestroySelfAfterTime : MonoBehaviour
{
    public float _timeToHide = 3.0f;
    
    public delegate void LeftWork();
    public event LeftWork m_kLeftWork;

    void OnEnable()
    {
        StartCoroutine(_WaitAndHide());
    }

    IEnumerator _WaitAndHide()
    {
        yield return new WaitForSeconds(_timeToHide);
        if (null != m_kLeftWork)
        {
            m_kLeftWork();
            m_kLeftWork = null;
        }
        Destroy(gameObject);
    }
}
