/*
 * Boss move state. Entering restores and then locks the warrior's formation. Each update refreshes
 * formation positions and picks the run animation from the warrior's second action. Leaving snaps
 * the boss onto its target if it has not arrived, then unlocks the formation.
 */
using UnityEngine;

public class BOSSFSMStateMove : UnitFSMStateMove
{
    public BOSSFSMStateMove(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
      return ((BOSS) m_kControl).CheckFSMTransitions(m_eID);
    }

    public override void Update(float fDelta)
    {
      base.Update(fDelta);
      BOSS unitkControl = (BOSS) m_kControl;
            unitkControl.GetWarrior().UpdateFormationPosition(false);
            // Each animation is played only when it is not already current, so it is not restarted
            // every frame.
            if (unitkControl.GetWarrior().GetSecondAction() == WarriorGroupAction.GA_MOVE && unitkControl.GetAnimationName() != "run")
                unitkControl.PlayAnim("run", false, false, false, false);
            else if (unitkControl.GetWarrior().GetSecondAction() == WarriorGroupAction.GA_GONGBING_SHEJI && unitkControl.GetAnimationName() != "run_attack")
                unitkControl.PlayAnim("run_attack", false, false, true, false);
    }

    public override void Enter()
    {
      BOSS unitkControl = (BOSS) m_kControl;
      unitkControl.GetWarrior().RestoreFormation();
      unitkControl.GetWarrior().LockFormation();
      base.Enter();
    }

    public override void Exit()
    {
      BOSS unitkControl = (BOSS) m_kControl;
      // Snapping the transform and calling ForceArrive puts the boss at its target even when the
      // state ends before it got there.
      if (!unitkControl.ArriveTarget())
      {
            unitkControl.GetTransform().position = unitkControl.GetTargetPos();
        unitkControl.GetWarrior().ForceArrive();
      }
      unitkControl.GetWarrior().UnLockFormation();
      base.Exit();
    }
}
