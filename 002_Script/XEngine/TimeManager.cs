/*
 * The clock timers read: game time, which follows Time.timeScale, or real time since start-up when
 * the timer ignores the time scale.
 */
using UnityEngine;

namespace XEngine
{
    public class TimeManager
    {
        public float GetClientLogicTime(bool bIgnoreTimeScale)
        {
            return bIgnoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        }
    }
}
