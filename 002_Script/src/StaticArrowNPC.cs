/*
 * A fixed arrow tower unit with two states, idle as the default and ranged attack. Both states
 * receive isNULLModel, so towers without a model skip the broken effect. Returning false from
 * _ShouldChangePosRot keeps the tower from changing its position and rotation.
 */
using UnityEngine;

//! 固定箭塔NPC类，状态：闲置状态、远程攻击状态
public class StaticArrowNPC : Unit
{
	
	// 构造函数
	//     kGo: 箭塔模型
	//     kGroup: 所属组
	//     nIndex: 箭塔编号
	//     miliType: 箭塔种类
	//     isNULLModel: 是否为空模型
    // initPosRot 是否设置箭塔的位置朝向
    public StaticArrowNPC(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType, bool isNULLModel, bool initPosRot) 
		: base(kGo, kGroup, nIndex, miliType, initPosRot)
    {
        StaticArrowFSMStateIdle kIdleState = new StaticArrowFSMStateIdle(StateID.UNIT_SID_IDLE, this, isNULLModel);
        m_kMachine.AddState(kIdleState);
        m_kMachine.AddState(new StaticArrowFSMStateAttackLongDistance(StateID.UNIT_SID_ATTACK_LONGDISTANCE, this, isNULLModel));
		
        m_kMachine.SetDefaultState(kIdleState);
    }

    // 是否改变位置朝向
    protected override bool _ShouldChangePosRot()
    {
        return false;
    }
}
