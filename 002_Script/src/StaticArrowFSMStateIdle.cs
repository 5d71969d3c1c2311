/*
 * Idle state for a fixed arrow tower. It keeps the damage-stage updates from the base class and
 * changes state only when the commander is in ranged attack; otherwise it stays idle.
 */
using UnityEngine;

//! 固定箭塔闲置状态
public class StaticArrowFSMStateIdle : StaticArrowFSMBase
{
    // 构造
    public StaticArrowFSMStateIdle(StateID eID, FSMControl kControl, bool isNULLModel)
        : base(eID, kControl, isNULLModel)
    {
    }

    //! 检查状态
    public override StateID CheckTransitions()
    {
        Unit kUnit = (Unit)m_kControl;

        // 当前指挥官状态为远程攻击状态？
        StateID kCommandStateID = kUnit.GetWarrior().GetCommander().GetCurrentStateID();
        if (kCommandStateID == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
        {
            return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
        }
        
        return m_eID;
    }
}
