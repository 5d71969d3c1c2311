/*
 * Keeps a boss in idle behaviour while it casts, leaving only when the boss's own transition check
 * says so.
 */
using UnityEngine;

public class BOSSFSMStateCasting : UnitFSMStateIdle
{
    public BOSSFSMStateCasting(StateID eID, FSMControl kControl) : base(eID, kControl)
    {

    }

    public override StateID CheckTransitions()
    {
        BOSS boss = (BOSS)m_kControl;
        return boss.CheckFSMTransitions(m_eID);
    }
}
