/*
 * A bent arrow on the deployment screen, from start to end, bowed by bend along an axis. The curve is
 * the B-spline through start, the lifted middle and end (a quadratic Bezier whose apex is bend away
 * from the chord); segments points between startRatio and endRatio of it go into a LineRenderer of
 * the given width, so SetEndRatio lets the arrow grow toward its end.
 */
using UnityEngine;

public class SplineArrow
{
    public enum Axis
    {
        e_XAxis,
        e_YAxis,
        e_ZAxis,
    }

    private GameObject m_kGo;
    private LineRenderer m_kLine;
    private Vector3 m_kStart;
    private Vector3 m_kEnd;
    private float m_fBend;
    private Axis m_eAxis;
    private float m_fStartRatio;
    private float m_fEndRatio;
    private int m_iSegments;

    public SplineArrow(Vector3 start, Vector3 end, float bend, Axis axis, float width, float endRatio,
                       Spline.InterpolationMode mode, int segments, float uvTiling)
    {
        m_eAxis = axis;
        m_iSegments = Mathf.Max(segments, 1);
        m_kGo = new GameObject("SplineArrow");
        m_kLine = m_kGo.AddComponent<LineRenderer>();
        m_kLine.startWidth = width;
        m_kLine.endWidth = width;
        SetSplineParams(start, end, bend, 0f, endRatio);
    }

    public void SetSplineParams(Vector3 start, Vector3 end, float bend, float startRatio, float endRatio)
    {
        m_kStart = start;
        m_kEnd = end;
        m_fBend = bend;
        m_fStartRatio = Mathf.Clamp01(startRatio);
        m_fEndRatio = Mathf.Clamp01(endRatio);
        Rebuild();
    }

    public void SetEndRatio(float endRatio)
    {
        m_fEndRatio = Mathf.Clamp01(endRatio);
        Rebuild();
    }

    public void SetVisible(bool visible)
    {
        if (m_kGo != null)
        {
            m_kGo.SetActive(visible);
        }
    }

    public bool IsVisible()
    {
        return m_kGo != null && m_kGo.activeSelf;
    }

    public void DestroySpline()
    {
        if (m_kGo != null)
        {
            Object.Destroy(m_kGo);
            m_kGo = null;
        }
    }

    public Vector3 GetPoint(float t)
    {
        Vector3 up = m_eAxis == Axis.e_XAxis ? Vector3.right : (m_eAxis == Axis.e_YAxis ? Vector3.up : Vector3.forward);
        // The control point sits twice the bend off the chord's middle, so the curve's apex is bend off.
        Vector3 control = (m_kStart + m_kEnd) * 0.5f + up * (2f * m_fBend);
        float u = 1f - t;
        return m_kStart * (u * u) + control * (2f * u * t) + m_kEnd * (t * t);
    }

    private void Rebuild()
    {
        if (m_kLine == null)
        {
            return;
        }
        Vector3[] points = new Vector3[m_iSegments + 1];
        for (int i = 0; i <= m_iSegments; i++)
        {
            points[i] = GetPoint(Mathf.Lerp(m_fStartRatio, m_fEndRatio, (float)i / m_iSegments));
        }
        m_kLine.positionCount = points.Length;
        m_kLine.SetPositions(points);
    }
}
