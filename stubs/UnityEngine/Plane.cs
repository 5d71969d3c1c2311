// Stand-in for the Unity engine (UnityEngine): Plane, points p with Dot(normal, p) + distance = 0.
using System;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Vector3 normal { get { return m_Normal; } }

        /// <summary>Signed distance: positive on the side the normal points to.</summary>
        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(m_Normal, point) + m_Distance;
        }

        /// <summary>Distance along the ray to the plane; false (enter 0) when parallel, false (enter negative) when behind.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, m_Normal);
            float toPlane = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Math.Abs(along) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }

        public override string ToString()
        {
            return "(normal:" + m_Normal + ", distance:" + m_Distance.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + ")";
        }
    }
}
