/*
 * The global-war server's messages about one 32-player war world (WarItemInstance keeps them):
 * the full information, and the changes that come after it and are applied to it in order.
 */
using System.Collections.Generic;

/// <summary>One player's seat in a simulated battle.</summary>
public class battleSimSlot
{
}

public class i_global_war_pworld32_information
{
    public List<battleSimSlot> pvp32_info;
    public List<uint> birth;
    public List<uint> battle_info;
    public List<uint> type;
}

public class i_global_war_pworld32_information_change
{
    public uint id;
    public List<uint> distance_info;
    public List<uint> battle_info;
    public List<uint> type;

    /// <summary>Writes what this change carries (battle states, types) over the information.</summary>
    public void Apply(i_global_war_pworld32_information information)
    {
        if (information == null)
        {
            return;
        }
        if (battle_info != null)
        {
            information.battle_info = new List<uint>(battle_info);
        }
        if (type != null)
        {
            information.type = new List<uint>(type);
        }
    }
}
