/*
 * Lifts a panel above the on-screen keyboard while an input field is selected. Create adds the
 * component and sets the input. Start hooks the input's select event and records the panel's
 * starting position, so _adaptPanelRt must be set before Start runs. Each frame while the input is
 * selected on Android or iOS, the panel's local y becomes the keyboard height converted into a
 * 640-high UI space. Deselecting restores the original y.
 */
using UnityEngine;

public class CP_InputViewAdaptMobileKeyBoard : MonoBehaviour
{
    public static CP_InputViewAdaptMobileKeyBoard Create(GameObject attachRoot, UIInput inputField)
    {
        CP_InputViewAdaptMobileKeyBoard behavior = null;

        behavior = attachRoot.AddComponent<CP_InputViewAdaptMobileKeyBoard>();
        behavior.m_kInput = inputField;

        return behavior;
    }


    void Start()
    {
        // Assigning replaces any onSelect handler already on this listener rather than adding to
        // it.
        UIEventListener.Get(m_kInput.gameObject).onSelect = OnProcessSelectStatus;
        _adaptPanelOriginPos = _adaptPanelRt.localPosition;
        _adaptPanelOriginZ = _adaptPanelRt.localPosition.z;
    }

    void Update()
    {
        if (m_kInput && _adaptPanelRt && m_kInput.isSelected)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Example: an 800 px keyboard on a 1920 px-high screen gives 800 * 640 / 1920,
                // about 266.7 units. This replaces the original y rather than adding to it.
                float height = AndroidGetKeyboardHeight() * RESOULUTION_HEIGHT / Screen.height; // 这样写兼容
                _adaptPanelRt.localPosition = new Vector3(_adaptPanelOriginPos.x, height, _adaptPanelOriginZ);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                float height = IOSGetKeyboardHeight() * RESOULUTION_HEIGHT / Screen.height;
                _adaptPanelRt.localPosition = new Vector3(_adaptPanelOriginPos.x, height, _adaptPanelOriginZ);
            }
        }
    }

    void OnProcessSelectStatus(GameObject obj, bool status)
    {
        if (true == status)
        {
        }
        else
        {
            // Only deselection restores the position; selection needs no action because Update
            // repositions every frame.
            _adaptPanelRt.localPosition = new Vector3(_adaptPanelOriginPos.x, _adaptPanelOriginPos.y, _adaptPanelOriginZ);
        }
    }

    public int AndroidGetKeyboardHeight()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject player = activity.Get<AndroidJavaObject>("mUnityPlayer"))
            using (AndroidJavaObject View = player.Call<AndroidJavaObject>("getView"))
            using (AndroidJavaObject Rct = new AndroidJavaObject("android.graphics.Rect"))
            {
                View.Call("getWindowVisibleDisplayFrame", Rct);
                // Height is screen height minus the visible window frame, so anything else that
                // shrinks that frame is counted as keyboard too.
                return Screen.height - Rct.Call<int>("height");
            }
        }
    }

    public float IOSGetKeyboardHeight()
    {
        // Always 0, so on iOS Update moves the panel to y = 0 while the input is selected.
        return 0f;
    }

    /// <summary>
    /// Design height of the UI space that pixel heights are scaled into.
    /// </summary>
    float RESOULUTION_HEIGHT = 640f;
    public UIInput m_kInput;

    private Vector2         _adaptPanelOriginPos;
    private float           _adaptPanelOriginZ;

    public Transform        _adaptPanelRt;

};
