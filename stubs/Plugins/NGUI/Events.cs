// Stand-in for NGUI (plug-in): UIEventListener, EventDelegate and UICamera's current event state.
using System.Collections.Generic;
using UnityEngine;

// Its delegates run when NGUI's events are sent to its object (SendMessage("OnClick") and so on).
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    // Not stock NGUI: the game's build sends OnLongPress to an object held down.
    public VoidDelegate onLongPress;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    private void OnSelect(bool selected)
    {
        if (onSelect != null)
        {
            onSelect(gameObject, selected);
        }
    }

    private void OnDragStart()
    {
        if (onDragStart != null)
        {
            onDragStart(gameObject);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }

    private void OnDragEnd()
    {
        if (onDragEnd != null)
        {
            onDragEnd(gameObject);
        }
    }

    private void OnLongPress()
    {
        if (onLongPress != null)
        {
            onLongPress(gameObject);
        }
    }
}

// A callback kept in a list (UIToggle.onChange and the like) and run by Execute.
public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    // A callback already in the list is not added twice.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate existing in list)
        {
            if (existing != null && existing.mCallback == callback)
            {
                return existing;
            }
        }
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        // A copy, so a callback may change the list while it runs.
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null && del.mCallback != null)
            {
                del.mCallback();
            }
        }
    }
}

// The state of the event being handled, which the host sets before it sends an NGUI event. On the UI
// camera's object it makes that camera the current one.
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    public static Camera currentCamera;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static Vector3 lastWorldPosition;

    private void Awake()
    {
        if (currentCamera == null)
        {
            currentCamera = GetComponent<Camera>();
        }
    }
}
