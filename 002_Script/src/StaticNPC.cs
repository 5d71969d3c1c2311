/*
 * A fixed NPC with idle as the default state, plus death and ranged attack states. It always
 * passes true for initPosRot and, unlike the tower, door and wall, does not override
 * _ShouldChangePosRot.
 */
using UnityEngine;

//! 固定NPC类，状态：闲置状态、死亡状态、远程攻击状态
public class StaticNPC : Unit
{
	
	// 构造函数
	//     kGo: 模型
	//     kGroup: 所属组
	//     nIndex: 编号
	//     miliType: 种类
    public StaticNPC(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType) 
		: base(kGo, kGroup, nIndex, miliType, true)
    {
		// Idle is kept in a variable because it is both registered and made the default state.
		StaticNPCFSMStateIdle kIdleState = new StaticNPCFSMStateIdle(StateID.UNIT_SID_IDLE, this);
		m_kMachine.AddState(kIdleState);
		
		m_kMachine.AddState(new StaticNPCFSMStateDeath(StateID.UNIT_SID_DEATH, this));
		m_kMachine.AddState(new StaticNPCFSMStateAttackLongDistance(StateID.UNIT_SID_ATTACK_LONGDISTANCE, this));
		
    	m_kMachine.SetDefaultState(kIdleState);
    }
}
