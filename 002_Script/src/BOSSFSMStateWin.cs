/*
 * Boss win state: it switches the unit to idle through Idle before the base win state's Enter
 * runs.
 */
using UnityEngine;

public class BOSSFSMStateWin : UnitFSMStateWin
{
    public BOSSFSMStateWin(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override void Enter()
    {
        Unit kControl = (Unit)m_kControl;
        kControl.Idle();
      base.Enter();
    }

}
