/*
 * Knockback after a charge hit. Enter plays the hit animation, picks a short random duration and a
 * high random speed, turns the charge direction by up to 35 degrees either way, and sets the end
 * point as the kick-back target. Update counts time until the duration is passed, and then the
 * soldier follows again.
 */
using System;
using UnityEngine;

//! npc受击击退状态
public class NPCFSMStateSufferTuji : FSMState
{
    private float m_fTick;

    // 击退时长
    private float m_fKickTimeTotal;
    // 击退速度
    private float m_fKickVel;

    public NPCFSMStateSufferTuji(StateID eID, FSMControl kControl)
        : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
        NPC kNPC = (NPC)m_kControl;

        if( kNPC.GetDeath() )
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
        m_fKickTimeTotal = 0.1f + UnityEngine.Random.Range(0.1f, 0.25f);
        // 击退的速度随机
        m_fKickVel = 5f + UnityEngine.Random.Range(30f, 60f);

        // 随机偏移
        Quaternion rot = Quaternion.AngleAxis(UnityEngine.Random.Range(-35f, 35f), Vector3.up);

        // 设置击退点
        fsm.SetKickBackTarget(fsm.GetPos() +
            rot * fsm.GetSufferTujiDir() * m_fKickVel * m_fKickTimeTotal);

        // 设置速度
        Vector3 velocity = rot * fsm.GetSufferTujiDir() * m_fKickVel;
        // As in the trap state, the velocity is the same rotated vector used for the target, so
        // the movement ends near the stored point.
        fsm.SetVel(velocity.z, velocity.x);
        
        base.Enter();
    }

    public override void Update( float fDelta )
    {
        base.Update(fDelta);

        m_fTick += fDelta;
    }
}
