/*
 * Drives a bullet's curve control: over m_fDurationTime its transform runs from z = 0 to z = 1 (the
 * share of the flight done), and each named curve adds its value times m_fValueScale, so the "height"
 * curve lifts the bullet into an arc. BulletBase scales z by the flight distance and turns the result
 * toward the target. At the end the object destroys itself when m_bAutoDestruct is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class FxCurveAnimation : MonoBehaviour
{
    [System.Serializable]
    public class NcInfoCurve
    {
        public string m_CurveName;
        public AnimationCurve m_AniCurve;
        public float m_fValueScale = 1f;

        public NcInfoCurve(string name, AnimationCurve curve)
        {
            m_CurveName = name;
            m_AniCurve = curve;
        }
    }

    public float m_fDurationTime = 1f;
    public bool m_bAutoDestruct = false;
    public List<NcInfoCurve> m_CurveInfoList = new List<NcInfoCurve>();

    private float m_fElapsed;
    private bool m_bPaused;
    private bool m_bEnded;

    public NcInfoCurve GetCurveInfo(string name)
    {
        return m_CurveInfoList.Find(c => c.m_CurveName == name);
    }

    public void ResetAnimation()
    {
        m_fElapsed = 0f;
        m_bEnded = false;
        Apply(0f);
    }

    public bool IsEndAnimation()
    {
        return m_bEnded;
    }

    public void PauseAnimation()
    {
        m_bPaused = true;
    }

    public void ResumeAnimation()
    {
        m_bPaused = false;
    }

    void Update()
    {
        if (m_bPaused || m_bEnded)
        {
            return;
        }
        m_fElapsed += Time.deltaTime;
        float t = m_fDurationTime > 0f ? Mathf.Clamp01(m_fElapsed / m_fDurationTime) : 1f;
        Apply(t);
        if (t >= 1f)
        {
            m_bEnded = true;
            if (m_bAutoDestruct)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Apply(float t)
    {
        Vector3 pos = new Vector3(0f, 0f, t);
        foreach (NcInfoCurve curve in m_CurveInfoList)
        {
            float value = curve.m_AniCurve == null ? 0f : curve.m_AniCurve.Evaluate(t) * curve.m_fValueScale;
            if (curve.m_CurveName == "height")
            {
                pos.y += value;
            }
            else if (curve.m_CurveName == "side")
            {
                pos.x += value;
            }
        }
        transform.localPosition = pos;
    }
}
