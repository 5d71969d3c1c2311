/*
 * A fixed NPC shooting: it loops its long-distance attack while its commander shoots, and goes
 * back to rest when the commander stops, or dies.
 */
public class StaticNPCFSMStateAttackLongDistance : FSMState
{
    public StaticNPCFSMStateAttackLongDistance(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
        Unit kUnit = (Unit)m_kControl;
        if (kUnit.GetDeath())
        {
            return StateID.UNIT_SID_DEATH;
        }
        if (kUnit.GetWarrior().GetCommander().GetCurrentStateID() != StateID.UNIT_SID_ATTACK_LONGDISTANCE)
        {
            return StateID.UNIT_SID_IDLE;
        }
        return m_eID;
    }

    public override void Enter()
    {
        ((Unit)m_kControl).PlayAnim("longdist_attack", false, false, true, false);
    }
}
