/*
 * Hosts the single Lua state that runs the game's scripted logic. Init releases any previous
 * state, then initEnv builds a new one, opens the native protobuf, cjson and bit libraries,
 * registers C# exports and installs the file loader and error hook. bootstrap then runs "init" and
 * the named bootstrap script, whose first return value must be the entry table. C# caches the
 * table's functions for per-frame updates, server messages and UI events. Update drives the Lua
 * tick, runs a Lua garbage step and flushes UI listener keys queued during the frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALSANEX;
using Script;
using LuaInterface;

#region Sub Classes
public class ScriptMgr : Singleton<ScriptMgr>
{
    /// <summary>
    /// Bundle from which script text is read; each requested name gets ".lua" appended.
    /// </summary>
    const string LUA_BUNDLE = "lua.uab";

    // module lua code state
    LuaState m_scriptState;

    public bool initialized { get; set; }
    string scriptBootstrap;

    // bootstrap lua code table
    LuaTable m_scriptEntry;

    LuaFunction m_updateFunc;
    LuaFunction m_pollFunc;
    LuaFunction m_requireFunc;
    LuaFunction m_traceFunc;
    LuaFunction m_processBattleServerFunc;
    LuaFunction m_uiEventFunc;
    LuaFunction m_uiUnregisterFunc;
    
    /// <summary>
    /// Cache of entry-table functions looked up by CallLua; bootstrap clears it because cached
    /// functions belong to the state they came from.
    /// </summary>
    Dictionary<string, LuaFunction> mapLuaFunction = new Dictionary<string, LuaFunction>();
    /// <summary>
    /// Counter for GetFreeKey. It starts at 1 and only grows, so keys are not reused within a
    /// session.
    /// </summary>
    int m_luaKey = 1;
    /// <summary>
    /// Keys queued by AddUnregisterItem and passed to Lua in batch at the end of the next Update.
    /// </summary>
    List<int> m_unregisterKeys = new List<int>();
    // init/release ======================================
    void initEnv()
    {
        // Always a fresh state, because Init has already released the old one.
        m_scriptState = new LuaState();

        // delegates transfer between c# and lua
        UIScript.m_hooks.Clear();

        // restore the env
        int top = LuaDLL.lua_gettop(m_scriptState.L);
        // protobuf-c
        LuaDLL.luaopen_protobuf_c(m_scriptState.L);

        // cjson
        LuaDLL.luaopen_cjson(m_scriptState.L);

        // bit
        LuaDLL.luaopen_bit(m_scriptState.L);
        // cjson buggy !!!
        LuaDLL.lua_settop(m_scriptState.L, top);

        // register the c# interface to lua
        LogicExport2Lua.Reg(m_scriptState.L);

        // Set before bootstrap below loads any script.
        LuaStatic.customerfileLoader = LuaFileLoader;

        LuaStatic.customerFailAction = LuaErrorHandler;

        m_requireFunc = m_scriptState.GetFunction("dofile");

        bootstrap();
    }

    byte[] LuaFileLoader(string luaFileName)
    {
        byte[] bytes = null;
        if (RemoteCtrl.Instance != null)
        {
            // A debug copy from RemoteCtrl takes priority when that instance exists, e.g. "init"
            // is requested as "init.lua".
            bytes = RemoteCtrl.Instance.LoadFromDebug(luaFileName + ".lua");
        }
        if (bytes == null)
        {
            // A null result from the debug source, or no RemoteCtrl at all, falls back to the Lua
            // bundle.
            bytes = ResourceMgr.SyncLoadAssetFromTextBundle(LUA_BUNDLE, luaFileName + ".lua");
        }

        return bytes;
    }

    void bootstrap()
    {
        SafeLoadLuaScript("init");
        // The result of "init" is discarded. The bootstrap script's first return value is cast to
        // LuaTable and becomes the entry table.
        object[] result = SafeLoadLuaScript(scriptBootstrap);
        // On a failed or empty load, the function fields stay null after Init's release, so Update
        // and ProcessMsg_BattleServer skip them.
        if (result == null || result.Length == 0)
        {
            mapLuaFunction.Clear();
            return;
        }
        m_scriptEntry = (LuaTable)result[0];

        LuaFunction initFunc;
        m_scriptEntry.Get("Init", out initFunc);
        // Init runs before the other entry functions are read.
        initFunc.Call();
        
        m_scriptEntry.Get("pollMessage", out m_pollFunc);
        m_scriptEntry.Get("Update", out m_updateFunc);
        m_scriptEntry.Get("stackTrace", out m_traceFunc);
        m_scriptEntry.Get("on_ui_event_listener", out m_uiEventFunc);
        m_scriptEntry.Get("unreg_event_listener", out m_uiUnregisterFunc);
        m_scriptEntry.Get("processMsg_BattleServer", out m_processBattleServerFunc);
        mapLuaFunction.Clear();
    }

    public bool Init(string script)
    {
        // Always returns true. Script failures are reported through LuaErrorHandler instead of the
        // return value.
        initialized = false;
        scriptBootstrap = script;

        ReleaseLuaState();
        
        initEnv();

        return true;
    }

    // update the lua control module here
    public void Update(int frame, float time, float realTime, float delta)
    {
        // Order per frame: the Lua tick first, then the state's gc, then the listener
        // unregistrations.
        if (m_updateFunc != null)
            m_updateFunc.Call(frame, time, realTime, delta);

        if (m_scriptState != null)
        {
            m_scriptState.gc();
        }
        if (m_unregisterKeys.Count > 0)
        {
            if (m_uiUnregisterFunc != null)
                for (int i = 0, length = m_unregisterKeys.Count; i < length; ++i)
                    m_uiUnregisterFunc.Call(m_unregisterKeys[i]);
            // The queue is cleared even when no unregister function exists, so those keys are
            // dropped.
            m_unregisterKeys.Clear();
        }
    }

    /// <summary>
    /// just load one piece of lua code
    /// </summary>
    public object[] SafeLoadLuaScript(string script)
    {
        try
        {
            // Errors are logged and recorded as a Lua script error, and the caller gets null
            // instead of an exception.
            return LoadLuaScript(script);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
            LuaErrorHandler(VALSANEX.Game.CLIENT_INIT_ERROR_STATE.CLIENT_INIT_ERROR_STATE_LUA_SCRIPT, ex.ToString());
        }

        return null;
    }

    public object[] LoadLuaScript(string script)
    {
        // Throws on failure. The script name doubles as the chunk name shown in Lua error
        // messages.
        byte[] chunk = LuaStatic.LoadFile(script);
        object[] result = m_scriptState.DoString(chunk, script);

        return result;
    }
    // call any functions exposed to lua
    public object CallLua(string functionName, params object[] pArgs)
    {
        // Caches each function the first time it is found. A name missing from the entry table is
        // not cached and is looked up again on every call. Only the first return value is passed
        // back, or null when there is none.
        LuaFunction func = null;
        if (!mapLuaFunction.TryGetValue(functionName, out func))
        {
            m_scriptEntry.Get(functionName, out func);
            if (func == null)
                return null;

            mapLuaFunction[functionName] = func;
        }

        object[] results = func.Call(pArgs);
        if (results == null || results.Length == 0)
            return null;

        return results[0];
    }
    public LuaTable FindCsvItem(params object[] pArgs)
    {
        object obj = CallLua("FindCsvItem", pArgs);

        // A missing function gives null, which casts fine. A result that is not a table throws
        // InvalidCastException.
        return (LuaTable)obj;
    }

    public void PollSCMessage(int msgType, byte[] msgData)
    {
        // Needs a successful bootstrap, since m_pollFunc is called without a null check.
        m_pollFunc.Call(msgType, msgData);
    }

    public void ProcessMsg_BattleServer(int msgType, byte[] data)
    {
        if (m_processBattleServerFunc != null)
            m_processBattleServerFunc.Call(msgType, data);
    }

    public void OnUiEvent(params object[] args)
    {
        m_uiEventFunc.Call(args);
    }
    public void AddUnregisterItem(int key)
    {
        m_unregisterKeys.Add(key);
    }
    public int GetFreeKey()
    {
        // Post-increment: the first call returns 1, the next 2.
        return m_luaKey++;
    }

    public string LuaTraceback()
    {
        if (m_traceFunc != null)
        {
            object[] result = m_traceFunc.Call();
            // Yields null when the first result is not a string.
            return result[0] as string;
        }

        return string.Empty;
    }

    public void LuaErrorHandler(VALSANEX.Game.CLIENT_INIT_ERROR_STATE type, string reason)
    {
        // if error state initialization ignore this error
        if (Game.Instance().GetInitializer().State == VALSANEX.Game.CLIENT_INIT_STATE.CLIENT_INIT_STATE_SUCC)
            return;

        Game.Instance().GetInitializer().ErrorState = VALSANEX.Game.CLIENT_INIT_ERROR_STATE.CLIENT_INIT_ERROR_STATE_LUA;

        // record the 1st error  
        if (Game.Instance().GetInitializer().AnalyzeError == 0)
            Game.Instance().GetInitializer().AnalyzeError = (int)type;

        // Two message slots are filled in order, and any third or later message is dropped.
        if (string.IsNullOrEmpty(Game.Instance().GetInitializer().LastErrorMsg1))
            Game.Instance().GetInitializer().LastErrorMsg1 = reason;
        else if (string.IsNullOrEmpty(Game.Instance().GetInitializer().LastErrorMsg2))
            Game.Instance().GetInitializer().LastErrorMsg2 = reason;
    }

    public void ClearErrorHandler()
    {
        // Detaches this manager's handler from LuaStatic, so later Lua failures no longer reach
        // LuaErrorHandler.
        LuaStatic.customerFailAction = null;
    }


    public void ReleaseLuaState()
    {
        if (m_scriptState != null)
        {
            // The entry table is disposed before the state is closed. Cached entry functions are
            // nulled after the state is gone.
            if (m_scriptEntry != null)
                m_scriptEntry.Dispose();
            m_scriptEntry = null;
            m_scriptState.gc();

            m_scriptState.Close();
            m_scriptState.Dispose();
            m_scriptState = null;

            m_pollFunc = null;
            m_processBattleServerFunc = null;
            m_updateFunc = null;
            m_traceFunc = null;
            m_uiEventFunc = null;
            m_uiUnregisterFunc = null;
        }
    }

    public void GC()
    {
        // Collects the managed heap, then runs a full Lua collection. Requires a live state.
        System.GC.Collect();
        LuaDLL.lua_gc(m_scriptState.L, LuaGCOptions.LUA_GCCOLLECT, 0);
    }
    public int LuaGCCount()
    {
        // LUA_GCCOUNT reports the Lua heap size in kilobytes.
        return LuaDLL.lua_gc(m_scriptState.L, LuaGCOptions.LUA_GCCOUNT, 0);
    }
}
#endregion Sub Classes
