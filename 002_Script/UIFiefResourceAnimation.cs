/*
 * The fief's resource-gain effect on the UI: Play shows it and starts its animation from the beginning.
 */
using UnityEngine;

public class UIFiefResourceAnimation : MonoBehaviour
{
    public void Play()
    {
        gameObject.SetActive(true);
        UnityTools.ReplayAnimatioinForwards(gameObject, 1f);
    }
}
