/*
 * A door unit whose state machine holds only an idle state with no overrides of its own, so the
 * door makes no state changes here. Returning false from _ShouldChangePosRot keeps its position
 * and rotation fixed.
 */
using UnityEngine;

//! 静态Door
public class StaticDoorFSMStateIdle : FSMState
{
    public StaticDoorFSMStateIdle(StateID eID, FSMControl kControl)
        : base(eID, kControl)
    {

    }

}

/// <summary>
/// The door has no death or attack state registered, so its machine can only ever be in idle.
/// </summary>
public class StaticDoor : Unit
{
    public StaticDoor(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType, bool initPosRot)
        : base(kGo, kGroup, nIndex, miliType, initPosRot)
    {
        StaticDoorFSMStateIdle kIdleState = new StaticDoorFSMStateIdle(StateID.UNIT_SID_IDLE, this);
        m_kMachine.AddState(kIdleState);
        m_kMachine.SetDefaultState(kIdleState);
    }

    protected override bool _ShouldChangePosRot()
    {
        return false;
    }
}
