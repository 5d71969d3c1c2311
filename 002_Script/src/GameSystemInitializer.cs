/*
 * Coroutine that starts ScriptMgr with the bootstrap_game script, yields a frame at a time until
 * it reports initialized, then fetches the QualityManager and DebugOutput singletons.
 */
using System.Collections;

class GameSystemInitializer : VALSANEX.Game.SystemInitializer
{
    public override IEnumerator InitProcess ()
    {
        VALSANEX.Singleton<VALSANEX.ScriptMgr>.Instance().Init("bootstrap_game");

        while (VALSANEX.Singleton<VALSANEX.ScriptMgr>.Instance().initialized == false)
        {
            yield return 0;
        }

        VALSANEX.QualityManager qm = VALSANEX.Singleton<VALSANEX.QualityManager>.Instance();
        VALSANEX.DebugOutput debug = VALSANEX.Singleton<VALSANEX.DebugOutput>.Instance();
    }
}
