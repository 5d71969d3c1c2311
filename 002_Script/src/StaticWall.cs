/*
 * A wall unit whose only state is an idle built on the shared unit idle state. It adds nothing, so
 * the wall behaves as that state does. Returning false from _ShouldChangePosRot keeps the wall
 * from changing its position and rotation.
 */
using UnityEngine;

//! 静态Wall
public class StaticWallFSMStateIdle : UnitFSMStateIdle
{
    public StaticWallFSMStateIdle(StateID eID, FSMControl kControl)
        : base(eID, kControl)
    {

    }
}

/// <summary>
/// A wall registers no other states, so it never leaves idle.
/// </summary>
public class StaticWall : Unit
{
    public StaticWall(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType, bool initPosRot)
        : base(kGo, kGroup, nIndex, miliType, initPosRot)
    {
        StaticWallFSMStateIdle kIdleState = new StaticWallFSMStateIdle(StateID.UNIT_SID_IDLE, this);
        m_kMachine.AddState(kIdleState);
        m_kMachine.SetDefaultState(kIdleState);
    }

    protected override bool _ShouldChangePosRot()
    {
        return false;
    }
}
