/*
 * Plays clips at set times of the day on the object's Animation (the city's dancers and the like):
 * when the local clock passes an entry's time, its clip is cross-faded in.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationOnTime
{
    public int hour;
    public int minutes;
    public int seconds;
    public string clipName;

    public TimeSpan TimeOfDay
    {
        get { return new TimeSpan(hour, minutes, seconds); }
    }
}

public class AnimationQueuer : MonoBehaviour
{
    public AnimationOnTime[] timerAnimations = new AnimationOnTime[0];

    private Animation m_animation;
    private TimeSpan m_lastTime;

    void Start()
    {
        m_animation = GetComponentInChildren<Animation>();
        m_lastTime = DateTime.Now.TimeOfDay;
    }

    void Update()
    {
        TimeSpan now = DateTime.Now.TimeOfDay;
        for (int i = 0; m_animation != null && i < timerAnimations.Length; ++i)
        {
            TimeSpan at = timerAnimations[i].TimeOfDay;
            bool passed = m_lastTime <= now ? (m_lastTime < at && at <= now) : (m_lastTime < at || at <= now);
            if (passed && !string.IsNullOrEmpty(timerAnimations[i].clipName))
            {
                m_animation.CrossFade(timerAnimations[i].clipName);
            }
        }
        m_lastTime = now;
    }
}
