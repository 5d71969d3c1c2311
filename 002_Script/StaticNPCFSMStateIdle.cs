/*
 * A fixed NPC at rest: it dies with its unit and shoots while its commander does.
 */
public class StaticNPCFSMStateIdle : UnitFSMStateIdle
{
    public StaticNPCFSMStateIdle(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
        Unit kUnit = (Unit)m_kControl;
        if (kUnit.GetDeath())
        {
            return StateID.UNIT_SID_DEATH;
        }
        if (kUnit.GetWarrior().GetCommander().GetCurrentStateID() == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
        {
            return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
        }
        return m_eID;
    }
}
