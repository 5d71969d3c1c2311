/*
 * Keeps the first child hidden from wake and shows it timeToHide seconds after each enable; an
 * object with no children is left untouched.
 */
using UnityEngine;
using System.Collections;

public class ShowSelfAfterTime : MonoBehaviour
{
    public float timeToHide = 3.0f;

    void Awake()
    {
        if (transform.childCount > 0)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        StartCoroutine(_WaitAndHide());
    }

    IEnumerator _WaitAndHide()
    {
        yield return new WaitForSeconds(timeToHide);
        if (transform.childCount > 0)
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }
}
