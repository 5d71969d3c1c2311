/*
 * A fixed NPC's death: the shared unit death (die, hidden after 5 s, back to rest if revived).
 */
public class StaticNPCFSMStateDeath : UnitFSMStateDeath
{
    public StaticNPCFSMStateDeath(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }
}
