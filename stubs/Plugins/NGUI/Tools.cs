// Stand-in for NGUI (plug-in): the helpers NGUIMath, NGUITools and RealTime.
using System;
using UnityEngine;

public static class NGUIMath
{
    // velocity is a displacement per frame at 60 frames a second that dies away at the rate
    // strength per second. Returns the distance covered in deltaTime and lowers velocity to match;
    // a velocity too small to see becomes zero.
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        if (strength <= 0f || deltaTime <= 0f)
        {
            return Vector3.zero;
        }
        float decay = (float)Math.Exp(-strength * deltaTime);
        Vector3 offset = velocity * (60f * (1f - decay) / strength);
        velocity = velocity * decay;
        if (velocity.sqrMagnitude < 1e-8f)
        {
            velocity = Vector3.zero;
        }
        return offset;
    }

    // The box around the rectangles of the widgets on relativeTo and below it (enabled ones, on
    // active objects unless considerInactive), in relativeTo's local space; empty at the origin
    // when there are none.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, bool considerInactive)
    {
        UIWidget[] widgets = relativeTo.GetComponentsInChildren<UIWidget>(considerInactive);
        bool any = false;
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;
        foreach (UIWidget w in widgets)
        {
            if (!considerInactive && !w.enabled)
            {
                continue;
            }
            Vector3 a, b;
            w.GetLocalRect(out a, out b);
            Vector3[] corners = { a, new Vector3(a.x, b.y, 0f), b, new Vector3(b.x, a.y, 0f) };
            foreach (Vector3 c in corners)
            {
                Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(c));
                if (!any)
                {
                    min = p;
                    max = p;
                    any = true;
                    continue;
                }
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    internal static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
    {
        int p = (int)pivot;
        return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
    }
}

public static class NGUITools
{
    // A new empty object under parent, on its layer, with a reset local transform.
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(go, parent);
        return go;
    }

    // A copy of prefab under parent, on its layer, with a reset local transform.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        Attach(go, parent);
        return go;
    }

    private static void Attach(GameObject go, GameObject parent)
    {
        if (parent == null)
        {
            return;
        }
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }
}

public static class RealTime
{
    private static int sFrame = -1;
    private static float sLast;
    private static float sDelta;

    // The frame's time step without Time.timeScale; while the game is paused it is measured on the
    // real clock (at most a second).
    public static float deltaTime
    {
        get
        {
            if (sFrame != Time.frameCount)
            {
                float now = Time.realtimeSinceStartup;
                sDelta = sFrame < 0 ? 0f : Mathf.Min(now - sLast, 1f);
                sFrame = Time.frameCount;
                sLast = now;
            }
            return Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : sDelta;
        }
    }
}
