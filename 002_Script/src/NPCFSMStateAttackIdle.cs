/*
 * Pause state between NPC attacks. Enter plays the idle animation and resets a timer, and Update
 * marks the pause finished after three seconds. CheckTransitions keeps the unit here until that
 * mark, a hit, a group action or the commander's state sends it elsewhere.
 */
using UnityEngine;

public class NPCFSMStateAttackIdle : FSMState
{
    private bool m_bIdleEnd;
    private float m_fTimeTick;

    public NPCFSMStateAttackIdle(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
      NPC kControl = (NPC) m_kControl;
      if (kControl.GetDeath())
        return StateID.UNIT_SID_DEATH;
      // Suffer flags are cleared on use and are tested in the order tuji, yingji, trap.
      if (kControl.GetSufferTuji())
      {
        kControl.SetSufferTuji(false);
        return StateID.UNIT_SID_SUFFER_TUJI;
      }
      else
      {
        if (kControl.GetSufferYingji())
        {
          kControl.SetSufferYingji(false);
          return StateID.UNIT_SID_SUFFER_YINGJI;
        }
        if (kControl.GetSufferTrap())
        {
          kControl.SetSufferTrap(false);
          return StateID.UNIT_SID_SUFFER_TRAP;
        }
        if (kControl.GetWarrior().IsAssaulting())
          return StateID.UNIT_SID_ASSAULT;
        if (kControl.GetWarrior().IsCasting())
          return StateID.UNIT_SID_CASTING;
        StateID currentStateId = kControl.GetWarrior().GetCommander().GetCurrentStateID();
        if (currentStateId == StateID.UNIT_SID_MOVE || currentStateId == StateID.UNIT_SID_IDLE)
          return StateID.UNIT_SID_FOLLOW;
        // While the commander is still attacking, the unit stays idle until the pause ends, then
        // approaches again. Commander states other than move, idle, attack, long-distance and win
        // keep it here.
        if (currentStateId == StateID.UNIT_SID_ATTACK)
        {
          if (m_bIdleEnd)
            return StateID.UNIT_SID_ATTACK_APPROACH;
        }
        else
        {
          if (currentStateId == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
            return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
          if (currentStateId == StateID.UNIT_SID_WIN)
            return StateID.UNIT_SID_WIN;
    }
      }
      return m_eID;
    }

    public override void Enter()
    {
      m_bIdleEnd = false;
      m_fTimeTick = 0.0f;
      NPC kControl = (NPC) m_kControl;
      kControl.PlayAnim("idle", false, false, false, false);
      base.Enter();
    }

    public override void Update(float fDelta)
    {
      // Once the flag is set the timer stops counting. With fDelta 0.5, the seventh update brings
      // m_fTimeTick to 3.5 and sets it, because 3.0 is not enough.
      if (m_bIdleEnd)
        return;
      m_fTimeTick += fDelta;
      if ((double) m_fTimeTick <= 3.0)
        return;
      m_bIdleEnd = true;
    }
}
