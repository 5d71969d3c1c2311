/*
 * Holds a soldier beside its commander's attack and decides, on each check, whether to strike,
 * close in again or mirror the commander. Enter matches the commander's velocity and caches
 * whether the battle is multiplayer. In single player, it attacks only when an enemy lies within
 * range. Otherwise it moves to a dead companion's slot, or approaches again when it is off target.
 * In multiplayer it goes straight to attack.
 */
using UnityEngine;

class NPCFSMStateAttackPrepare : UnitFSMStateAttack
{
    public NPCFSMStateAttackPrepare(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
        NPC npc = (NPC)m_kControl;
        if (npc.GetDeath())
        {
            return StateID.UNIT_SID_DEATH;
        }
        else if (npc.GetWarrior().IsAssaulting()) // 发起冲锋。
        {
            return StateID.UNIT_SID_ASSAULT;
        }
        else
        {
            StateID commnderStateId = npc.GetWarrior().GetCommander().GetCurrentStateID();
            if (commnderStateId == StateID.UNIT_SID_MOVE)
            {
                return StateID.UNIT_SID_FOLLOW;
            }
            else if (commnderStateId == StateID.UNIT_SID_IDLE)
            {
                return StateID.UNIT_SID_IDLE;
            }
            else if (commnderStateId == StateID.UNIT_SID_ATTACK)
            {
                if (!m_isMultiPlayer)
                {
                    if (CanAttackEnemy())
                    {
                        return StateID.UNIT_SID_ATTACK;
                    }
                    else
                    {
                        // FindDeadCompanion is checked first because it sets the new target
                        // position. When it succeeds, the || skips ArriveTarget. If both fail, the
                        // soldier stays in preparation.
                        if (FindDeadCompanion() || !npc.ArriveTarget())
                        {
                            return StateID.UNIT_SID_ATTACK_APPROACH;
                        }
                    }
                }
                else
                {
                    // In multiplayer, no range check is made before attacking.
                    return StateID.UNIT_SID_ATTACK;
                }
            }
            else if (commnderStateId == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
            {
                return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
            }
            else if (commnderStateId == StateID.UNIT_SID_WIN)
            {
                return StateID.UNIT_SID_WIN;
            }
        }

        return m_eID;
    }

    public override void Enter()
    {
        base.Enter();

        NPC npc = (NPC)m_kControl;
        npc.SetVel(npc.GetWarrior().GetCommander().GetVel());

        // The flag is read once on entry, so a later change is not seen until the state is entered
        // again.
        m_isMultiPlayer = Game.Instance().GetBattlefield().IsMultiPlayer();
    }

    private bool CanAttackEnemy()
    {
        NPC npc = (NPC)m_kControl;
        Vector3 pos;
        if (!npc.GetEnemyPos(out pos))
        {
            return false;
        }

        // The enemy position is stored as the current attack point even when it turns out to be
        // out of range.
        npc.m_kCurAttackPos = pos;

        Vector3 dir = pos - npc.GetPos();
        // The range is ms_fMinAttackDist scaled by 10, and only a distance strictly below it
        // counts as in range.
        float minAttackDist = SanguoDef.ms_fMinAttackDist * 10;
        if (dir.magnitude < minAttackDist)
        {
            return true;
        }

        return false;
    }

    private bool FindDeadCompanion()
    {
        NPC npc = (NPC)m_kControl;
        Vector3 destination = Vector3.zero;
        // GetAvailableUnit fills destination by reference. It is used only when the call returns
        // true.
        if (npc.GetWarrior().GetAvailableUnit(ref destination))
        {
            npc.SetTargetPos(destination);
            return true;
        }

        return false;
    }

    private bool m_isMultiPlayer;
}
