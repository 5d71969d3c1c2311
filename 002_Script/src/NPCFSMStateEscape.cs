/*
 * Moves a soldier to a random point near its group and holds it there until the commander's state
 * releases it. CheckTransitions checks in a fixed order: death first, then the three hit flags,
 * then assault and casting, then the commander's current state. Enter picks the escape point and
 * starts the run animation. Update steers toward the point each frame until the soldier is within
 * 0.1 units, then sets m_bEscapeEnd. While the commander attacks, that flag is the only thing that
 * moves the soldier on to the attack approach.
 */
using System;
using UnityEngine;

//! npc逃离状态
public class NPCFSMStateEscape : FSMState
{
    /*
     * 逃跑状态：
     * 1、只在追随指挥官的时候会进入此状态
     * 2、进入状态会随机生成一个随机点，让将领向概率点逃跑
    */

    private bool m_bEscapeEnd = false;
    /// <summary>
    /// Only x and z are offset from the warrior's position in Enter, so y keeps the warrior's
    /// height.
    /// </summary>
    private Vector3 m_kEscapeTarget = Vector3.zero;

    public NPCFSMStateEscape(StateID eID, FSMControl kControl)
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

        // Each hit flag is cleared as it is consumed, so one hit leads to one entry into the
        // matching state rather than re-entering it every check.
        if (kNPC.GetSufferTuji())
        {
            kNPC.SetSufferTuji(false);
            return StateID.UNIT_SID_SUFFER_TUJI;
        }

        if (kNPC.GetSufferYingji())
        {
            kNPC.SetSufferYingji(false);
            return StateID.UNIT_SID_SUFFER_YINGJI;
        }

        if (kNPC.GetSufferTrap())
        {
            kNPC.SetSufferTrap(false);
            return StateID.UNIT_SID_SUFFER_TRAP;
        }

        if (kNPC.GetWarrior().IsAssaulting())
        {
            return StateID.UNIT_SID_ASSAULT;
        }

        if (kNPC.GetWarrior().IsCasting())
        {
            return StateID.UNIT_SID_CASTING;
        }

        StateID commandID = kNPC.GetWarrior().GetCommander().GetCurrentStateID();
        if (commandID == StateID.UNIT_SID_MOVE ||
            commandID == StateID.UNIT_SID_IDLE)
        {
            return StateID.UNIT_SID_FOLLOW;
        }
        else if (commandID == StateID.UNIT_SID_ATTACK)
        {
            // While the commander attacks, the soldier keeps escaping until the point is reached
            // and only then approaches the target.
            if (m_bEscapeEnd == false)
            {
                return m_eID;
            }
            else
            {
                return StateID.UNIT_SID_ATTACK_APPROACH;
            }
        }
        else if (commandID == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
        {
            return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
        }
        else if (commandID == StateID.UNIT_SID_WIN)
        {
            return StateID.UNIT_SID_WIN;
        }

        return m_eID;
    }

    //! 进入逃跑状态初始化相关数据
    public override void Enter()
    {
        m_bEscapeEnd = false;

        NPC fsm = (NPC)m_kControl;

        // The offset is at most 5 units in any direction; for example a circle sample of (0.6,
        // -0.8) becomes (3, -4), added to x and z.
        Vector2 targetPos = UnityEngine.Random.insideUnitCircle * 5.0f * 1.0f;
        m_kEscapeTarget = fsm.GetWarrior().GetPos();
        m_kEscapeTarget.x += targetPos.x;
        m_kEscapeTarget.z += targetPos.y;

        // 播放动作
        fsm.PlayAnim("run", false, false, false, false);

        base.Enter();
    }

    public override void Update(float fDelta)
    {
        if (m_bEscapeEnd)
        {
            return;
        }

        NPC kNPC = (NPC)m_kControl;

        // 逃跑结束
        Vector3 dis = m_kEscapeTarget - kNPC.GetPos();
        // Once within 0.1 units the flag is set, and from then on Update returns at its first
        // line, so nothing here changes the velocity again.
        if (dis.magnitude < 0.1f)
        {
            m_bEscapeEnd = true;
            return;
        }
        
        // 设置目标点
        kNPC.SetTargetPos(m_kEscapeTarget);
        // 设置朝向和速度
        Vector3 velocity = (m_kEscapeTarget - kNPC.GetPos()).normalized * 3.0f;
        kNPC.SetVel(velocity);        
    }
}
