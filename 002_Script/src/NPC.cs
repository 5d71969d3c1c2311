/*
 * Soldier-level unit that registers fifteen states, using the shared UnitFSMStateDeath and
 * UnitFSMStateWin for death and win and NPC classes for the rest. Idle is set as the default after
 * all states are added. Its states mostly mirror the commander's current state, and UpdateMove
 * steps the unit toward either its target or a kick-back point.
 */
using UnityEngine;

public class NPC : Unit
{
    public NPC(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType)
      : base(kGo, kGroup, nIndex, miliType, true)
    {
      NPCFSMStateIdle state1 = new NPCFSMStateIdle(StateID.UNIT_SID_IDLE, this);
      m_kMachine.AddState(state1);
      FSMState state2 = new NPCFSMStateFollow(StateID.UNIT_SID_FOLLOW, this);
      m_kMachine.AddState(state2);
      FSMState state3 = new NPCFSMStateAttack(StateID.UNIT_SID_ATTACK, this);
      m_kMachine.AddState(state3);
      FSMState state4 = new NPCFSMStateAttackApproach(StateID.UNIT_SID_ATTACK_APPROACH, this);
      m_kMachine.AddState(state4);
      FSMState state5 = new NPCFSMStateAttackPrepare(StateID.UNIT_SID_ATTACK_PREPARE, this);
      m_kMachine.AddState(state5);
      FSMState state6 = new NPCFSMStateEscape(StateID.UNIT_SID_ESCAPE, this);
      m_kMachine.AddState(state6);
      FSMState state7 = new NPCFSMStateAttackIdle(StateID.UNIT_SID_ATTACK_IDLE, this);
      m_kMachine.AddState(state7);
      FSMState state8 = new UnitFSMStateDeath(StateID.UNIT_SID_DEATH, this);
      m_kMachine.AddState(state8);
      FSMState state9 = new NPCFSMStateAttackLongDistance(StateID.UNIT_SID_ATTACK_LONGDISTANCE, this);
      m_kMachine.AddState(state9);
      FSMState state10 = new UnitFSMStateWin(StateID.UNIT_SID_WIN, this);
      m_kMachine.AddState(state10);
      FSMState state11 = new NPCFSMStateSufferTuji(StateID.UNIT_SID_SUFFER_TUJI, this);
      m_kMachine.AddState(state11);
      FSMState state12 = new NPCFSMStateSufferYingji(StateID.UNIT_SID_SUFFER_YINGJI, this);
      m_kMachine.AddState(state12);
      FSMState state13 = new NPCFSMStateSufferTrap(StateID.UNIT_SID_SUFFER_TRAP, this);
      m_kMachine.AddState(state13);
      FSMState state14 = new NPCFSMStateAssault(StateID.UNIT_SID_ASSAULT, this);
      m_kMachine.AddState(state14);
      FSMState state15 = new NPCFSMStateCasting(StateID.UNIT_SID_CASTING, this);
      m_kMachine.AddState(state15);
      m_kMachine.SetDefaultState(state1);
    }

    public override void UpdateMove(float fDelta)
    {
      // A dead unit is not moved at all.
      if (GetDeath())
      {
        return;
      }
      else
      {
        // While in the suffer-tuji or suffer-trap state the unit heads for GetKickBackTarget
        // instead of GetTargetPos. Every other state uses the normal target.
        Vector3 pos = !(m_kMachine.GetCurrentStateID() == StateID.UNIT_SID_SUFFER_TUJI) && !(m_kMachine.GetCurrentStateID() == StateID.UNIT_SID_SUFFER_TRAP) ? GetTargetPos() - this.GetPos() : GetKickBackTarget() - this.GetPos();
        // The step is the smaller of the remaining distance and speed times fDelta. At speed 5 and
        // fDelta 0.02 it moves 0.1 per update until it is closer than that, then lands exactly on
        // the point.
        Vector3 vector3 = Mathf.Min(pos.magnitude, GetVel().magnitude * fDelta) * pos.normalized;
        m_kTransform.Translate(vector3, Space.World);
        return;
      }
    }
}
