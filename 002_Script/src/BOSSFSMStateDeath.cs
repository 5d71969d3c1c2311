/*
 * Death state for the boss. Outside multiplayer it broadcasts a soldier-dead message carrying the
 * warrior's GlobalID, then asks the warrior to release resources once more than five seconds have
 * passed.
 */
using UnityEngine;

public class BOSSFSMStateDeath : UnitFSMStateDeath
{
    private float m_fReleaseTime;

    public BOSSFSMStateDeath(StateID eID, FSMControl kControl)
      : base(eID, kControl)
    {
    }

    public override void Enter()
    {
      base.Enter();
      m_fReleaseTime = 0.0f;
      BOSS boss = (BOSS) m_kControl;
      if (Game.Instance().GetBattlefield().IsMultiPlayer())
        return;
      MessageHelper.Broadcast<int, int>(MessageName.MN_SoldireDead, boss.GetWarrior().GlobalID, 0);
    }

    public override void Update(float fDelta)
    {
      m_fReleaseTime += fDelta;
      // The timer is never reset after passing five seconds, so the release request repeats on
      // every later update.
      if ((double) m_fReleaseTime <= 5.0)
        return;
      Unit unitkControl = (Unit) m_kControl;
      unitkControl.GetWarrior().ReadyReleaseResource();
    }
}
