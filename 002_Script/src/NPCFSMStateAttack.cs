/*
 * Melee attack state for an NPC that leaves after a random time limit, reacts to hits and group
 * actions, and otherwise follows its commander's state. Enter picks the limit and, in
 * single-player, faces the enemy. Update counts time and keeps the unit facing its attack position
 * or the commander's rotation.
 */
using System;
using UnityEngine;

public class NPCFSMStateAttack : UnitFSMStateAttack
{
    private float m_fAttackTimeTick;
    private float m_fMaxAttackTime;
    private float m_fLastEscapeTime;

    public NPCFSMStateAttack(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
      // Once the time spent here exceeds the limit drawn in Enter, the unit escapes. This test
      // comes first.
      if ((double) m_fAttackTimeTick > (double) m_fMaxAttackTime)
        return StateID.UNIT_SID_ESCAPE;
      Unit kControl = (Unit) m_kControl;
      if (kControl.GetDeath())
        return StateID.UNIT_SID_DEATH;
      // Each suffer flag is cleared as it is consumed, so one hit leads to one transition. Tuji is
      // tested before trap, and trap before yingji.
      if (kControl.GetSufferTuji())
      {
        kControl.SetSufferTuji(false);
        return StateID.UNIT_SID_SUFFER_TUJI;
      }
      else
      {
        if (kControl.GetSufferTrap())
        {
          kControl.SetSufferTrap(false);
          return StateID.UNIT_SID_SUFFER_TRAP;
        }
        if (kControl.GetSufferYingji())
        {
          kControl.SetSufferYingji(false);
          return StateID.UNIT_SID_SUFFER_YINGJI;
        }
        if (kControl.GetWarrior().IsAssaulting())
          return StateID.UNIT_SID_ASSAULT;
        if (kControl.GetWarrior().IsCasting())
          return StateID.UNIT_SID_CASTING;
        // From here the NPC mirrors its commander. A moving or idle commander sends it to follow,
        // and a ranged or winning commander pulls it into the same state.
        StateID currentStateId = kControl.GetWarrior().GetCommander().GetCurrentStateID();
        if (currentStateId == StateID.UNIT_SID_MOVE || currentStateId == StateID.UNIT_SID_IDLE)
          return StateID.UNIT_SID_FOLLOW;
        if (currentStateId == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
          return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
        if (currentStateId == StateID.UNIT_SID_WIN)
          return StateID.UNIT_SID_WIN;
        if (!kControl.ArriveTarget())
          return StateID.UNIT_SID_ATTACK_APPROACH;
        // In multiplayer, each check has a 10 percent chance, at most once per 3 real seconds, to
        // break off. Of those, 70 percent become escape and the rest attack-idle, so about 7 and 3
        // percent of eligible checks.
        if (Game.Instance().GetBattlefield().IsMultiPlayer() && (double) UnityEngine.Random.value < 0.100000001490116 && ((double) Time.realtimeSinceStartup - (double) m_fLastEscapeTime > 3.0))
        {
          m_fLastEscapeTime = Time.realtimeSinceStartup;
          if ((double) UnityEngine.Random.value < 0.699999988079071)
            return StateID.UNIT_SID_ESCAPE;
          return StateID.UNIT_SID_ATTACK_IDLE;
        }
    }
      return m_eID;
    }

    public override void Enter()
    {
      m_fAttackTimeTick = 0.0f;
      m_fMaxAttackTime = UnityEngine.Random.Range(8f, 15f);
      Unit kControl = (Unit) m_kControl;
      kControl.PlayAnim("attack", false, false, false, false);
      Vector3 result;
      // In multiplayer, or with no enemy position, facing is left to Update. Otherwise the unit
      // looks at the enemy and its velocity is set toward it.
      if (Game.Instance().GetBattlefield().IsMultiPlayer() || !kControl.GetEnemyPos(out result))
        return;
      kControl.GetTransform().LookAt(result);
      kControl.SetVel(result - kControl.GetPos());
    }

    public override void Update(float fDelta)
    {
      Unit kControl = (Unit) m_kControl;
      if (!Game.Instance().GetBattlefield().IsMultiPlayer())
      {
        if (kControl.m_kLastAttackPos != kControl.m_kCurAttackPos)
        {
          kControl.ForceRot(kControl.m_kCurAttackPos - kControl.GetPos());
          kControl.m_kLastAttackPos = kControl.m_kCurAttackPos;
        }
      }
      else
        kControl.ForceRot(kControl.GetWarrior().GetCommanderRot());
      m_fAttackTimeTick += fDelta;
      base.Update(fDelta);
    }
}
