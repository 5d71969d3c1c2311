/// <summary>
/// Ranged attack state for the boss. Transitions come from BOSS.CheckFSMTransitions, and entering
/// plays the long-distance animation without calling the base Enter. Each update copies the
/// warrior's attack position and forces a rotation toward it only when that position has changed.
/// </summary>
public class BOSSFSMStateAttackLongDistance : FSMState
{
    public BOSSFSMStateAttackLongDistance(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
      return ((BOSS) m_kControl).CheckFSMTransitions(m_eID);
    }

    public override void Enter()
    {
            Unit kControl = (Unit) m_kControl;
            kControl.PlayAnim("longdist_attack", false, false, true, false);
    }

    public override void Update(float fDelta)
    {
      BOSS unitkControl = (BOSS) m_kControl;
      if (unitkControl.m_kCurAttackPos != unitkControl.GetWarrior().m_kAttackPos)
      {
        unitkControl.m_kCurAttackPos = unitkControl.GetWarrior().m_kAttackPos;
        unitkControl.m_kLastAttackPos = unitkControl.m_kCurAttackPos;
        unitkControl.ForceRot(unitkControl.m_kCurAttackPos - unitkControl.GetPos());
      }
      base.Update(fDelta);
    }
}
