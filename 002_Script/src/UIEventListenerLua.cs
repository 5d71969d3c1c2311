/*
 * Forwards NGUI input events on a GameObject to scripts through ScriptMgr.OnUiEvent. Each event is
 * tagged with a key from ScriptMgr and a numeric event code from 0 to 10. Get attaches or reuses
 * the component and assigns the key, and AddListen switches on the codes to forward. A press held
 * for half a second without dragging raises code 9 once, from Update.
 */
using UnityEngine;

public class UIEventListenerLua : MonoBehaviour
{

	private class LuaFlag
	{
		public int key;

		public LuaFlag(int k)
		{
			key = k;
		}

		/// <summary>
		/// When the flag is garbage collected, its non-zero key is handed to ScriptMgr for
		/// unregistering, so the key lasts as long as the component holds the flag.
		/// </summary>
		~LuaFlag()
		{
			if (key != 0)
				VALSANEX.Singleton<ScriptMgr>.Instance().AddUnregisterItem(key);
		}
	}

	private LuaFlag mFlag;

    static public UIEventListenerLua Get(GameObject go)
    {

        {
	        UIEventListenerLua listener = go.GetComponent<UIEventListenerLua>();
	        if (listener == null)
                listener = go.AddComponent<UIEventListenerLua>();

            // The key is taken once per component, so calling Get again returns the same key.
            if (listener.mFlag == null)
                listener.mFlag = new LuaFlag(VALSANEX.Singleton<ScriptMgr>.Instance().GetFreeKey());

            return listener;
        }
    }	
    
    /// <summary>
    /// Holds one switch per event code from 0 to 10. All start off, so nothing is forwarded until
    /// AddListen is called.
    /// </summary>
    private bool[] mListen = new bool[11];

    public int AddListen(UIEventType type)
    {
        // Codes outside 0 to 10 are ignored, but the key is still returned. mFlag must already
        // exist, which Get ensures.
        if ((int)type >= 0 && (int)type < 11)
        {
            mListen[(int)type] = true;
        }

        return mFlag.key;
    }

    PressState m_PressState = PressState.Release;
    float m_fLongPressTime = 0;
    const float LongPressTime = 0.5f;
    enum PressState
    {
        Release,
        Press,
        LongPress,
    }
	
	
    /// <summary>
    /// Clears any pending long press so it cannot fire after the object is re-enabled.
    /// </summary>
    void OnDisable()
    {
        m_PressState = PressState.Release;
    }
    
	void OnClick()
	{
		if(mListen[0])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 0, gameObject });
	}

    void OnDoubleClick()
    {
        if (mListen[1])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 1, gameObject });
    }

	void OnPress(bool isPressed)
	{
		if(mListen[2])
			VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 2, gameObject, isPressed });

        if(mListen[9])
        {
            // Both press and release restart the half-second deadline, but only a press arms it.
            m_fLongPressTime = Time.time + LongPressTime;
            if (isPressed)
            {
                if(m_PressState != PressState.Press)
                {
                    m_PressState = PressState.Press;
                }
            }
            else
            {
                m_PressState = PressState.Release;
            }
        }
            
	}

	void OnDragStart()
	{
		if(mListen[3])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 3, gameObject });
	}

	void OnDrag(Vector2 delta)
	{
		if(mListen[4])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 4, gameObject, delta.x, delta.y });
        if (mListen[9])
        {
            // Any drag cancels a pending long press.
            m_PressState = PressState.Release;
        }
	}

	void OnDragOver(GameObject go)
	{
		if(mListen[5])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 5, go });
	}
	
	void OnDragOut(GameObject go)
	{
		if(mListen[6])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 6, go });
	}

	void OnDragEnd()
	{
		if(mListen[7])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 7, gameObject });
	}

    void OnDrop(GameObject go)
	{
		if(mListen[8])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 8, gameObject, go });
    }

	void OnSelect(bool status)
	{
		if(mListen[10])
            VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 10, gameObject, status });
	}

    void Update()
    {
        if(mListen[9])
        {
            if(m_PressState == PressState.Press)
            {
                if(m_fLongPressTime < Time.time)
                {
                    VALSANEX.Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 9, gameObject});
                    // Moving to LongPress stops further firing until the next press. A press at
                    // time 2.0 fires on the first frame after 2.5.
                    m_PressState = PressState.LongPress;
                }
            }
        }
    }
}
