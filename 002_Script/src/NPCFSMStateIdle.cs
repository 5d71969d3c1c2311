/*
 * Idle state for soldiers, built on the shared unit idle state. It leaves idle only on death or
 * when the commander's state calls for it, and the commander's MOVE and CHASE lead to follow only
 * while this NPC has not reached its target.
 */
using UnityEngine;

//! npc闲置状态
public class NPCFSMStateIdle : UnitFSMStateIdle
{
    public NPCFSMStateIdle(StateID eID, FSMControl kControl)
        : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
        NPC kNPC = (NPC)m_kControl;

        if (kNPC.GetDeath())
        {
            return StateID.UNIT_SID_DEATH;
        }

        StateID commandID = kNPC.GetWarrior().GetCommander().GetCurrentStateID();
        if (commandID == StateID.UNIT_SID_MOVE ||
            commandID == StateID.UNIT_SID_CHASE)
        {
            if (kNPC.ArriveTarget() == false)
            {
                return StateID.UNIT_SID_FOLLOW;
            }
        }
        else if (commandID == StateID.UNIT_SID_ATTACK)
        {
            // From idle the soldier goes straight to attack, unlike the follow state, which goes
            // through the approach state.
            return StateID.UNIT_SID_ATTACK;
        }
        else if (commandID == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
        {
            return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
        }

        return m_eID;
    }
}
