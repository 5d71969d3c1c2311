/*
 * Runs a soldier toward its target position while its commander fights. Death, hits, traps,
 * assault and casting take priority. Otherwise the commander's state picks follow, attack
 * preparation on arrival, long-range attack or victory.
 */
using UnityEngine;

public class NPCFSMStateAttackApproach : FSMState
{
    public NPCFSMStateAttackApproach(StateID eID, FSMControl kControl) : base(eID, kControl)
    {

    }

    public override StateID CheckTransitions()
    {
        NPC npc = (NPC)m_kControl;
        if (npc.GetDeath())
        {
            return StateID.UNIT_SID_DEATH;
        }
        else if (npc.GetSufferTuji()) //受到背刺。
        {
            // Each suffer flag is cleared when read, so a single event leads to only one
            // transition.
            npc.SetSufferTuji(false);
            return StateID.UNIT_SID_SUFFER_TUJI;
        }
        else if (npc.GetSufferYingji()) //受到迎击。
        {
            npc.SetSufferYingji(false);
            return StateID.UNIT_SID_SUFFER_YINGJI;
        }
        else if (npc.GetSufferTrap()) //受到陷阱。
        {
            npc.SetSufferTrap(false);
            return StateID.UNIT_SID_SUFFER_TRAP;
        }
        else if (npc.GetWarrior().IsAssaulting()) // 发起冲锋。
        {
            return StateID.UNIT_SID_ASSAULT;
        }
        else if (npc.GetWarrior().IsCasting()) // 在施法。
        {
            return StateID.UNIT_SID_CASTING;
        }
        else
        {
            // Below the interrupts, the soldier mirrors its commander's current state.
            StateID commnderStateId = npc.GetWarrior().GetCommander().GetCurrentStateID();
            if (commnderStateId == StateID.UNIT_SID_MOVE || commnderStateId == StateID.UNIT_SID_IDLE)
            {
                return StateID.UNIT_SID_FOLLOW;
            }
            else if (commnderStateId == StateID.UNIT_SID_ATTACK)
            {
                // If the commander attacks but the soldier has not reached its target, no branch
                // returns, and the soldier keeps approaching.
                if (npc.ArriveTarget())
                {
                    return StateID.UNIT_SID_ATTACK_PREPARE;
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

    public override void Update(float fDelta)
    {
        base.Update(fDelta);

        NPC npc = (NPC)m_kControl;
        Vector3 dir = npc.GetTargetPos() - npc.GetPos();
        // The speed is 10 times a random factor from 0.8 to 1.2, so between 8 and 12. It is
        // re-rolled every frame, which makes the pace jitter. At the target, the normalized zero
        // vector gives zero velocity.
        npc.SetVel(10 * Random.Range(0.8f, 1.2f)* dir.normalized);
    }

    public override void Enter()
    {
        base.Enter();
        NPC npc = (NPC)m_kControl;
        npc.PlayAnim("run", false, false, false, false);
    }
}
