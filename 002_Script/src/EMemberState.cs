/// <summary>
/// Guild member states, where EMS_Normal is 0 and EMS_Master is 1.
/// </summary>
public enum EMemberState
{
    EMS_Normal = 0,
    EMS_Master = 1,
}
