// Stand-in for the Unity engine (UnityEngine): Random, the engine's shared random numbers.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        /// <summary>A float from 0 to 1, both included.</summary>
        public static float value
        {
            get
            {
                lock (s_Random)
                {
                    return s_Random.Next(0, (1 << 24) + 1) / (float)(1 << 24);
                }
            }
        }

        /// <summary>A point inside the circle of radius 1, evenly spread.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = value * 2.0 * Math.PI;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int from min (included) to max (excluded); min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            lock (s_Random)
            {
                if (min < max)
                {
                    return s_Random.Next(min, max);
                }
                return min == max ? min : s_Random.Next(max + 1, min + 1);
            }
        }
    }
}
