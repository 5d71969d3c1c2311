/*
 * Coroutine that starts ScriptMgr with the bootstrap_game script, yields a frame at a time until
 * it reports initialized, then fetches the QualityManager and DebugOutput singletons.
 */
using System.Collections;

class GameSystemInitializer : VALSANEX.Game.SystemInitializer
{
    public override IEnumerator InitProcess ()
    {
        VALSANEX.Singleton<ScriptMgr>.Instance().Init("bootstrap_game");

        while (VALSANEX.Singleton<ScriptMgr>.Instance().initialized == false)
        {
            yield return 0;
        }

        QualityManager qm = VALSANEX.Singleton<QualityManager>.Instance();
        VALSANEX.DebugOutput debug = VALSANEX.Singleton<VALSANEX.DebugOutput>.Instance();
    }
}
