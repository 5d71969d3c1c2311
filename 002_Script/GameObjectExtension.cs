/*
 * GameObject helpers used as extension methods.
 */
using UnityEngine;

public static class GameObjectExtension
{
    /// <summary>Cross-fades the object's (or a child's) Animation to the clip, looping or once.</summary>
    public static void CrossfadeAnimation(this GameObject go, string clip, bool loop)
    {
        Animation anim = go.GetComponentInChildren<Animation>();
        if (anim == null)
        {
            return;
        }
        AnimationState state = anim[clip];
        if (state == null)
        {
            return;
        }
        state.wrapMode = loop ? WrapMode.Loop : WrapMode.ClampForever;
        anim.CrossFade(clip);
    }
}
