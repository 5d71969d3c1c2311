// Stand-in for NGUI (plug-in): the controls UIInput, UISlider and UIToggle, keeping their state.
using System;
using System.Collections.Generic;
using UnityEngine;

// NGUI's OnSelect event sent to this object selects or deselects the field.
public class UIInput : MonoBehaviour
{
    // Not stock NGUI: called with true when the field is selected and false when it is deselected.
    public Action<bool> onFocus;

    public bool isSelected { get; private set; }

    private void OnSelect(bool selected)
    {
        isSelected = selected;
        if (onFocus != null)
        {
            onFocus(selected);
        }
    }
}

public class UISlider : MonoBehaviour
{
    private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

// A change of value runs onChange with UIToggle.current set to this toggle; NGUI's OnClick event
// sent to this object flips the value.
public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mValue;

    public bool value
    {
        get { return mValue; }
        set
        {
            if (mValue == value)
            {
                return;
            }
            mValue = value;
            UIToggle previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }

    private void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}
