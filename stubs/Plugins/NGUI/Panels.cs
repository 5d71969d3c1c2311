// Stand-in for NGUI (plug-in): UIDrawCall.Clipping, UIPanel (clipping), UIScrollView, SpringPanel and UIGrid.
using System;
using UnityEngine;

public static class UIDrawCall
{
    public enum Clipping
    {
        None = 0,
        SoftClip = 3,
    }
}

public class UIPanel : MonoBehaviour
{
    public delegate void OnClippingMoved(UIPanel panel);

    public int depth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

    // Centre (x, y) and size (z, w) of the clip region in the panel's local space.
    public Vector4 baseClipRegion;

    // Called whenever clipOffset changes.
    public OnClippingMoved onClipMove;

    private Vector2 mClipOffset;

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (value.x == mClipOffset.x && value.y == mClipOffset.y)
            {
                return;
            }
            mClipOffset = value;
            if (onClipMove != null)
            {
                onClipMove(this);
            }
        }
    }

    // The older name of baseClipRegion.
    public Vector4 clipRange
    {
        get { return baseClipRegion; }
        set { baseClipRegion = value; }
    }

    // The clip region's corners in world space: bottom-left, top-left, top-right, bottom-right.
    // Without clipping the region is the screen's size around the panel's origin.
    public Vector3[] worldCorners
    {
        get
        {
            Vector3 min, max;
            GetLocalClip(out min, out max);
            return new Vector3[]
            {
                transform.TransformPoint(new Vector3(min.x, min.y, 0f)),
                transform.TransformPoint(new Vector3(min.x, max.y, 0f)),
                transform.TransformPoint(new Vector3(max.x, max.y, 0f)),
                transform.TransformPoint(new Vector3(max.x, min.y, 0f)),
            };
        }
    }

    internal void GetLocalClip(out Vector3 min, out Vector3 max)
    {
        Vector3 center = new Vector3(mClipOffset.x, mClipOffset.y, 0f);
        Vector3 half;
        if (clipping == UIDrawCall.Clipping.None)
        {
            half = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }
        else
        {
            center += new Vector3(baseClipRegion.x, baseClipRegion.y, 0f);
            half = new Vector3(baseClipRegion.z * 0.5f, baseClipRegion.w * 0.5f, 0f);
        }
        min = center - half;
        max = center + half;
    }

    // Moves the panel by offset in its parent's space while its clip region stays where it is.
    internal void MoveRelative(Vector3 offset)
    {
        transform.localPosition += offset;
        clipOffset = new Vector2(mClipOffset.x - offset.x, mClipOffset.y - offset.y);
    }
}

// Sits beside a UIPanel and scrolls its content: NGUI's OnDrag event sent to this object moves the
// content along the allowed axes and keeps it inside the clip region.
public class UIScrollView : MonoBehaviour
{
    // The order is NGUI's, so numbers passed from Lua keep their meaning.
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public Movement movement = Movement.Horizontal;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public bool disableDragIfFits;

    // Not stock NGUI: called when a drag carries the content to a bound, with -1 for the start
    // (left or top) and 1 for the end (right or bottom).
    public Action<int> onMove2Bounds;

    // Moves the content so that its contentPivot corner meets the same corner of the clip region.
    public void ResetPosition()
    {
        UIPanel panel = GetComponent<UIPanel>();
        if (panel == null)
        {
            return;
        }
        Vector3 cMin, cMax, kMin, kMax;
        if (!GetContent(panel, out cMin, out cMax))
        {
            return;
        }
        panel.GetLocalClip(out kMin, out kMax);
        Vector2 p = NGUIMath.GetPivotOffset(contentPivot);
        Vector3 offset = new Vector3(
            Mathf.Lerp(kMin.x, kMax.x, p.x) - Mathf.Lerp(cMin.x, cMax.x, p.x),
            Mathf.Lerp(kMin.y, kMax.y, p.y) - Mathf.Lerp(cMin.y, cMax.y, p.y), 0f);
        panel.MoveRelative(Restrict(offset));
    }

    private void OnDrag(Vector2 delta)
    {
        UIPanel panel = GetComponent<UIPanel>();
        Vector3 cMin, cMax, kMin, kMax;
        if (panel == null || !GetContent(panel, out cMin, out cMax))
        {
            return;
        }
        panel.GetLocalClip(out kMin, out kMax);
        bool fits = cMax.x - cMin.x <= kMax.x - kMin.x && cMax.y - cMin.y <= kMax.y - kMin.y;
        if (disableDragIfFits && fits)
        {
            return;
        }
        panel.MoveRelative(Restrict(new Vector3(delta.x, delta.y, 0f)));

        // Past a bound the content is put back on it; content shorter than the clip stays inside it.
        GetContent(panel, out cMin, out cMax);
        panel.GetLocalClip(out kMin, out kMax);
        Vector3 back = Restrict(new Vector3(Constrain(cMin.x, cMax.x, kMin.x, kMax.x), Constrain(cMin.y, cMax.y, kMin.y, kMax.y), 0f));
        if (back.x == 0f && back.y == 0f)
        {
            return;
        }
        panel.MoveRelative(back);
        if (onMove2Bounds != null)
        {
            if (back.x != 0f)
            {
                onMove2Bounds(back.x < 0f ? -1 : 1);
            }
            if (back.y != 0f)
            {
                onMove2Bounds(back.y > 0f ? -1 : 1);
            }
        }
    }

    private static float Constrain(float cMin, float cMax, float kMin, float kMax)
    {
        bool larger = cMax - cMin >= kMax - kMin;
        if (larger ? cMin > kMin : cMin < kMin)
        {
            return kMin - cMin;
        }
        if (larger ? cMax < kMax : cMax > kMax)
        {
            return kMax - cMax;
        }
        return 0f;
    }

    private Vector3 Restrict(Vector3 offset)
    {
        if (movement == Movement.Horizontal)
        {
            offset.y = 0f;
        }
        else if (movement == Movement.Vertical)
        {
            offset.x = 0f;
        }
        offset.z = 0f;
        return offset;
    }

    // The content's widget bounds in the panel's local space; false when there are no widgets.
    private bool GetContent(UIPanel panel, out Vector3 min, out Vector3 max)
    {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(panel.transform, false);
        min = b.min;
        max = b.max;
        return b.size.x > 0f || b.size.y > 0f;
    }
}

// Springs its panel towards target each frame (unscaled time), moving the clip region along, then
// turns itself off and calls onFinished.
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    private void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - (float)Math.Exp(-strength * RealTime.deltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done)
        {
            after = target;
        }
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.MoveRelative(after - before);
        }
        else
        {
            transform.localPosition = after;
        }
        if (done)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}

// Lays its active children out in cells, in child order, when it starts and on the frame after it
// is enabled again; then it turns itself off, as NGUI's grid does.
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    private bool mStarted;
    private bool mReposition;

    private void Start()
    {
        mStarted = true;
        Reposition();
        enabled = false;
    }

    private void OnEnable()
    {
        mReposition = mStarted;
    }

    private void Update()
    {
        if (mReposition)
        {
            mReposition = false;
            Reposition();
        }
        enabled = false;
    }

    private void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(index * cellWidth, 0f, z)
                : new Vector3(0f, -index * cellHeight, z);
            index++;
        }
    }
}
