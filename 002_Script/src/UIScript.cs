/*
 * Binds a GameObject to a Lua table and forwards Unity events to functions in that table. Init
 * loads the script named by m_kUiScriptFile through ScriptMgr and stores this component in the
 * table as "_mono". It then runs a Hook function that is shared per hook script, writes the
 * injected nodes into the table, and caches the table's lifecycle functions by name. Unity
 * callbacks call those cached functions when they exist. WaitForLua and StepForLua run Lua
 * callbacks from coroutines with integer handles, which StopCoroutineForLua can cancel. OnDestroy
 * calls the Lua OnDestroy first and then disposes the table and every cached function.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LuaInterface;
using Object = UnityEngine.Object;

/// <summary>
/// 界面UI逻辑脚本
/// </summary>
public class UIScript : MonoBehaviour
{
    /// <summary>
    /// UI脚本路径,由编辑器中挂载UI脚本导出
    /// </summary>
    public string m_kUiScriptFile;

    /// <summary>
    /// 由编辑器中拖拽获取,用于脚本中更方便的获取当前界面中的节点
    /// </summary>
    public UIInjection[] injections;

    /// <summary>
    /// 脚本的injections有变化时,点击INJECTION时的旧参数保存
    /// </summary>
    public string injectionFile;

    /// <summary>
    /// lua脚本
    /// </summary>
    LuaTable m_scriptAdapter;
    /// <summary>
    /// LUA里的Awake
    /// </summary>
    private LuaFunction m_awakeFunc;
    /// <summary>
    /// LUA里的Start
    /// </summary>
    private LuaFunction m_startFunc;
    /// <summary>
    ///  LUA里的Update
    /// </summary>
    private LuaFunction m_updateFunc;
    /// <summary>
    /// LUA里的FixedUpdate
    /// </summary>
    private LuaFunction m_fixedUpdateFunc;
    /// <summary>
    /// LUA里的LateUpdate
    /// </summary>
    private LuaFunction m_LateUpdateFunc;
    /// <summary>
    /// LUA里的OnDestroy
    /// </summary>
    private LuaFunction m_destroyFunc;
    /// <summary>
    /// LUA里的回到桌面接口
    /// </summary>
    private LuaFunction m_returnFunc;
    /// <summary>
    /// LUA里的回到标题接口
    /// </summary>
    private LuaFunction m_titleReturnFunc;
    /// <summary>
    /// LUA里的OnEnable
    /// </summary>
    private LuaFunction m_onEnableFunc;
    /// <summary>
    /// LUA里的OnDisable
    /// </summary>
    private LuaFunction m_onDisableFunc;
    /// <summary>
    /// LUA里的OnTriggerEnter
    /// </summary>
    private LuaFunction m_onTriggerEnterFunc;
    /// <summary>
    /// LUA里的OnTriggerExit
    /// </summary>
    private LuaFunction m_onTriggerExitFunc;
    /// <summary>
    /// LUA里的OnAnimationEvent
    /// </summary>
    private LuaFunction m_onAnimationEvent;
    /// <summary>
    /// LUA里的OnToggle
    /// </summary>
    private LuaFunction m_onToggle;
    /// <summary>
    /// LUA里的OnRefresh
    /// </summary>
    private LuaFunction m_onRefresh;
    /// <summary>
    /// 挂钩脚本路径,加载后调用其中的Hook函数处理当前UI脚本
    /// </summary>
    public string m_kUIScriptHook = "ui_base";
    /// <summary>
    /// Cache shared by all instances and keyed by hook script path. Only a Hook function that was
    /// actually found is added, so a hook script without Hook is loaded again on every Init.
    /// </summary>
    static public Dictionary<string, LuaFunction> m_hooks = new Dictionary<string,LuaFunction>();
    /// <summary>
    /// lua脚本是否初始化
    /// </summary>
    bool m_bInitialized = false;
    /// <summary>
    /// lua脚本是否已经被销毁
    /// </summary>
    bool m_bDestroyed = false;

    /// <summary>
    /// Free values handed to Lua Start and Refresh. They must be assigned before Unity's Start for
    /// the Lua Start to see them.
    /// </summary>
    public object param1 ;
    public object param2 ;
    public object param3 ;

    /// <summary>
    /// Each entry becomes a field of the Lua table under name. When com is empty the field holds go
    /// itself; otherwise it holds the component that GetComponent finds on go by the type name com.
    /// </summary>
    [Serializable]
    /// <summary>
    /// injections为注入对象
    /// </summary>
    public class UIInjection
    {
        public string desc;
        public string name;
        public GameObject go;
        public string com;
        public UIInjection() { }
    }


    #region Injection
    /// <summary>
    /// 构造时确保脚本管理器已创建
    /// </summary>
    private UIScript()
    {
        // Calling ScriptMgr.Instance() when Unity constructs the component makes the script
        // manager exist before any Init loads a file.
        ScriptMgr.Instance();
    }

    /// <summary>
    /// 注入UI对象
    /// </summary>
    private void inject()
    {
        // Runs after the hook call, so an injected field replaces anything the hook set under the
        // same name. Expects injections and each go to be non-null.
        for (int i = 0; i < injections.Length; i++)
        {
            UIInjection v = injections[i];
            if ( string.IsNullOrEmpty(v.com ) )
                m_scriptAdapter.Set(v.name, v.go);
            else
                m_scriptAdapter.Set(v.name, v.go.GetComponent(v.com));
        }
    }

    /// <summary>
    /// Pre-incremented before use, so the first handle is 1 and handles are never reused. -1 is
    /// returned instead when the callback is null.
    /// </summary>
    int coroutineIndex = 0;
    /// <summary>
    /// Holds each Coroutine only weakly, keyed by handle. updateCoroutines drops entries whose
    /// object has been collected.
    /// </summary>
    Dictionary<int, WeakReference> mapCoroutine = new Dictionary<int, WeakReference>();
    List<int> rmsCoroutine = new List<int>();
    void updateCoroutines()
    {
        foreach (KeyValuePair<int, WeakReference> kv in mapCoroutine)
        {
            if (!kv.Value.IsAlive)
            {
                rmsCoroutine.Add(kv.Key);
            }
        }
        // Removal happens in a second pass because a Dictionary cannot be changed while it is
        // being enumerated. rmsCoroutine is kept as a field so the list is reused each frame.
        for (int i = 0; i < rmsCoroutine.Count; ++i)
        {
            mapCoroutine.Remove(rmsCoroutine[i]);
        }
        rmsCoroutine.Clear();
    }

	#endregion

    void Init()
    {
        // m_bInitialized is set only after the adapter check. If the adapter comes back null, a
        // later Awake or Reload tries to load the script again.
        if (m_bInitialized || string.IsNullOrEmpty(m_kUiScriptFile))
            return;

        object[] ret = ScriptMgr.Instance().LoadLuaScript(m_kUiScriptFile);
        // Takes the first value returned by the loaded chunk as the UI table.
        m_scriptAdapter = (LuaTable)ret[0];

        if (m_scriptAdapter == null)
        {
            Debug.LogError("null script adapter, forget to set the singleton mode?:" + m_kUiScriptFile);
            return;
        }

        // Gives Lua code a way back to this component, for example to call WaitForLua or read
        // param1.
        m_scriptAdapter.Set<string, UIScript>("_mono", this);

        if (!string.IsNullOrEmpty(m_kUIScriptHook))
        {
            LuaFunction func = null;
            if (!m_hooks.ContainsKey(m_kUIScriptHook))
            {
                object[] ret2 = ScriptMgr.Instance().LoadLuaScript(m_kUIScriptHook);
                LuaTable table = (LuaTable)ret2[0];
                if (table != null)
                {
                    LuaFunction func2 = null;
                    table.Get("Hook", out func2);
                    if (func2 != null)
                    {
                        func = func2;
                    }
                }
                else
                {
                    Debug.LogError("null rebind script adapter, forget to set the singleton mode?:" + m_kUIScriptHook);
                }

                if(func != null) m_hooks.Add(m_kUIScriptHook, func);
            }
            else
            {
                func = m_hooks[m_kUIScriptHook];
            }
            // The hook receives the UI table before injection and before the lifecycle functions
            // are looked up, so functions the hook adds to the table are picked up below.
            if ( func != null ) func.Call(m_scriptAdapter);
        }

        m_bInitialized = true;

        inject();

        // Names missing from the table leave the field null, and every forwarding method checks
        // for null before calling.
        m_scriptAdapter.Get("Awake", out m_awakeFunc);
        m_scriptAdapter.Get("Start", out m_startFunc);
        m_scriptAdapter.Get("Update", out m_updateFunc);
        m_scriptAdapter.Get("FixedUpdate", out m_fixedUpdateFunc);
        m_scriptAdapter.Get("LateUpdate", out m_LateUpdateFunc);
        m_scriptAdapter.Get("OnDestroy", out m_destroyFunc);
        m_scriptAdapter.Get("OnTitleReturn", out m_titleReturnFunc);
        m_scriptAdapter.Get("OnReturn", out m_returnFunc);
        m_scriptAdapter.Get("OnEnable", out m_onEnableFunc);
        m_scriptAdapter.Get("OnDisable", out m_onDisableFunc);
        m_scriptAdapter.Get("OnTriggerEnter", out m_onTriggerEnterFunc);
        m_scriptAdapter.Get("OnTriggerExit", out m_onTriggerExitFunc);
        m_scriptAdapter.Get("OnAnimationEvent", out m_onAnimationEvent);
        m_scriptAdapter.Get("OnToggle", out m_onToggle);
        m_scriptAdapter.Get("OnRefresh", out m_onRefresh);
    }

    /// <summary>
    /// Lets callers change param1 to param3 and push them to Lua again after Start.
    /// </summary>
    public void Refresh()
    {
        if (m_onRefresh == null)
            return;
        m_onRefresh.Call(param1, param2, param3);
    }

    /// <summary>
    /// Returns at once when a Lua Awake is already cached. Because Init also returns when already
    /// initialized, Reload only does work if an earlier Init did not finish.
    /// </summary>
    void Awake()
    {
        if (m_awakeFunc != null)
            return;

        Init();

        if (m_awakeFunc != null)
            m_awakeFunc.Call(gameObject);
    }

    /// <summary>
    /// Unity runs Start after Awake, so the functions were looked up already. Start passes the
    /// GameObject plus the three params.
    /// </summary>
    void Start()
    {
        if (m_startFunc != null)
            m_startFunc.Call(gameObject, param1, param2, param3);
    }

    public void Reload()
    {
        Awake();
    }

    void Update()
    {
        if (m_bInitialized && !m_bDestroyed)
        {
            if (m_updateFunc != null)
                m_updateFunc.Call(gameObject, Time.deltaTime);
        }
        else
        {
        }
        // Runs every frame, whether or not the Lua table was initialized or destroyed.
        updateCoroutines();
    }

    void FixedUpdate()
    {
        if (m_bInitialized && !m_bDestroyed)
        {
            if (m_fixedUpdateFunc != null)
                m_fixedUpdateFunc.Call();
        }
        else
        {
        }
    }

    void LateUpdate()
    {
        if (m_bInitialized && !m_bDestroyed)
        {
            if (m_LateUpdateFunc != null)
                m_LateUpdateFunc.Call(gameObject, Time.deltaTime);
        }
        else
        {
        }
    }

    /// <summary>
    /// Unity runs OnEnable after Awake, so the first enable already sees the Lua OnEnable.
    /// </summary>
    void OnEnable()
    {
        if (m_onEnableFunc != null)
            m_onEnableFunc.Call(gameObject);
    }

    void OnDisable()
    {
        if (m_onDisableFunc != null)
            m_onDisableFunc.Call(gameObject);
    }

    void OnDestroy()
    {
        // AddToCache is off while the Lua OnDestroy and the disposal run. Afterwards it is set to
        // true rather than back to its earlier value.
        DestroyObjectCollecter.AddToCache = false;
        // Setting this first stops Update, FixedUpdate and LateUpdate from forwarding to the table
        // while it is being torn down.
        m_bDestroyed = true;
        if (m_destroyFunc != null)
        {
            m_destroyFunc.Call(gameObject);
        }
        // Disposal comes after the Lua OnDestroy, because that call needs its function still
        // alive.
        ForceDispose();
        DestroyObjectCollecter.AddToCache = true;
    }

    void OnTitleReturn()
    {
        if (m_titleReturnFunc != null)
        {
            m_titleReturnFunc.Call(gameObject);
        }
    }

    void OnReturn()
    {
        if (m_returnFunc != null)
        {
            m_returnFunc.Call(gameObject);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // Only colliders whose GameObject also has a Rigidbody reach Lua. Other triggers are
        // ignored.
        Rigidbody body = collider.GetComponent<Rigidbody>();

        if (body == null)
            return;

        if (m_onTriggerEnterFunc != null)
        {
            m_onTriggerEnterFunc.Call(collider);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        Rigidbody body = collider.GetComponent<Rigidbody>();

        if (body == null)
            return;

        if (m_onTriggerExitFunc != null)
        {
            m_onTriggerExitFunc.Call(collider);
        }
    }

    void OnAnimationEvent(string param)
    {
        if (m_onAnimationEvent != null)
        {
            m_onAnimationEvent.Call(param);
        }
    }

    void OnToggle()
    {
        // UIToggle.current is the toggle that raised this notification. Its gameObject and current
        // value are passed to Lua.
        if (UIToggle.current == null)
            return;
        bool ret = UIToggle.current.value;
        if (m_onToggle != null)
        {
            m_onToggle.Call(UIToggle.current.gameObject, ret);
        }
    }

    /// <summary>
    /// Releases the table and each cached function. The fields keep their references afterwards and
    /// are not nulled.
    /// </summary>
    void ForceDispose()//强制释放
    {
        if (m_scriptAdapter != null)
            m_scriptAdapter.Dispose();

        if (m_awakeFunc != null)
            m_awakeFunc.Dispose();

        if (m_startFunc != null)
            m_startFunc.Dispose();

        if (m_updateFunc != null)
            m_updateFunc.Dispose();

        if (m_fixedUpdateFunc != null)
            m_fixedUpdateFunc.Dispose();

        if (m_destroyFunc != null)
            m_destroyFunc.Dispose();

        if (m_titleReturnFunc != null)
            m_titleReturnFunc.Dispose();

        if (m_returnFunc != null)
            m_returnFunc.Dispose();

        if (m_onDisableFunc != null)
            m_onDisableFunc.Dispose();

        if (m_onTriggerEnterFunc != null)
            m_onTriggerEnterFunc.Dispose();

        if (m_onTriggerExitFunc != null)
            m_onTriggerExitFunc.Dispose();

        if (m_onAnimationEvent != null)
            m_onAnimationEvent.Dispose();

        if (m_LateUpdateFunc != null)
            m_LateUpdateFunc.Dispose();

        if (m_onEnableFunc != null)
            m_onEnableFunc.Dispose();

        if (m_onToggle != null)
            m_onToggle.Dispose();

        if (m_onRefresh != null)
            m_onRefresh.Dispose();
    }

    /// <summary>
    /// 等待指定时间后执行lua函数
    /// </summary>
    /// <param name="sec"></param>
    /// <param name="cb"></param>
    /// <returns></returns>
    public int WaitForLua(float sec, LuaFunction cb)
    {
        // A null callback starts nothing and returns -1 instead of a handle.
        if ( cb == null ) return -1;
        Coroutine co = this.StartCoroutine(wait(sec,cb));
        // The handle goes back to Lua, which can pass it to StopCoroutineForLua.
        mapCoroutine[++coroutineIndex] = new WeakReference(co);
        return coroutineIndex;
    }

    IEnumerator wait(float sec, LuaFunction cb)
    {
        // WaitForSeconds counts scaled time, so the delay stretches when Time.timeScale is below
        // 1.
        yield return new WaitForSeconds(sec);
        cb.Call();
    }

    /// <summary>
    /// 间隔n帧执行lua函数
    /// </summary>
    public int StepForLua(int n, LuaFunction cb)
    {
        if ( cb == null ) return -1;
        Coroutine co = this.StartCoroutine(step(n,cb));
        mapCoroutine[++coroutineIndex] = new WeakReference(co);
        return coroutineIndex;
    }

    IEnumerator step(int n, LuaFunction cb)
    {
        // Each yield null waits one frame. With n = 2 the callback runs on the second frame after
        // start. With n <= 0 it runs immediately inside StartCoroutine, before the handle is
        // stored.
        for ( int i = 0; i < n; ++i )
        {
            yield return null;//间隔n帧
        }
        cb.Call();
    }

    public void StopCoroutineForLua(int index)
    {
        // Unknown or already removed handles are ignored. A known entry is removed whether or not
        // its coroutine was still alive.
        if (mapCoroutine.ContainsKey(index))
        {
            WeakReference wr = mapCoroutine[index];
            if (wr != null && wr.IsAlive)
            {
                StopCoroutine(wr.Target as Coroutine);
            }
            mapCoroutine.Remove(index);
        }
    }
}
