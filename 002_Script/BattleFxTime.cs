/*
 * Timing marker on a battle effect prefab: m_kStart is the time (s) into the effect at which it lands,
 * which FxManager.AddBuff hands back so Lua can line the hit up with it.
 */
using UnityEngine;

public class BattleFxTime : MonoBehaviour
{
    public float m_kStart = 0f;
}
