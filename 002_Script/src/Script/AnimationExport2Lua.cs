/*
 * Exposes Animation and Animator control to Lua as static callbacks. Each callback reads its
 * arguments by stack position through the ObjectTranslator of the calling state, finds a
 * component, and returns the count of values it pushed. Most callbacks push nothing. Exceptions go
 * to translator.throwError instead of escaping the callback. Reg adds all eight callbacks to a Lua
 * state.
 */
using UnityEngine;
using System;
using LuaInterface;

namespace Script
{
	static class AnimationExport2Lua
	{
        /// <summary>
        /// Lua arguments are a GameObject and a clip name. Only GetComponentInChildren is used,
        /// which checks the object itself before its children. A null name is skipped with no log.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PlayAnimationInChildren(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject Go;
                translator.GetByType(L, 1, out Go);
                string Name;
                translator.GetByType(L, 2, out Name);
                Animation anim = Go.GetComponentInChildren<Animation>();
                if (anim == null)
                {
                    Debug.LogError("Missing Animation Component. Failed To Play Animation  " + Name);
                    return 0;
                }
                if (Name != null)
                {
                    anim.Play(Name);
                }
                return 0;
            }
            catch (Exception e)
            {
                // Exceptions are passed to the translator to report as Lua errors. An example is a
                // NullReferenceException when argument 1 is not a GameObject.
                translator.throwError(L, e);
                return 0;
            }
        }


        /// <summary>
        /// Prefers an Animation on the object itself and falls back to its children, so an object
        /// with its own component plays that one.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PlayAnimation(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject Go;
                translator.GetByType(L, 1, out Go);
                string Name;
                translator.GetByType(L, 2, out Name);
                Animation anim = Go.GetComponent<Animation>();
                if (anim == null)
                {
                    anim = Go.GetComponentInChildren<Animation>();
                }
                if (anim == null)
                {
                    Debug.LogError("Missing Animation Component. Failed To Play Animation  " + Name);
                    return 0;
                }
                if (Name != null)
                {
                    anim.Play(Name);
                }
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

		/// <summary>
		/// Arguments are a GameObject, a state name and an optional third float. That float goes to
		/// Animator.Play as its normalized-time start offset, not as a playback rate, and defaults
		/// to 0 (state start). Layer -1 lets the Animator pick the layer that holds the named
		/// state.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int PlayAnimator(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);	
			try
			{ 
				GameObject go;
				translator.GetByType(L, 1, out go);
				string name;
				translator.GetByType(L, 2, out name);
				float speed = 0;
                // lua_gettop gives the argument count, so a call with three or more arguments
                // reads the third.
                if (LuaDLL.lua_gettop(L) >= 3)
				{
					translator.GetByType(L, 3, out speed);
				}

				Animator anim = go.GetComponent<Animator>();
				if (anim == null)
				{
                    Debug.LogError("Missing animator Component. Failed To Play Animation  " + name);
					return 0;
				}

				if (name != null)
				{
                    // The Animator is re-enabled first because a disabled one does not advance.
                    // SetMainCameraTrigger, for one, can leave an Animator disabled.
                    anim.enabled = true;
					anim.Play(name, -1, speed);
				}

                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
		}
		/// <summary>
		/// Argument 2 is a float multiplier assigned to Animator.speed, despite its variable name.
		/// For example, 0.5 halves playback and 0 freezes it.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int SetAnimatorSpeed ( IntPtr L )
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);	
			try
			{ 
				GameObject go;
				translator.GetByType(L, 1, out go);
				float name = 0;
				translator.GetByType(L, 2, out name);

				Animator anim = go.GetComponent<Animator>();
				if (anim == null)
				{
                    // This message names the GameObject, not a clip.
                    Debug.LogError("Missing animator Component. Failed To Play Animation  " + go);
					return 0;
				}

                anim.speed = name;

                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
		}

        /// <summary>
        /// The third argument is read as the state speed only when exactly three arguments are
        /// passed. With two, or with four or more, the speed is 1.0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CrossFadeAnimation(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject Go;
                translator.GetByType(L, 1, out Go);
                string Name;
                translator.GetByType(L, 2, out Name);
                float speed;
                if (LuaDLL.lua_gettop(L) == 3)
                {
                    translator.GetByType(L, 3, out speed);
                }
                else
                {
                    speed = 1.0f;
                }
                Animation anim = Go.GetComponent<Animation>();
                if (anim == null)
                {
                    anim = Go.GetComponentInChildren<Animation>();
                }

                if (anim == null)
                {
                    Debug.LogError("Missing Animation Component. Failed To CrossFade Animation  " + Name);
                    return 0;
                }
                // The indexer yields null for an unknown state name, so nothing plays and nothing
                // is logged. Otherwise the speed is set on that AnimationState before the
                // crossfade starts.
                AnimationState kk = anim[Name];
                if (kk != null)
                {
                    kk.speed = speed;
                    anim.CrossFade(Name);
                }
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Only the Animation on the object itself is checked, with no fallback to children. On
        /// success it pushes the clip length in seconds and returns 1. Otherwise it returns 0, so
        /// the Lua caller receives no value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetAnimationClipLength(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject Go;
                translator.GetByType(L, 1, out Go);
                string Name;
                translator.GetByType(L, 2, out Name);
                Animation anim = Go.GetComponent<Animation>();
                if (anim == null)
                {
                    Debug.LogError("Missing Animation Component. Failed To GetAnimationClip Length  " + Name);
                    return 0;
                }
                AnimationClip Clip = anim.GetClip(Name);
                if (Clip != null)
                {
                    translator.PushByType<float>(L, Clip.length);
                    return 1;
                }
                else
                {
                    Debug.LogError("Missing Animation Clip. Failed To GetAnimationClip Length  " + Name);
                }

                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Arguments are an enable flag and a trigger name, applied to the Animator on the root of
        /// the main camera's hierarchy. Disabling sets no trigger. A missing Animator is silently
        /// ignored, while a missing main camera throws into the catch.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetMainCameraTrigger(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                bool bActive;
                translator.GetByType(L, 1, out bActive);
                string name;
                translator.GetByType(L, 2, out name);
                Animator anim = Camera.main.transform.root.GetComponent<Animator>();
                if (anim != null)
                {
                    anim.enabled = bActive;
                    if (bActive == true)
                    {
                        anim.SetTrigger(name);
                    }
                }

                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Argument 1 is an Animator layer index. Exactly one number is always pushed on success, 0
        /// when there is no Animator. The integer part of normalizedTime counts completed loops, so
        /// 2.25 means a quarter into the third loop.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetMainCameraAnimNormalizedTime(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int index;
                translator.GetByType(L, 1, out index);
                float time = 0;
                Animator anim = Camera.main.transform.root.GetComponent<Animator>();
                if (anim != null)
                {
                   time =  anim.GetCurrentAnimatorStateInfo(index).normalizedTime ;
                }

                translator.PushByType(L, time);
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

		/// <summary>
		/// Registers the eight callbacks on state L through LuaStatic.addMember.
		/// </summary>
		public static void Reg (IntPtr L)
        {
            LuaStatic.addMember(L, PlayAnimation);
            LuaStatic.addMember(L, PlayAnimationInChildren);
            LuaStatic.addMember(L, GetAnimationClipLength);
            LuaStatic.addMember(L, CrossFadeAnimation);
            LuaStatic.addMember(L, SetMainCameraTrigger);
            LuaStatic.addMember(L, GetMainCameraAnimNormalizedTime);
            LuaStatic.addMember(L, PlayAnimator);
            LuaStatic.addMember(L, SetAnimatorSpeed);
		}

	}
}
