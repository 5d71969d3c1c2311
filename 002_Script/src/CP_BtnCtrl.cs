/*
 * Drives an NGUI button. A press tweens the scale up by pressedScale, plays a click sound and
 * tints the child widgets, and press-in, press-out and click events are forwarded to Lua
 * callbacks. When duration is positive, a click turns off the collider and grays the widgets;
 * Update turns the collider back on once duration seconds have passed. timeFlag holds the lockout
 * state: SetStatus and SetEnabled write it, and Update and OnPress read it. isActive gates every
 * input handler and picks the tint that ResetColor applies.
 */
using UnityEngine;
using System;
using LuaInterface;

public class CP_BtnCtrl : MonoBehaviour {
    private float startTime;
    private Collider btnCollider;
    /// <summary>
    /// Lets OnEnable restore the collider and scale only on re-enables after Start has run; Start
    /// handles the first enable itself.
    /// </summary>
    private bool isStarted = false;
    private bool isActive = true;
    /// <summary>
    /// False while a post-click lockout is running, which is the only state in which Update times
    /// the recovery.
    /// </summary>
    private bool timeFlag = true;

    public LuaFunction pressInFunction = null;
    public LuaFunction pressOutFunction = null;
    public LuaFunction clickFunction = null;
    Vector3 origScale = Vector3.one;
    [Range(0f, 5f)]
    public float duration = 0.1f;
    public Color grayedColor = new Color(0.8f, 0.8f, 0.8f);
    /// <summary>
    /// Filled in Awake with every UIWidget under this object, including one on the object itself;
    /// all tint code loops over this list.
    /// </summary>
    private UIWidget[] grayedWidgets = new UIWidget[0];
    public float pressedScale = 1.05f;
    private float tweenTime = 0.1f;
    public string audioClipPath = "ForceBuildIn/ButtonClick";

    void Awake()
    {
        origScale = transform.localScale;
        btnCollider = this.gameObject.GetComponent<Collider>();
        grayedWidgets = this.gameObject.GetComponentsInChildren<UIWidget>();
        this.startTime = Time.time;
    }

    void OnEnable()
    {
        if (isStarted)
        {
            // The collider comes back only if this component is enabled and the button is active.
            // Scale is snapped back in case disabling cut off a press tween.
            SetCollider(this.enabled && isActive);
            this.gameObject.transform.localScale = origScale;
        }
    }

    void OnDisable()
    {
        TweenScale tweener = this.GetComponent<TweenScale>();
        if (tweener != null)
        {
            // The tween is stopped first so it cannot keep writing scale over the restored
            // origScale.
            tweener.enabled = false;
        }
        this.gameObject.transform.localScale = origScale;
        
        ResetColor();
    }

    void Start()
    {
        SetCollider(isActive);
        ResetColor();
        isStarted = true;
    }

    void OnDestroy()
    {
        this.pressInFunction = null;
        this.pressOutFunction = null;
        this.clickFunction = null;
    }

    private void OnClick()
    {
        if (isActive == false) return;
        // With duration 0.1, a click sets startTime to now and locks the button; Update unlocks it
        // on the first frame after startTime + 0.1.
        if (this.duration > 0)
        {
            this.startTime = Time.time;
            SetStatus(false);
        }
        if (this.clickFunction != null)
        {
            clickFunction.Call(this.gameObject);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (isActive == false) return;
        SetScale(isPressed);
        if (isPressed)
        {
            PlayAudio();
            SetGrayed(isPressed);
            if(pressInFunction != null)
            {
                pressInFunction.Call(this.gameObject);
            }
        }
        else
        {
            // isPressed is false in this branch, so this always tweens back toward white on
            // release; a following click can gray the widgets again through SetStatus.
            SetGrayed(isPressed && timeFlag == true);
            if (pressOutFunction != null)
            {
                pressOutFunction.Call(this.gameObject);
            }
        }
    }

    private void SetCollider(bool enabled)
    {
        if (btnCollider)
        {
            btnCollider.enabled = enabled;
        }
    }

    private void SetScale(bool isPressed)
    {
        Vector3 scaleTo = isPressed ? origScale * pressedScale : origScale;
        TweenScale.Begin(this.gameObject, tweenTime, scaleTo);
    }

    private void SetStatus(bool enabled)
    {
        timeFlag = enabled;
        SetCollider(enabled);
        SetGrayed(!enabled);
    }

    private void SetGrayed(bool grayed)
    {
        // A white grayedColor turns tinting off, since both states would then be white.
        if (grayedColor == Color.white)
        {
            return;
        }
        for (int i = 0; i < grayedWidgets.Length; i++)
        {
            if (grayedWidgets[i] != null)
                TweenColor.Begin(grayedWidgets[i].gameObject, tweenTime, grayed ? grayedColor : Color.white);
        }
    }

    void ResetColor()
    {
        for (int i = 0; i < grayedWidgets.Length; i++)
        {
            // Sets colours instantly rather than tweening, keeping each widget's alpha: white when
            // active, 0.5 gray when inactive.
            grayedWidgets[i].color = isActive ? new Color(1.0f, 1.0f, 1.0f, grayedWidgets[i].alpha) : new Color(0.5f, 0.5f, 0.5f, grayedWidgets[i].alpha);
        }
    }

    private void PlayAudio()
    {
        if (!String.IsNullOrEmpty(audioClipPath))
            AudioPlayer.Instance().Play(AUDIO_TYPE.AT_Use_Once, audioClipPath);
    }

    void Update()
    {
        // Recovery needs a positive duration, an active lockout (timeFlag false) and elapsed time
        // past startTime + duration.
        if (duration > 0 && !timeFlag && Time.time > (this.duration + this.startTime))
        {
            if (isActive)
            {
                SetStatus(true);
            }
            // The lockout ends even when isActive is false, but in that case the collider stays
            // off and the widgets stay as they are.
            timeFlag = base.enabled;
            startTime = Time.time;
        }
    }

    /// <summary>
    /// Used by countdown button, ignore time control.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        // SetEnabled(false) sets timeFlag true, so Update never runs recovery. SetEnabled(true)
        // sets it false, so with a positive duration Update re-enables the button once duration
        // has passed since startTime.
        timeFlag = !enabled;
    }

    public void SetActive(bool active)
    {
        isActive = active;
        SetCollider(isActive);
        ResetColor();

        if (!active)
        {
            // Running colour tweens are stopped so they cannot overwrite the gray that ResetColor
            // just set.
            for (int i = 0; i < grayedWidgets.Length; i++)
            {
                TweenColor color = grayedWidgets[i].GetComponent<TweenColor>();
                if (color != null)
                {
                    color.enabled = false;
                }
            }
        }
    }
}
