// Stand-in for NGUI (plug-in): the tweens TweenScale, TweenColor, TweenPosition and TweenRotation over a UITweener base.
using UnityEngine;

// Moves a value from where it was when Begin was called to the target over duration seconds of game
// time, one step each frame, then turns itself off.
public abstract class UITweener : MonoBehaviour
{
    private float mDuration;
    private float mFactor;
    private bool mEaseInOut;

    // The object's tween of this kind, added when it has none.
    protected static T Get<T>(GameObject go) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        return tween != null ? tween : go.AddComponent<T>();
    }

    protected void Play(float duration, bool easeInOut)
    {
        mDuration = duration;
        mFactor = 0f;
        mEaseInOut = easeInOut;
        Capture();
        if (duration <= 0f)
        {
            Sample(1f);
        }
        enabled = duration > 0f;
    }

    // Takes the current value as the start.
    protected abstract void Capture();

    // Sets the value at t from 0 (start) to 1 (target).
    protected abstract void Sample(float t);

    private void Update()
    {
        mFactor = mDuration > 0f ? mFactor + Time.deltaTime / mDuration : 1f;
        if (mFactor >= 1f)
        {
            Sample(1f);
            enabled = false;
            return;
        }
        Sample(mEaseInOut ? 0.5f - 0.5f * Mathf.Cos(mFactor * Mathf.PI) : mFactor);
    }
}

public class TweenScale : UITweener
{
    private Vector3 mFrom;
    private Vector3 mTo;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Get<TweenScale>(go);
        tween.mTo = scale;
        tween.Play(duration, false);
        return tween;
    }

    protected override void Capture()
    {
        mFrom = transform.localScale;
    }

    protected override void Sample(float t)
    {
        transform.localScale = Vector3.Lerp(mFrom, mTo, t);
    }
}

// Colours the UIWidget of its object.
public class TweenColor : UITweener
{
    private Color mFrom;
    private Color mTo;

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = Get<TweenColor>(go);
        tween.mTo = color;
        tween.Play(duration, false);
        return tween;
    }

    protected override void Capture()
    {
        UIWidget widget = GetComponent<UIWidget>();
        mFrom = widget != null ? widget.color : mTo;
    }

    protected override void Sample(float t)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = Color.Lerp(mFrom, mTo, t);
        }
    }
}

public class TweenPosition : UITweener
{
    private Vector3 mFrom;
    private Vector3 mTo;

    // Not stock NGUI: Begin with ease-in-out timing.
    public static TweenPosition BeginEaseInOut(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Get<TweenPosition>(go);
        tween.mTo = pos;
        tween.Play(duration, true);
        return tween;
    }

    protected override void Capture()
    {
        mFrom = transform.localPosition;
    }

    protected override void Sample(float t)
    {
        transform.localPosition = Vector3.Lerp(mFrom, mTo, t);
    }
}

public class TweenRotation : UITweener
{
    private Quaternion mFrom;
    private Quaternion mTo;

    // Not stock NGUI: Begin with ease-in-out timing.
    public static TweenRotation BeginEaseInOut(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation tween = Get<TweenRotation>(go);
        tween.mTo = rot;
        tween.Play(duration, true);
        return tween;
    }

    protected override void Capture()
    {
        mFrom = transform.localRotation;
    }

    protected override void Sample(float t)
    {
        transform.localRotation = Quaternion.Slerp(mFrom, mTo, t);
    }
}
