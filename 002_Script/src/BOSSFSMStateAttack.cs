/*
 * Melee attack state for the boss. Entering and leaving refresh every formation on the
 * battlefield, and each update turns the boss toward its target warrior before the base attack
 * update runs.
 */
using UnityEngine;

public class BOSSFSMStateAttack : UnitFSMStateAttack
{
    public BOSSFSMStateAttack(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
      return ((BOSS) m_kControl).CheckFSMTransitions(m_eID);
    }

    public override void Enter()
    {
      base.Enter();
      Game.Instance().GetBattlefield().RefreshAllFormation();
    }

    public override void Update(float fDelta)
    {
      BOSS unitkControl = (BOSS) m_kControl;
      if (unitkControl.GetWarrior().GetTargetWarriorPos(out unitkControl.m_kCurAttackPos))
      {
        // The boss turns only when the target position differs from the stored one, and it stores
        // the new position after turning, so the same rotation is not forced every frame.
        if (unitkControl.m_kCurAttackPos != unitkControl.m_kLastAttackPos)
        {
          unitkControl.ForceRot(unitkControl.m_kCurAttackPos - unitkControl.GetPos());
          unitkControl.m_kLastAttackPos = unitkControl.m_kCurAttackPos;
        }
      }
      base.Update(fDelta);
    }

    public override void Exit()
    {
      Game.Instance().GetBattlefield().RefreshAllFormation();
      base.Exit();
    }
}
