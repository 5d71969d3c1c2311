/*
 * Models a rectangle on the XZ plane that can be placed and turned, and tests two of them for
 * overlap with separating axes. The constructor lays out four corners and SetPosAndDir transforms
 * them into the global array; both then rebuild the edge list from those global corners.
 * TestInterSection projects both rectangles' corners onto each edge normal of either rectangle and
 * reports overlap only when no axis separates the intervals.
 */
using UnityEngine;

//
// 这个OBB2D类红了话，以现在的十字架的e0,e1为起始，两个边，delta是这两个边的中点
//    0.............1.
//    .      delta  .边01            y
//    .         .              z    |  
//    .   边02     .              \  |  
//    .............2               \ |  
//     
// ////////////////////////////////////////
// 获取每个边的法相，在第一步只求01边的法相，然后求这个法向和@2至@0的点积，从而
// 知道@2在@0边的法线的那边
// ///////////////////////////////////////
// 要求@2在@1边的法线那边，得@0到01中心的边，然后求这个边的法线

public class myRectagle2D
{
    public class myEdge
    {
        private Vector3 m_kPt0;
        private Vector3 m_kPt1;
        public myEdge(Vector3 kPt0, Vector3 kPt1)
        {
            m_kPt0 = kPt0;
            m_kPt1 = kPt1;
        }
        public void SetPoint(Vector3 kPt0, Vector3 kPt1)
        {
            m_kPt0 = kPt0;
            m_kPt1 = kPt1;
        }
        public Vector3 GetPt0() { return m_kPt0; }
        public Vector3 GetPt1() { return m_kPt1; }

        //求边的法线
        public Vector3 Perp()
        {
            // Turns the edge direction a quarter turn in the XZ plane, so direction (0,0,-1) gives
            // (-1,0,0); y is dropped, so projections on this axis ignore height.
            Vector3 kNorm = (m_kPt1 - m_kPt0).normalized;
            kNorm.Set(kNorm.z, 0, -kNorm.x);
            return kNorm;
        }
    }

    private Vector3 m_kCenter;
    private Color   m_kClrDebug = Color.blue;

    /// <summary>
    /// Corners as built by the constructor, already offset by kCenter's x and z with y 0;
    /// SetPosAndDir always transforms these, never the current global corners.
    /// </summary>
    private Vector3[]   m_arrPointsLocal    = new Vector3[ms_nPoints];
    private Vector3[]   m_arrPointsGlobal   = new Vector3[ms_nPoints];
    private myEdge[]    m_arrEdge           = new myEdge[ms_nPoints];

    //////////////////////////////////////////////////////////////////////////


    public myRectagle2D(float fWidth, float fHeight, Vector3 kCenter)
    {
        m_kCenter        = kCenter;
        m_kCenter.y     = 0;

        for (int i = 0; i < ms_nPoints; ++i)
        {
            m_arrPointsLocal[i] = Vector3.zero;
            m_arrPointsGlobal[i]= Vector3.zero;
            m_arrEdge[i]        = new myEdge(Vector3.zero, Vector3.zero);
        }

        //外边点(左上，左下，右下，右上)
        m_arrPointsLocal[0].Set(kCenter.x - fWidth * 0.5f, 0, kCenter.z + fHeight * 0.5f);
        // Together with corner 0 above, the order is left-top, left-bottom, right-bottom,
        // right-top; a 2 by 2 rectangle at the origin gives (-1,1), (-1,-1), (1,-1), (1,1) in x,z.
        m_arrPointsLocal[1].Set(m_arrPointsLocal[0].x, 0, kCenter.z - fHeight * 0.5f);
        m_arrPointsLocal[2].Set(kCenter.x + fWidth * 0.5f, 0, m_arrPointsLocal[1].z);
        m_arrPointsLocal[3].Set(m_arrPointsLocal[2].x, 0, m_arrPointsLocal[0].z);

        for (int i = 0; i < ms_nPoints; ++i)
        {
            m_arrPointsGlobal[i] = m_arrPointsLocal[i];
        }

        UpdateEdgeArray();
    }


    //
    // 更新边的数组
    //
    private void UpdateEdgeArray()
    {
        // Edges hold copies of the corner vectors, so this must run after every change to the
        // global corners; edge i runs from corner i to corner i+1, wrapping from 3 back to 0.
        m_arrEdge[0].SetPoint(m_arrPointsGlobal[0], m_arrPointsGlobal[1]);
        m_arrEdge[1].SetPoint(m_arrPointsGlobal[1], m_arrPointsGlobal[2]);
        m_arrEdge[2].SetPoint(m_arrPointsGlobal[2], m_arrPointsGlobal[3]);
        m_arrEdge[3].SetPoint(m_arrPointsGlobal[3], m_arrPointsGlobal[0]);
    }

