/*
 * Sits beside an Animation; the clip's animation event calls OnAnimationEvent, which is passed on to
 * whoever listens (BulletThrow lets go of its projectile on it).
 */
using System;
using UnityEngine;

public class AnimationEventBroadcaster : MonoBehaviour
{
    public event Action events;

    public void OnAnimationEvent()
    {
        if (events != null)
        {
            events();
        }
    }
}
