/*
 * Ranged attack state for an NPC. It matches its facing to the commander's rotation on entry and
 * on every update, and takes its transitions from hits, group actions and the commander's state.
 */
using UnityEngine;

public class NPCFSMStateAttackLongDistance : FSMState
{
    public NPCFSMStateAttackLongDistance(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
      NPC unitkControl = (NPC) m_kControl;
      if (unitkControl.GetDeath())
        return StateID.UNIT_SID_DEATH;
      // Suffer flags are cleared on use, so each hit causes one transition.
      if (unitkControl.GetSufferTuji())
      {
        unitkControl.SetSufferTuji(false);
        return StateID.UNIT_SID_SUFFER_TUJI;
      }
      else
      {
        if (unitkControl.GetSufferYingji())
        {
          unitkControl.SetSufferYingji(false);
          return StateID.UNIT_SID_SUFFER_YINGJI;
        }
        if (unitkControl.GetSufferTrap())
        {
          unitkControl.SetSufferTrap(false);
          return StateID.UNIT_SID_SUFFER_TRAP;
        }
        if (unitkControl.GetWarrior().IsAssaulting())
          return StateID.UNIT_SID_ASSAULT;
        if (unitkControl.GetWarrior().IsCasting())
          return StateID.UNIT_SID_CASTING;
        // The commander's state decides the rest: idle goes to idle, attack to melee attack, and
        // win to win. Move or chase depends on whether this unit has reached its target.
        StateID currentStateId = unitkControl.GetWarrior().GetCommander().GetCurrentStateID();
        if (currentStateId == StateID.UNIT_SID_IDLE)
          return StateID.UNIT_SID_IDLE;
        if (currentStateId == StateID.UNIT_SID_MOVE || currentStateId == StateID.UNIT_SID_CHASE)
        {
          // A unit short of its target switches to follow; one already there switches to idle.
          if (!unitkControl.ArriveTarget())
            return StateID.UNIT_SID_FOLLOW;
          return StateID.UNIT_SID_IDLE;
        }
        if (currentStateId == StateID.UNIT_SID_ATTACK)
          return StateID.UNIT_SID_ATTACK;
        if (currentStateId == StateID.UNIT_SID_WIN)
          return StateID.UNIT_SID_WIN;
    }
      return m_eID;
    }

    public override void Enter()
    {
      // Enter plays the long-distance animation but does not call the base Enter.
      Unit kControl = (Unit) m_kControl;
      kControl.PlayAnim("longdist_attack", false, false, true, false);
      kControl.ForceRot(kControl.GetWarrior().GetCommanderRot());
    }

    public override void Update(float fDelta)
    {
      Unit kControl = (Unit) m_kControl;
      kControl.ForceRot(kControl.GetWarrior().GetCommanderRot());
      base.Update(fDelta);
    }
}
