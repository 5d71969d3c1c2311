/*
 * Keeps a list of SplineArrow instances that only grows and is reused between displays. ShowArrow
 * hides every arrow, then shows one or two by reusing existing slots, and creates a new arrow only
 * when the index reaches past the list. DestoryArrow destroys each spline but leaves the entries
 * in the list.
 */
using UnityEngine;
using System.Collections.Generic;

class BuzhenArrow
{
    private List<SplineArrow> arrows = new List<SplineArrow>();

    public BuzhenArrow()
    {

    }

    public void AddArrow(int index, Vector3 start, Vector3 end, float maxBendingOffset)
    {
        // A new arrow is appended, not placed at the index, so callers fill indexes in order;
        // ShowArrow always passes 0 before 1.
        if (index >= arrows.Count)
        {
            //多余需要显示的， 创建一个添加进去
            SplineArrow arrow = new SplineArrow(start, end, maxBendingOffset, SplineArrow.Axis.e_YAxis, 3.5f, 1.0f, Spline.InterpolationMode.BSpline, 30, 1.0f);
            arrows.Add(arrow);
        }
        else
        {
            arrows[index].SetVisible(true);
            arrows[index].SetSplineParams(start, end, maxBendingOffset, 0, 1.0f);
        }
    }

    public void ShowArrow(int count,
                          Vector3 start1, Vector3 end1, float maxBendingOffset1,
                          Vector3 start2, Vector3 end2, float maxBendingOffset2)
    {
        HideArrow();
        // Any count other than 1 or 2 leaves all arrows hidden.
        if (count == 1)
        {
            AddArrow(0, start1, end1, maxBendingOffset1);
        }
        else if (count == 2)
        {
            AddArrow(0, start1, end1, maxBendingOffset1);
            AddArrow(1, start2, end2, maxBendingOffset2);
        }
    }

    public void HideArrow()
    {
        for (int i = 0; i < arrows.Count; ++i)
        {
            arrows[i].SetVisible(false);
        }
    }

    public void DestoryArrow()
    {
        for(int i=0; i<arrows.Count; ++i)
        {
            arrows[i].DestroySpline();
        }
    }

    public void SetArrowEndRatio(float endRatio)
    {
        for (int i = 0; i < arrows.Count; ++i)
        {
            // Hidden arrows keep their old end ratio.
            if (arrows[i].IsVisible())
            {
                arrows[i].SetEndRatio(endRatio);
            }
        }
    }
}
