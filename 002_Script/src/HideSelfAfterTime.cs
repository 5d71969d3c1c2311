/*
 * Deactivates the object timeToHide seconds after each enable, so re-enabling starts a fresh
 * countdown.
 */
using UnityEngine;
using System.Collections;

public class HideSelfAfterTime : MonoBehaviour
{
    public float timeToHide = 3.0f;

    void OnEnable()
    {
        StartCoroutine(_WaitAndHide());
    }

    IEnumerator _WaitAndHide()
    {
        yield return new WaitForSeconds(timeToHide);
        gameObject.SetActive(false);
    }
}
