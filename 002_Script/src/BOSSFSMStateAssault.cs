/*
 * Moves a boss toward its assault target over a fixed time, with the formation locked. Enter
 * caches the target warrior, the start position, the stop offset and the duration, and triples the
 * animation speed. Each Update eases the position from that fixed start toward a point short of
 * the target, turns the step into a velocity, and then repositions the formation. Exit undoes
 * Enter's changes and resets velocity. Which state comes next is decided by the boss.
 */
using VALSANEX;
using UnityEngine;

public class BOSSFSMStateAssault : UnitFSMStateMove
{
    public BOSSFSMStateAssault(StateID eID, FSMControl kControl) : base(eID, kControl)
    {

    }

    public override StateID CheckTransitions()
    {
        BOSS boss = (BOSS)m_kControl;
        return boss.CheckFSMTransitions(m_eID);
    }

    public override void Update(float fDelta)
    {
        base.Update(fDelta);

        m_fElapsedTime += fDelta;

        BOSS boss = (BOSS)m_kControl;
        // Once the assault time has passed, Update stops steering, and the boss stays in this
        // state until CheckTransitions leaves it.
        if (m_fElapsedTime < m_fTotalTime)
        {
            Vector3 targetPos = m_kTarget.GetPos();
            Vector3 targetDir = targetPos - boss.GetPos();
            // The remaining travel stops m_fOffset short of the target. For example, a target 10
            // away with offset 2 gives an aim point 8 along the direction. The target is re-read
            // each frame, so a moving target is tracked.
            float distance = (targetPos - boss.GetPos()).magnitude - m_fOffset;

            if (distance > 0)
            {
                targetPos = boss.GetPos() + targetDir.normalized * distance;
                // The fraction elapsed/total eases from m_kStart, which is fixed at Enter, not
                // from the current position, and y is forced to 0.
                Vector3 newPos = new Vector3(MathUtils.ease(m_kStart.x, targetPos.x, m_fElapsedTime / m_fTotalTime, MathUtils.EaseType.easeOutQuad), 0,
                                                MathUtils.ease(m_kStart.z, targetPos.z, m_fElapsedTime / m_fTotalTime, MathUtils.EaseType.easeOutQuad));
                // This velocity carries the boss exactly to newPos over one frame of length
                // fDelta.
                boss.SetVel((newPos - boss.GetPos())/ fDelta); // 设置速度
                boss.SetTargetPos(newPos);
            }
            else
            {
                // When already within the offset, the boss holds where it is.
                boss.SetTargetPos(boss.GetPos());
            }

            boss.GetWarrior().UpdateFormationPosition(true);
        }
    }

    public override void Enter()
    {
        Debug.Log("---Enter BOSSFSMStateAssault:" + Time.realtimeSinceStartup.ToString());
        BOSS boss = (BOSS)m_kControl;
        boss.GetWarrior().LockFormation(); // 锁定阵型。

        boss.PlayAnim("run", false, false, false, false);

        m_fTotalTime = boss.GetWarrior().GetAssaultTime();
        m_fElapsedTime = 0;

        m_kTarget = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(boss.GetWarrior().GetAssaultTargetId());
        m_kStart = boss.GetWarrior().GetPos();
        m_fOffset = boss.GetWarrior().GetAssualtOffset();

        // The previous scale is saved so Exit can restore it.
        m_fLastAnimScale = boss.GetAnimScale();
        boss.SetAnimScale(3);

        base.Enter();
    }

    public override void Exit()
    {
        Debug.Log("---Exit BOSSFSMStateAssault:" + Time.realtimeSinceStartup.ToString());
        BOSS boss = (BOSS)m_kControl;
        boss.GetWarrior().UnLockFormation();
        boss.SetAnimScale(m_fLastAnimScale);
        boss.GetWarrior().ResetVelAfterAssault();
        base.Exit();
    }

    private float m_fElapsedTime;
    private float m_fTotalTime;
    private Warrior m_kTarget;
    private Vector3 m_kStart;
    private float m_fOffset;
    private float m_fLastAnimScale;
}
