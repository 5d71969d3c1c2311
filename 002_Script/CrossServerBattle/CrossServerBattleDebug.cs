/*
 * Debug view of the cross-server battle map: draws the tiles Lua reports (DrawWireCube) as boxes on
 * the ground each frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CrossServerBattle
{
    public class CrossServerBattleDebug : MonoBehaviour
    {
        public static List<Bounds> tiledDebugBound = new List<Bounds>();

        private static readonly Color LineColor = new Color(0f, 1f, 0f, 1f);

        void Update()
        {
            foreach (Bounds b in tiledDebugBound)
            {
                Vector3 a = new Vector3(b.min.x, 0f, b.min.z);
                Vector3 c = new Vector3(b.max.x, 0f, b.max.z);
                Vector3 d = new Vector3(b.min.x, 0f, b.max.z);
                Vector3 e = new Vector3(b.max.x, 0f, b.min.z);
                Debug.DrawLine(a, d, LineColor);
                Debug.DrawLine(d, c, LineColor);
                Debug.DrawLine(c, e, LineColor);
                Debug.DrawLine(e, a, LineColor);
            }
        }
    }
}
