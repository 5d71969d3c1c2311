/*
 * One bolt of chain lightning between start and target, part of a chain effect prefab. After
 * _delayTime it redraws a jagged line (midpoint displacement: each halving moves the middle point
 * up to half the current displacement aside, until pieces are shorter than detail) every
 * updateInterval into its LineRenderer, and hides itself once lifeTime has passed, which tells
 * ChainControl that this bolt is free again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChainLighting : MonoBehaviour
{
    public Transform start;
    public Transform target;
    public float displacement = 7.5f;
    public float width_scale = 1f;
    public float detail = 1f;
    public float _delayTime = 0f;
    public float updateInterval = 0.1f;
    public float yOffset = 0f;
    public float lifeTime = 0.5f;
    public float width = 1f;

    private float m_fStartTime;
    private float m_fLastUpdate = float.MinValue;
    private List<Vector3> m_kPoints = new List<Vector3>();

    public List<Vector3> Points
    {
        get { return m_kPoints; }
    }

    public void Reset()
    {
        m_fStartTime = Time.time;
        m_fLastUpdate = float.MinValue;
        m_kPoints.Clear();
    }

    void Update()
    {
        float elapsed = Time.time - m_fStartTime;
        if (elapsed < _delayTime)
        {
            return;
        }
        if (elapsed >= _delayTime + lifeTime || start == null || target == null)
        {
            gameObject.SetActive(false);
            return;
        }
        if (Time.time - m_fLastUpdate < updateInterval)
        {
            return;
        }
        m_fLastUpdate = Time.time;
        Vector3 offset = new Vector3(0f, yOffset, 0f);
        m_kPoints.Clear();
        m_kPoints.Add(start.position + offset);
        Bolt(start.position + offset, target.position + offset, displacement);
        LineRenderer line = GetComponent<LineRenderer>();
        if (line != null)
        {
            line.positionCount = m_kPoints.Count;
            line.SetPositions(m_kPoints.ToArray());
            line.startWidth = width * width_scale;
            line.endWidth = width * width_scale;
        }
    }

    // Adds the points after a up to and including b.
    private void Bolt(Vector3 a, Vector3 b, float disp)
    {
        if (disp < Mathf.Max(detail, 0.01f))
        {
            m_kPoints.Add(b);
            return;
        }
        Vector3 mid = (a + b) * 0.5f;
        mid.x += (Random.value - 0.5f) * disp;
        mid.y += (Random.value - 0.5f) * disp;
        mid.z += (Random.value - 0.5f) * disp;
        Bolt(a, mid, disp * 0.5f);
        Bolt(mid, b, disp * 0.5f);
    }
}
