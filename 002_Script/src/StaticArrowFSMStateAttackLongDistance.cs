/*
 * Ranged attack state for a fixed arrow tower. Enter only starts the looping attack animation and
 * does not call the base Enter, so the damage stage is not reset here. Update still comes from the
 * base class.
 */
using UnityEngine;

//! 固定箭塔远程攻击状态
public class StaticArrowFSMStateAttackLongDistance : StaticArrowFSMBase
{
    // 构造
    public StaticArrowFSMStateAttackLongDistance(StateID eID, FSMControl kControl, bool isNullModel)
        : base(eID, kControl, isNullModel)
    {
    }

    //! 进入时
    public override void Enter()
    {
        Unit kUnit = (Unit)m_kControl;

		// 播放远程攻击动作（播放时间为一次远程攻击完整时间，等待时长受场景编辑时决定）
        kUnit.PlayAnim("longdist_attack", false, false, true, false);
    }
}
