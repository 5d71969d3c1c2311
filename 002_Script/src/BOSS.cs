/*
 * Drives a boss unit through an eight-state machine with idle as the default. Each boss state's
 * CheckTransitions calls back into CheckFSMTransitions, which reads the owning Warrior's flags.
 * UpdateMove steps the transform toward the target position.
 */
using UnityEngine;

public class BOSS : Unit
{
    public BOSS(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType)
      : base(kGo, kGroup, nIndex, miliType, true)
    {
      // Idle is both registered and made the default, so the machine has a state to start in
      // before any transition is checked.
      BOSSFSMStateIdle state1 = new BOSSFSMStateIdle(StateID.UNIT_SID_IDLE, this);
      m_kMachine.AddState(state1);
      m_kMachine.SetDefaultState(state1);
      FSMState state2 = new BOSSFSMStateMove(StateID.UNIT_SID_MOVE, this);
      m_kMachine.AddState(state2);
      FSMState state3 = new BOSSFSMStateAttack(StateID.UNIT_SID_ATTACK, this);
      m_kMachine.AddState(state3);
      FSMState state4 = new BOSSFSMStateAttackLongDistance(StateID.UNIT_SID_ATTACK_LONGDISTANCE, this);
      m_kMachine.AddState(state4);
      FSMState state5 = new BOSSFSMStateDeath(StateID.UNIT_SID_DEATH, this);
      m_kMachine.AddState(state5);
      FSMState state6 = new BOSSFSMStateWin(StateID.UNIT_SID_WIN, this);
      m_kMachine.AddState(state6);
      FSMState state7 = new BOSSFSMStateAssault(StateID.UNIT_SID_ASSAULT, this);
      m_kMachine.AddState(state7);
      FSMState state8 = new BOSSFSMStateCasting(StateID.UNIT_SID_CASTING, this);
      m_kMachine.AddState(state8);
    }

    public override void UpdateMove(float fDelta)
    {
      Vector3 pos = GetTargetPos() - this.GetPos();
      // The step is capped at the remaining distance, so the unit never overshoots. With speed 4
      // and fDelta 0.1 the step is 0.4, but with 0.3 left it is 0.3. A zero offset normalizes to a
      // zero vector, so nothing moves.
      Vector3 vector3 = Mathf.Min(pos.magnitude, GetVel().magnitude * fDelta) * pos.normalized;
      m_kTransform.Translate(vector3, Space.World);
    }

    public StateID CheckFSMTransitions(StateID curStateId)
    {
      // Death outranks win, and both outrank the action flags, which are tested in this fixed
      // order. When no flag holds, the current state is kept.
      if (GetWarrior().IsDead())
        return StateID.UNIT_SID_DEATH;
      if (GetWarrior().IsWin())
      {
        return StateID.UNIT_SID_WIN;
      }
      else
      {
        if (GetWarrior().IsMoving())
          return StateID.UNIT_SID_MOVE;
        if (GetWarrior().IsHand2HandAttacking())
          return StateID.UNIT_SID_ATTACK;
        if (GetWarrior().IsShotting())
          return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
        if (GetWarrior().IsAssaulting())
          return StateID.UNIT_SID_ASSAULT;
        if (GetWarrior().IsCasting())
          return StateID.UNIT_SID_CASTING;
        if (this.GetWarrior().IsIdle() || this.GetWarrior().IsDizzy())
          return StateID.UNIT_SID_IDLE;
        return curStateId;
      }
    }
}
