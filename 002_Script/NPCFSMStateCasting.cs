/*
 * A soldier while its warrior casts a zhanfa (traps and the like): it stands idle in its slot and
 * leaves on death, victory or when the casting ends.
 */
public class NPCFSMStateCasting : UnitFSMStateIdle
{
    public NPCFSMStateCasting(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
        Unit kUnit = (Unit)m_kControl;
        if (kUnit.GetDeath())
        {
            return StateID.UNIT_SID_DEATH;
        }
        if (kUnit.GetWarrior().IsWin())
        {
            return StateID.UNIT_SID_WIN;
        }
        if (!kUnit.GetWarrior().IsCasting())
        {
            return StateID.UNIT_SID_IDLE;
        }
        return m_eID;
    }
}
