/*
 * The melee target of one warrior: Lua names the enemy warrior by global id, and each of the
 * warrior's units asks where its own enemy stands: the enemy unit of the same index while it lives,
 * else the enemy commander.
 */
using UnityEngine;

public class AttackTargetMgr
{
    private readonly Warrior m_kOwner;
    private int m_nTargetWarrior;

    public AttackTargetMgr(Warrior owner)
    {
        m_kOwner = owner;
    }

    public void SetTargetWarrior(int gid)
    {
        m_nTargetWarrior = gid;
    }

    public int GetTargetWarrior()
    {
        return m_nTargetWarrior;
    }

    public bool GetUnitAttackTarget(int nIndex, out Vector3 kPos)
    {
        kPos = Vector3.zero;
        Battlefield bf = Game.Instance().GetBattlefield();
        Warrior target = bf == null || bf.GetWarriors() == null ? null : bf.GetWarriors().GetWarriorByGlobalID(m_nTargetWarrior);
        if (target == null || target == m_kOwner || !target.IsInitialized || target.GetUnitCount() == 0)
        {
            return false;
        }
        Unit u = nIndex < target.GetUnitCount() ? target.GetUnitAt(nIndex) : null;
        kPos = u != null && !u.GetDeath() ? u.GetPos() : target.GetPos();
        return true;
    }

    public void Clear()
    {
        m_nTargetWarrior = 0;
    }
}
