/*
 * Sends one skill-effect-change event with its index to Lua once delayTime seconds have passed
 * since the component was enabled.
 */
using UnityEngine;

  
public class CP_FxHelper : MonoBehaviour {

    public float delayTime = 0.0f;
    private float _startTime;
    private bool _isDone = false;

    private int _fxIndex;

    public void SetIndex(int index)
    {
        _fxIndex = index;
        // Calling OnEnable directly restarts the timer, so the new index is sent after a fresh
        // delay.
        OnEnable();
    }

    void Awake()
    {
    }

    void OnEnable()
    {
        _startTime = Time.time;
        _isDone = false;
    }

    void Update()
    {
        // Limits the event to one per enable or SetIndex cycle.
        if (_isDone == true) return;

        if (Time.time - _startTime >= delayTime)
        {

            _isDone = true;
            ScriptMgr.Instance().CallLua("event_dispatch", (int)LUA_EVENTID.LUAEVENT_CHANGESKILLEFFECT, (int)_fxIndex);
        }
    }
}
