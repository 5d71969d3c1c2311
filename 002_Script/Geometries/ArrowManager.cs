/*
 * Flying arrows, pooled. Each arrow flies a ballistic arc from its start to its target at a
 * horizontal speed under gravity g, and goes back to the pool when it lands. The pool is
 * preallocated by InitPool(n) and grows up to twice that; a shot beyond it is dropped. Pause and
 * Resume hold every arrow in the air. The arrow sheets (Lua: textures and the UV triangle and
 * size of each arrow type) are shared by all pools.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Geometries
{
    public class ArrowManager : MonoBehaviour
    {
        public struct ArrowUV
        {
            public Vector2 uv0;
            public Vector2 uv1;
            public Vector2 uv2;
            public float width;
            public float height;
        }

        private class Arrow
        {
            public int type;
            public Vector3 from;
            public Vector3 to;
            public float duration;
            public float time;
            public float vy;
            public float g;
            public Vector3 position;
        }

        private static readonly Dictionary<int, ArrowUV> ms_kUVs = new Dictionary<int, ArrowUV>();
        private static string ms_strTex = string.Empty;
        private static string ms_strTex1 = string.Empty;
        private static int ms_nTexCount;

        private readonly Stack<Arrow> m_kFree = new Stack<Arrow>();
        private readonly List<Arrow> m_kFlying = new List<Arrow>();
        private int m_nCapacity;
        private bool m_bPaused;

        public static void AddUV(int index, Vector2 uv0, Vector2 uv1, Vector2 uv2, float width, float height)
        {
            ArrowUV uv;
            uv.uv0 = uv0;
            uv.uv1 = uv1;
            uv.uv2 = uv2;
            uv.width = width;
            uv.height = height;
            ms_kUVs[index] = uv;
        }

        public static void SetArrowTex(string texName, string texName1, int count)
        {
            ms_strTex = texName ?? string.Empty;
            ms_strTex1 = texName1 ?? string.Empty;
            ms_nTexCount = count;
        }

        public void InitPool(int count)
        {
            m_nCapacity = count * 2;
            while (m_kFree.Count + m_kFlying.Count < count)
            {
                m_kFree.Push(new Arrow());
            }
        }

        /// <summary>Arrows in the air now.</summary>
        public int FlyingCount
        {
            get { return m_kFlying.Count; }
        }

        /// <summary>Shoots one arrow of the type; false when the pool is spent.</summary>
        public bool Shoot(int type, Vector3 from, Vector3 to, float speed, float g)
        {
            Arrow a;
            if (m_kFree.Count > 0)
            {
                a = m_kFree.Pop();
            }
            else if (m_kFlying.Count < m_nCapacity)
            {
                a = new Arrow();
            }
            else
            {
                return false;
            }
            Vector3 flat = to - from;
            flat.y = 0f;
            a.type = type;
            a.from = from;
            a.to = to;
            a.g = g;
            a.time = 0f;
            a.duration = Mathf.Max(flat.magnitude / Mathf.Max(speed, 0.01f), 0.05f);
            // Rise speed that brings the arrow down on the target's height at the end of its flight.
            a.vy = (to.y - from.y + 0.5f * g * a.duration * a.duration) / a.duration;
            a.position = from;
            m_kFlying.Add(a);
            return true;
        }

        public void Pause()
        {
            m_bPaused = true;
        }

        public void Resume()
        {
            m_bPaused = false;
        }

        void Update()
        {
            if (m_bPaused)
            {
                return;
            }
            float dt = Time.deltaTime;
            for (int i = m_kFlying.Count - 1; i >= 0; --i)
            {
                Arrow a = m_kFlying[i];
                a.time += dt;
                if (a.time >= a.duration)
                {
                    m_kFlying.RemoveAt(i);
                    m_kFree.Push(a);
                    continue;
                }
                float t = a.time;
                Vector3 p = Vector3.Lerp(a.from, a.to, t / a.duration);
                p.y = a.from.y + a.vy * t - 0.5f * a.g * t * t;
                a.position = p;
            }
        }
    }
}
