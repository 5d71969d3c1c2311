/*
 * The game's own click hook on an object (UICheckbox): Get adds or finds it, and the UI's "OnClick"
 * message on the object calls onClick with the object.
 */
using UnityEngine;

public class EventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static EventListener Get(GameObject go)
    {
        EventListener listener = go.GetComponent<EventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventListener>();
        }
        return listener;
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
