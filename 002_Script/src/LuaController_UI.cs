/*
 * Runs the Lua UI bootstrap outside of full game mode, and drives the script manager with frame
 * and timing data each frame.
 */
using UnityEngine;
using LuaInterface;
using VALSANEX;

public class LuaController_UI : MonoBehaviour
{

    public static LuaController_UI Instance { get; private set; }

    #region variables

    private int frame = 0;

    #endregion variables


    #region private functions

    #region unity functions
    /// <summary>
    /// awake
    /// </summary>
    private void Awake()
    {
        // When a Game instance exists, the component disables itself, so Update never drives the
        // script manager and Instance stays unset.
        if(Game.Instance() != null)
        {
            Debug.LogError("can not load in Game mode");
            enabled = false;
            return;
        }

        Instance = this;
        ResourceMgr.InitWithPackage(new VALSANEX.Core.PathProvider());
        // The package path provider must be set before the script manager loads the bootstrap
        // script.
        VALSANEX.Singleton<ScriptMgr>.Instance().Init("bootstrap_ui");
    }

    void Update()
    {
        frame++;
        // The frame counter starts at 1 on the first Update and increases once per rendered frame.
        VALSANEX.Singleton<ScriptMgr>.Instance().Update(frame, Time.time, Time.realtimeSinceStartup, Time.deltaTime);
    }

    void OnApplicationQuit()
    {
        // Only the instance that performed Init releases the script manager.
        if (Instance != this)
            return;
        VALSANEX.Singleton<ScriptMgr>.Release();
    }
    #endregion unity functions

    #endregion

}
