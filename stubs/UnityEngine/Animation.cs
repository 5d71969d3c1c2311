// Stand-in for the Unity engine (UnityEngine): Animation, Animator and their clips and states kept as plain state (nothing is posed), and AnimationCurve evaluated for real.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationClip : Object
    {
        private float m_length;

        /// <summary>
        /// Nothing sets m_length here, so every clip lasts 0 seconds and
        /// AnimationState.normalizedTime reads 0, unlike Unity, where length is the clip's duration
        /// in seconds.
        /// </summary>
        public float length
        {
            get { return m_length; }
        }
    }

    [Serializable]
    public class AnimationState
    {
        internal AnimationClip m_clip;

        public string name;
        public float speed = 1f;
        public float time;
        public bool enabled;
        public WrapMode wrapMode;

        public float length
        {
            get { return m_clip == null ? 0f : m_clip.length; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    // Keeps its clips as named states and which of them play; time does not run.
    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_states = new List<AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in m_states)
                {
                    if (s.name == name)
                    {
                        return s;
                    }
                }
                return null;
            }
        }

        // How the host fills an Animation (Unity fills it from the prefab).
        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            if (s == null)
            {
                s = new AnimationState();
                s.name = newName;
                m_states.Add(s);
            }
            s.m_clip = clip;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s == null ? null : s.m_clip;
        }

        // Starts the state from its beginning and stops the others; false for an unknown name.
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in m_states)
            {
                s.enabled = false;
            }
            target.enabled = true;
            // This stub stops every state and rewinds the target even when it is already playing,
            // unlike Unity, whose default Play stops only the same layer and leaves an already
            // playing animation where it is.
            target.time = 0f;
            return true;
        }

        public void CrossFade(string animation)
        {
            // Switches at once with no fade, unlike Unity, which blends over 0.3 seconds by
            // default.
            Play(animation);
        }

        // Plays it now when nothing plays; otherwise it would follow the playing state, which never ends here.
        public AnimationState CrossFadeQueued(string animation)
        {
            foreach (AnimationState s in m_states)
            {
                if (s.enabled)
                {
                    return this[animation];
                }
            }
            Play(animation);
            // Returns the named state itself (null for an unknown name), unlike Unity, which
            // returns a new copy of the state made for the queue.
            return this[animation];
        }

        public void Stop()
        {
            foreach (AnimationState s in m_states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_states.GetEnumerator();
        }
    }

    public struct Keyframe
    {
        internal float time;
        internal float value;
        internal float inTangent;
        internal float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
        }

        // Cubic Hermite between the keys around the time, clamped to the first and last key.
        public float Evaluate(float time)
        {
            int n = m_keys.Length;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            if (time >= m_keys[n - 1].time)
            {
                return m_keys[n - 1].value;
            }
            int i = 0;
            while (time >= m_keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = m_keys[i];
            Keyframe k1 = m_keys[i + 1];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController()
        {
        }
    }

    // Keeps the clips that replace the controller's clips, by name.
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_overrides = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController;

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                return m_overrides.TryGetValue(name, out clip) ? clip : null;
            }
            set { m_overrides[name] = value; }
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    // Keeps its controller, the state last played and the triggers set; time does not run.
    public class Animator : Behaviour
    {
        private string m_state;
        private float m_normalizedTime;
        private List<string> m_triggers = new List<string>();

        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        public bool isInitialized
        {
            get { return runtimeAnimatorController != null && gameObject.activeInHierarchy; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_state = stateName;
            m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void SetTrigger(string name)
        {
            if (!m_triggers.Contains(name))
            {
                m_triggers.Add(name);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            // Ignores layerIndex and never advances, so normalizedTime stays at what Play gave,
            // unlike Unity, where it grows as the state plays.
            info.normalizedTime = m_state == null ? 0f : m_normalizedTime;
            return info;
        }
    }
}
