/*
 * Tracks one war item: its id and map cell, alarm, confirm deadline, player slots and a server
 * information snapshot with queued changes. Messages either replace the snapshot or queue changes.
 * ApplyChanges then applies the queue in arrival order and empties it, so the snapshot is current
 * only after that call. Cleanup resets the fields.
 */
using System;
using System.Collections.Generic;

public enum WarSimResourceTimeType
{
    WSTT_FOOD_OCCUPY_TIME = 33,      // + 食物占领时间 
    WSTT_FOOD_PRODUCT_TIME = 31,      // + 食物生产时间 
    WSTT_MONEY_OCCUPY_TIME = 63,      // + 铜钱占领时间 
    WSTT_MONEY_PRODUCT_TIME = 61,      // + 铜钱生产时间  
}

public class WarSimResourceInfo
{
    public uint type;
    public uint num;
}

public class WarItemInstance
{
    public uint id = 0;
    public uint r = 0;
    public uint c = 0;

    public uint logged = 0;

    public uint alarm = 0;
    public DateTime confirmActiveEndLocalTime;
    public List<battleSimSlot> userInfo = new List<battleSimSlot>();

    public i_global_war_pworld32_information information;
    List<i_global_war_pworld32_information_change> changes=new List<i_global_war_pworld32_information_change>();

    public void Cleanup()
    {
        Clear();
    }

    // Update
    public void HandleProtolInformation(i_global_war_pworld32_information msg)
    {
        information = msg;
    }

    public void HandleProtolInformationChange(List<i_global_war_pworld32_information_change> msg)
    {
        // Appends in the given order; a null list throws on msg.Count.
        for (int i = 0; i < msg.Count; i++)
        {
            changes.Add(msg[i]);
        }
    }

    public void ApplyChanges()
    {
        // Count is read once, so any changes appended during the loop are not applied, and Clear
        // then drops them.
        int sz = changes.Count;
        for (int i = 0; i < sz; ++i)
        {
            changes[i].Apply(information);
        }

        changes.Clear();
    }

    // Get
    public i_global_war_pworld32_information GetInformation()
    {
        return information;
    }

    /// <summary>
    /// Returns the live list, so edits by callers alter the pending queue.
    /// </summary>
    public List<i_global_war_pworld32_information_change> GetChanges()
    {
        return changes;
    }

    public i_global_war_pworld32_information_change GetChange(uint changeID)
    {
        // Linear search that returns the first change with that id, or null if none matches.
        int sz = changes.Count;
        for (int i = 0; i < sz; ++i)
        {
            if (changes[i].id == changeID)
            {
                return changes[i];
            }
        }

        return null;
    }

    void Clear()
    {
        id = 0;
        r = 0;
        c = 0;
        alarm = 0;
        confirmActiveEndLocalTime = DateTime.MinValue;
        // After Cleanup userInfo is null, not an empty list, so it must be reassigned before use.
        userInfo = null;
        // Only the fields inside information are nulled; the information reference itself stays
        // set.
        if (information != null)
        {
            information.pvp32_info = null;
            information.birth = null;
            information.battle_info = null;
            information.type = null;
        }

        for (int i = 0; i < changes.Count; i++)
        {
            changes[i].distance_info = null;
            changes[i].battle_info = null;
            changes[i].type = null;
        }

        changes.Clear();
    }
};
