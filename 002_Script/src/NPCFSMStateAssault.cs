/*
 * A soldier's charge state. It runs at triple animation speed, copies its commander's velocity
 * every frame, and leaves on death, victory, a hit from behind or an interception, or when its
 * warrior's charge ends.
 */
using UnityEngine;

public class NPCFSMStateAssault : FSMState
{
    public NPCFSMStateAssault(StateID eID, FSMControl kControl) : base(eID, kControl)
    {

    }

    public override StateID CheckTransitions()
    {
        // The checks run in priority order, so death outranks victory, and both outrank the hit
        // reactions.
        NPC npc = (NPC)m_kControl;
        if (npc.GetDeath())
        {
            return StateID.UNIT_SID_DEATH;
        }
        else if (npc.GetWarrior().IsWin()) //赢了。
        {
            return StateID.UNIT_SID_WIN;
        }
        else if (npc.GetSufferTuji()) //受到背刺。
        {
            // The flag is cleared as it is consumed, so each hit from behind triggers the reaction
            // state once.
            npc.SetSufferTuji(false);
            return StateID.UNIT_SID_SUFFER_TUJI;
        }
        else if (npc.GetSufferYingji()) //受到迎击。
        {
            npc.SetSufferYingji(false);
            return StateID.UNIT_SID_SUFFER_YINGJI;
        }
        else if (!npc.GetWarrior().IsAssaulting()) //冲锋结束
        {
            return StateID.UNIT_SID_IDLE;
        }

        return m_eID;
    }

    public override void Enter()
    {
        NPC npc = (NPC)m_kControl;

        npc.PlayAnim("run", false, false, false, false);

        m_fLastAnimScale = npc.GetAnimScale();
        npc.SetAnimScale(3);            
        
        base.Enter();
    }

    public override void Exit()
    {
        NPC npc = (NPC)m_kControl;
        npc.SetAnimScale(m_fLastAnimScale);
        // The target is reset to the current position so that the next state does not inherit the
        // charge's old destination.
        npc.SetTargetPos(npc.GetPos());
        base.Exit();
    }

    public override void Update(float fDelta)
    {
        base.Update(fDelta);

        NPC npc = (NPC)m_kControl;
        npc.SetVel(npc.GetWarrior().GetCommander().GetVel());
    }

    private float m_fLastAnimScale;
}
