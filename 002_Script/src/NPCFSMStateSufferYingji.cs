/*
 * Stagger after a hit that does not move the soldier. Enter plays the hit animation and picks a
 * duration; it sets no velocity or kick-back target. Update counts time, and once the duration is
 * passed the soldier returns to follow.
 */
using System;
using UnityEngine;

//! npc受击击退状态
public class NPCFSMStateSufferYingji : FSMState
{
    private float m_fTick;
    private float m_fKickTimeTotal;
    

    public NPCFSMStateSufferYingji(StateID eID, FSMControl kControl)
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

        if (m_fTick > m_fKickTimeTotal) // 打击状态结束
        {
            return StateID.UNIT_SID_FOLLOW;
        }

        return m_eID;
    }

    public override void Enter()
    {
        NPC fsm = (NPC)m_kControl;

        // 播放动作
        fsm.PlayAnim("hit", false, false, false, false);

        m_fTick = 0.0f;
        // 击退时长随机
        m_fKickTimeTotal = 0.5f + UnityEngine.Random.Range(0.1f, 0.25f);
        
        base.Enter();
    }

    public override void Update(float fDelta)
    {
        base.Update(fDelta);

        m_fTick += fDelta;
    }
}
