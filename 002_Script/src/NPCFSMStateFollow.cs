/*
 * Keeps a soldier moving with its commander. Each Update copies the commander's velocity, scales
 * it by a fresh random factor, and switches between the run and run_attack animations to match the
 * group's second action. Transitions check death, the hit flags, assault and casting first, then
 * map the commander's state. Any commander state not listed here, such as MOVE, is left to
 * base.CheckTransitions.
 */
using System;
using UnityEngine;

//! npc追随
public class NPCFSMStateFollow : FSMState
{
    public NPCFSMStateFollow(StateID eID, FSMControl kControl)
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
        if (commandID == StateID.UNIT_SID_IDLE)
        {
            return StateID.UNIT_SID_IDLE;
        }
        else if (commandID == StateID.UNIT_SID_ATTACK)
        {
            // Against an attacking commander the soldier goes to the approach state first, not
            // straight to attack.
            return StateID.UNIT_SID_ATTACK_APPROACH;
        }
        else if (commandID == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
        {
            return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
        }
        else if (commandID == StateID.UNIT_SID_WIN)
        {
            return StateID.UNIT_SID_WIN;
        }
        else
        {
            return base.CheckTransitions();
        }
    }

    public override void Enter()
    {
        NPC fsm = (NPC)m_kControl;
        
        // 播放动作
        fsm.PlayAnim("run", false, false, false, false);

        base.Enter();
    }

    public override void Update(float fDelta)
    {
        base.Update(fDelta);

        NPC kUnit = (NPC)m_kControl;

        // 跟随：方向通过状态机速度设置，到达目标速度变化
        Vector3 velocity = kUnit.GetWarrior().GetCommander().GetVel();
        // The factor is drawn again every frame, from 0.5 up to 2.5, so followers spread out. For
        // example a commander velocity of (2, 0, 0) times 1.5 gives (3, 0, 0).
        kUnit.SetVel(velocity * UnityEngine.Random.Range(0.5f, 2.5f));

        // 行动方式有变动，需要更换逻辑动作
        if (kUnit.GetWarrior().GetSecondAction() == WarriorGroupAction.GA_MOVE )
        {
            // The current animation name is compared first so the animation is not restarted every
            // frame.
            if (kUnit.GetAnimationName() != "run")
            {
                // 播放动作
                kUnit.PlayAnim("run", false, false, false, false);
            }
        }
        else if (kUnit.GetWarrior().GetSecondAction() == WarriorGroupAction.GA_GONGBING_SHEJI)
        {
            if (kUnit.GetAnimationName() != "run_attack")
            {
                // 播放动作
                kUnit.PlayAnim("run_attack", false, false, true, false);
            }
        }

    }
}
