/// <summary>
/// Nations start at 1 after N_NULL; N_Count equals 5, one past N_Other.
/// </summary>
public enum ENation
{
    N_NULL = 0,
    N_Wei = 1,
    N_Shu,
    N_Wu,
    N_Other,
    N_Count,
}
