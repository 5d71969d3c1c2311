/*
 * Knocks a soldier back after a trap hit. Enter picks a duration and a speed, turns the trap
 * direction by a random angle, and stores the end point as the kick-back target. Update only
 * counts time, and once the elapsed time passes the duration the soldier returns to follow.
 */
using System;
using UnityEngine;

//! npc受击击退状态
public class NPCFSMStateSufferTrap : FSMState
{
    private float m_fTick;
    private float m_fKickTimeTotal;
    private float m_fKickVel;

    public NPCFSMStateSufferTrap(StateID eID, FSMControl kControl)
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

        m_fTick = 0.0f;
        m_fKickTimeTotal = fsm.GetBackTime();
        // The speed covers the back distance plus up to 10 extra units within the back time. For
        // example a distance of 5, a time of 0.5 and a roll of 0.4 give (5 + 4) / 0.5 = 18 units
        // per second, which is 9 units in total.
        m_fKickVel = (fsm.GetBackDist() + 10 * UnityEngine.Random.Range(0.0f, 1.0f)) / m_fKickTimeTotal;

		Quaternion rot = Quaternion.AngleAxis(UnityEngine.Random.Range(-25.0f, 25.0f), Vector3.up);

		fsm.SetKickBackTarget(fsm.GetPos() +
            rot * fsm.GetSufferTrapDir() * m_fKickVel * m_fKickTimeTotal);

        Vector3 velocity = rot * fsm.GetSufferTrapDir() * m_fKickVel;
        // The same rotated vector gives both the target and the velocity, so the soldier heads
        // straight for the stored kick-back point.
        fsm.SetVel(velocity.z, velocity.x);

        base.Enter();
    }

    public override void Update(float fDelta)
    {
        base.Update(fDelta);

        m_fTick += fDelta;
    }
}
