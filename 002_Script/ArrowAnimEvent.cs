/*
 * On a soldier model that shoots: the warrior's units hand it where the volley goes
 * (SetStartTarget), and at the loosing moment of the long-distance attack (Callback) it shoots the
 * warrior's arrow budget at each target from the bow's height, through the battle's arrow pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArrowAnimEvent : MonoBehaviour
{
    private Warrior m_kWarrior;
    private BattlefieldArrowPool m_kPool;
    private int m_nArrowID;
    private float m_fHeight;
    private float m_fSpeed;
    private float m_fG;
    private Vector3 m_kStart;
    private readonly List<Vector3> m_lsTargets = new List<Vector3>();

    public void Init(Warrior warrior, BattlefieldArrowPool pool, int arrowID, float height, float speed, float g)
    {
        m_kWarrior = warrior;
        m_kPool = pool;
        m_nArrowID = arrowID;
        m_fHeight = height;
        m_fSpeed = speed;
        m_fG = g;
    }

    public void SetStartTarget(Vector3 start, List<Vector3> targets)
    {
        m_kStart = start;
        m_lsTargets.Clear();
        m_lsTargets.AddRange(targets);
    }

    /// <summary>Animation event of the shot; the volley goes once per SetStartTarget.</summary>
    public void Callback(int param)
    {
        if (m_kPool == null || m_kWarrior == null || m_lsTargets.Count == 0)
        {
            return;
        }
        Vector3 from = m_kStart + Vector3.up * m_fHeight;
        int count = Mathf.Max(1, m_kWarrior.GetArrowCount());
        foreach (Vector3 target in m_lsTargets)
        {
            for (int i = 0; i < count; ++i)
            {
                Vector3 spread = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
                m_kPool.Shoot(m_nArrowID, from, target + spread, m_fSpeed, m_fG);
            }
        }
        m_lsTargets.Clear();
    }
}