    //
    // Pos和位移
    // 
    public void SetPosAndDir(Vector3 kPos, Vector3 kDir)
    {
        m_kCenter = kPos;

        // Each stored corner, taken relative to the centre it was built around, is rotated by the
        // turn that maps +Z onto kDir, then moved by kPos; scale stays 1.
        Matrix4x4 kMatrix;
        kMatrix = new Matrix4x4();

        Quaternion kRot;
        kRot = new Quaternion();
        kRot.SetFromToRotation(Vector3.forward, kDir);

        kMatrix.SetTRS(kPos, kRot, Vector3.one);

        Vector3 kLocalCenter = (m_arrPointsLocal[0] + m_arrPointsLocal[2]) * 0.5f;
        for (int i = 0; i < ms_nPoints; ++i)
        {
            m_arrPointsGlobal[i] = kMatrix.MultiplyPoint(m_arrPointsLocal[i] - kLocalCenter);
        }

        UpdateEdgeArray();
    }

    //
    // 返回全局的边数组
    //
    public myEdge[] GetEdgeArray()
    {
        // Returns the internal array itself, as GetPointArrayGlobal does, so changes by a caller
        // alter this rectangle.
        return m_arrEdge;
    }

    //
    // 返回矩形的四个点 (左上，左下，右下，右上)
    //
    public Vector3[] GetPointArrayGlobal()
    {
        return m_arrPointsGlobal;
    }

    //
    // 和其他矩形进行测试
    //
    public bool TestInterSection(myRectagle2D kOtherRect)
    {
        // Opposite edges give parallel axes, so the eight axes reduce to two per rectangle;
        // checking all eight gives the same answer.
        myEdge[] arrEdgeMe      = m_arrEdge;
        myEdge[] arrEdgeOther   = kOtherRect.GetEdgeArray();

        // me
        for (int i = 0; i < arrEdgeMe.Length; ++i)
        {
            float fMin1, fMax1, fMin2, fMax2;

            Vector3 kAxis = arrEdgeMe[i].Perp();

            ComputeInterval(m_arrPointsGlobal, kAxis, out fMin1, out fMax1);
            ComputeInterval(kOtherRect.GetPointArrayGlobal(), kAxis, out fMin2, out fMax2);

            // Strict comparisons mean touching rectangles count as overlapping. For 2 by 2 squares
            // centred at x 0 and x 3, the axis (-1,0,0) gives the intervals [-1,1] and [-4,-2],
            // and -2 < -1 separates them.
            if (fMax2 < fMin1 || fMax1 < fMin2)
            {
                return false;
            }
        }

        // other
        for (int i = 0; i < arrEdgeOther.Length; ++i)
        {
            float fMin1, fMax1, fMin2, fMax2;

            Vector3 kAxis = arrEdgeOther[i].Perp();

            ComputeInterval(m_arrPointsGlobal, kAxis, out fMin1, out fMax1);
            ComputeInterval(kOtherRect.GetPointArrayGlobal(), kAxis, out fMin2, out fMax2);

            if (fMax2 < fMin1 || fMax1 < fMin2)
            {
                return false;
            }
        }

        return true;
    }

    private void ComputeInterval(Vector3[] arrPoint, Vector3 kNormal, out float fMin, out float fMax)
    {
        // Starting both bounds at the first point makes else-if enough: a value below the minimum
        // can never also be above the maximum.
        fMin = fMax = Vector3.Dot(kNormal, arrPoint[0]);
        for (int i = 1; i < arrPoint.Length; ++i)
        {
            float dot = Vector3.Dot(kNormal, arrPoint[i]);
            if (dot < fMin)
            {
                fMin = dot;
            }
            else if (dot > fMax)
            {
                fMax = dot;
            }
        }
    }

    public void SetDebugColor(Color kClr)
    {
        m_kClrDebug = kClr;
    }

    /// <summary>
    /// Debug.DrawLine with no duration lasts one frame, so this must be called every frame to stay
    /// visible.
    /// </summary>
    public void DrawDebugRectangle()
    {
        for (int i = 0; i < ms_nPoints; ++i)
        {
            Debug.DrawLine(m_arrEdge[i].GetPt0(), m_arrEdge[i].GetPt1(), m_kClrDebug);
        }
    }


    private static int ms_nPoints = 4;
}
