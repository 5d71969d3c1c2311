// Stand-in for the spline library (plug-in, SuperSplines style): Spline, its SplineNode points and SplineAnimator.
using System.Collections.Generic;
using UnityEngine;

// A path through its nodes. Positions between nodes are taken on the straight line between them,
// each segment one equal share of the parameter 0..1.
public class Spline : MonoBehaviour
{
    public enum InterpolationMode
    {
        BSpline,
    }

    public List<SplineNode> splineNodesArray = new List<SplineNode>();

    internal bool GetPosition(float t, out Vector3 position)
    {
        position = Vector3.zero;
        List<SplineNode> nodes = splineNodesArray.FindAll(n => n != null);
        if (nodes.Count == 0)
        {
            return false;
        }
        if (nodes.Count == 1)
        {
            position = nodes[0].Position;
            return true;
        }
        float scaled = Mathf.Clamp01(t) * (nodes.Count - 1);
        int i = Mathf.Min(Mathf.FloorToInt(scaled), nodes.Count - 2);
        position = Vector3.Lerp(nodes[i].Position, nodes[i + 1].Position, scaled - i);
        return true;
    }
}

public class SplineNode : MonoBehaviour
{
    public Vector3 Position
    {
        get { return transform.position; }
    }
}

// Each frame moves its object to the point of spline at passedTime + offSet, where passedTime grows
// by speed per second: one pass over the spline takes 1 / speed seconds. wrapMode decides what
// follows a pass: Loop starts again, PingPong comes back, the others stop at the end.
public class SplineAnimator : MonoBehaviour
{
    public Spline spline;
    public float speed = 1f;
    public float offSet;
    public float passedTime;
    public WrapMode wrapMode = WrapMode.Loop;

    private void Update()
    {
        passedTime += Time.deltaTime * speed;
        Vector3 position;
        if (spline != null && spline.GetPosition(Wrap(passedTime + offSet), out position))
        {
            transform.position = position;
        }
    }

    private float Wrap(float t)
    {
        if (wrapMode == WrapMode.Loop)
        {
            return Mathf.Repeat(t, 1f);
        }
        if (wrapMode == WrapMode.PingPong)
        {
            float r = Mathf.Repeat(t, 2f);
            return r > 1f ? 2f - r : r;
        }
        return Mathf.Clamp01(t);
    }
}
