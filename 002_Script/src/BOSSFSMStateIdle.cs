/*
 * Boss idle state: it defers transitions to BOSS.CheckFSMTransitions and, after the base idle
 * update, keeps the warrior's formation position updated.
 */
using UnityEngine;

public class BOSSFSMStateIdle : UnitFSMStateIdle
{
    public BOSSFSMStateIdle(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
      return ((BOSS)this.m_kControl).CheckFSMTransitions(this.m_eID);
    }

    public override void Update(float fDelta)
    {
            base.Update(fDelta);
            ((BOSS)this.m_kControl).GetWarrior().UpdateFormationPosition(false);
    }
}
