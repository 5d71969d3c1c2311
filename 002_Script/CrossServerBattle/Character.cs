/*
 * A troop on the cross-server battle map: what Lua sets on it (country, head icon, effects...), and its
 * march along the roads from one city to another at its speed, facing the way it goes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CrossServerBattle
{
    public class Character : MonoBehaviour
    {
        public long npcId;
        public float speed;
        public float animSpeed = 1f;
        public int country;
        public int prefabId;
        public int headIconNumber;
        public bool animOpen;
        public bool animJump;
        public int birthEffect;
        public int bodyEffect;
        public List<int> effectIds = new List<int>();

        private List<int> m_road;
        private float m_roadLength;
        private float m_walked;
        private Vector3 m_forward = Vector3.forward;

        public bool IsMarching
        {
            get { return m_road != null; }
        }

        /// <summary>Sets off along the given cities at the character's speed.</summary>
        public void March(List<int> road)
        {
            m_roadLength = VALSANEX.Singleton<PathManager>.Instance().GetLength(road);
            m_road = road.Count > 1 && m_roadLength > 0f ? road : null;
            m_walked = 0f;
        }

        public void Stop()
        {
            m_road = null;
        }

        /// <summary>The way the character last went (its facing once it stops).</summary>
        public Vector3 GetFinalForward()
        {
            return m_forward;
        }

        void Update()
        {
            if (m_road == null)
            {
                return;
            }
            m_walked += speed * Time.deltaTime;
            Vector3 pos = VALSANEX.Singleton<PathManager>.Instance().GetPosByProgress(m_walked / m_roadLength, m_road);
            Vector3 step = pos - transform.position;
            step.y = 0f;
            if (step.sqrMagnitude > 1e-8f)
            {
                m_forward = step.normalized;
                transform.rotation = Quaternion.LookRotation(m_forward);
            }
            transform.position = pos;
            if (m_walked >= m_roadLength)
            {
                m_road = null;
            }
        }
    }
}
