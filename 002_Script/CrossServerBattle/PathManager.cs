/*
 * The roads of the cross-server battle map: BuildNavMesh takes the cities of the scene and their
 * roads; GetPath finds the shortest way between two cities; GetPosByProgress gives the point at a
 * fraction of the way along a list of cities.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CrossServerBattle
{
    /// <summary>
    /// Holds the city positions and two-way roads of the cross-server battle map and answers route
    /// queries on them. BuildNavMesh must run first, once the City objects are in the scene.
    /// GetPath returns a list of city ids. GetLength and GetPosByProgress measure and sample such a
    /// list along straight segments between consecutive cities, which is how Character walks a
    /// march.
    /// </summary>
    public class PathManager
    {
        /// <summary>
        /// Returned by GetPosByProgress for an empty list or an unknown city.
        /// </summary>
        public static readonly Vector3 INVAILED_POINT = new Vector3(-10000f, -10000f, -10000f);

        private readonly Dictionary<int, Vector3> m_cities = new Dictionary<int, Vector3>();
        private readonly Dictionary<int, List<int>> m_roads = new Dictionary<int, List<int>>();

        public void BuildNavMesh()
        {
            Clear();
            City[] cities = Object.FindObjectsOfType<City>();
            foreach (City city in cities)
            {
                // A later City with the same cityId overwrites the earlier position.
                m_cities[city.cityId] = city.transform.position;
            }
            foreach (City city in cities)
            {
                foreach (int other in city.linkedCities)
                {
                    // Links to ids with no City in the scene are dropped. Each kept link is added
                    // in both directions, and AddRoad skips repeats, so a road listed by both
                    // cities is stored once each way.
                    if (m_cities.ContainsKey(other))
                    {
                        AddRoad(city.cityId, other);
                        AddRoad(other, city.cityId);
                    }
                }
            }
        }

        private void AddRoad(int from, int to)
        {
            List<int> roads;
            if (!m_roads.TryGetValue(from, out roads))
            {
                roads = new List<int>();
                m_roads.Add(from, roads);
            }
            if (!roads.Contains(to))
            {
                roads.Add(to);
            }
        }

        /// <summary>The cities from start to end along the shortest roads; empty when there is no way.</summary>
        public List<int> GetPath(int start, int end)
        {
            List<int> path = new List<int>();
            if (!m_cities.ContainsKey(start) || !m_cities.ContainsKey(end))
            {
                return path;
            }
            Dictionary<int, float> dist = new Dictionary<int, float>();
            Dictionary<int, int> prev = new Dictionary<int, int>();
            List<int> open = new List<int>();
            dist[start] = 0f;
            open.Add(start);
            // Runs Dijkstra's search, scanning the open list linearly for the nearest city. The
            // straight-line distance between city positions is the road cost, so costs are never
            // negative.
            while (open.Count > 0)
            {
                int best = 0;
                for (int i = 1; i < open.Count; ++i)
                {
                    if (dist[open[i]] < dist[open[best]])
                    {
                        best = i;
                    }
                }
                int city = open[best];
                open.RemoveAt(best);
                if (city == end)
                {
                    break;
                }
                List<int> roads;
                if (!m_roads.TryGetValue(city, out roads))
                {
                    continue;
                }
                foreach (int next in roads)
                {
                    float d = dist[city] + Vector3.Distance(m_cities[city], m_cities[next]);
                    float known;
                    // A key in dist means the city was reached before. Only a new city joins the
                    // open list; a shorter way to a known city just updates its distance and
                    // predecessor.
                    if (!dist.TryGetValue(next, out known) || d < known)
                    {
                        if (!dist.ContainsKey(next))
                        {
                            open.Add(next);
                        }
                        dist[next] = d;
                        prev[next] = city;
                    }
                }
            }
            if (!dist.ContainsKey(end))
            {
                return path;
            }
            // Walks predecessors back from end to start. Example: with roads 1-2, 2-3 and 1-3 at
            // positions (0,0,0), (3,0,0) and (3,0,4), going from 1 to 3 costs 5 directly against 7
            // through 2, so the result is [1, 3]. When start equals end the result is [start].
            for (int city = end; ; city = prev[city])
            {
                path.Insert(0, city);
                if (city == start)
                {
                    break;
                }
            }
            return path;
        }

        /// <summary>The length of the way through the cities, or -1 when a city is unknown.</summary>
        public float GetLength(List<int> cities)
        {
            // An empty or one-city list has length 0.
            float length = 0f;
            for (int i = 0; i < cities.Count; ++i)
            {
                if (!m_cities.ContainsKey(cities[i]))
                {
                    return -1f;
                }
                if (i > 0)
                {
                    length += Vector3.Distance(m_cities[cities[i - 1]], m_cities[cities[i]]);
                }
            }
            return length;
        }

        /// <summary>The point at progress (0..1) of the way through the cities, or INVAILED_POINT.</summary>
        public Vector3 GetPosByProgress(float progress, List<int> cities)
        {
            float length = GetLength(cities);
            if (cities.Count == 0 || length < 0f)
            {
                return INVAILED_POINT;
            }
            // Example: cities at (0,0,0), (10,0,0) and (10,0,10) give a length of 20. Progress
            // 0.75 leaves 15; the first segment uses 10, and the second is reached with 5 of its
            // 10, so the point is (10,0,5).
            float left = Mathf.Clamp01(progress) * length;
            for (int i = 1; i < cities.Count; ++i)
            {
                Vector3 a = m_cities[cities[i - 1]];
                Vector3 b = m_cities[cities[i]];
                float d = Vector3.Distance(a, b);
                if (left <= d && d > 0f)
                {
                    return Vector3.Lerp(a, b, left / d);
                }
                left -= d;
            }
            // Reached with a single city, when every segment has zero length, or when rounding
            // leaves a little distance after the last segment.
            return m_cities[cities[cities.Count - 1]];
        }

        public void Clear()
        {
            m_cities.Clear();
            m_roads.Clear();
        }
    }
}
