/*
 * Holds the formation grids keyed by a caller-chosen id and forwards occupancy, color, buff-area,
 * visibility and lookup requests to them. An unknown id is ignored, or answered with -1, false,
 * Vector3.zero or the (-999,-999,-999) sentinel, depending on the method. The last grid whose buff
 * area was shown is remembered so HideBuzhenBuffArea knows which grid to hide.
 */
using UnityEngine;
using System.Collections.Generic;

class BuzhenGrid
{
    /// <summary>
    /// Starts at 0, so a hide before any show acts only if a grid was added under id 0.
    /// </summary>
    private int _curShowBuffAreaGridId = 0;
    private Dictionary<int, Grid> m_kGridView = new Dictionary<int, Grid>();

    public void AddGrid(int id, int xCount, int zCount, float xStart, float zStart, float xStep, float zStep, float fRot, Color32 color,
                        int forwardStart, int forwardEnd, int middleStart, int middleEnd, int guardStart, int guardEnd,
                        int leftWingStart, int leftWingEnd, int centreStart, int centreEnd, int rightWingStart, int rightWingEnd)
    {
        // The Grid gets Count+1, its 1-based order of addition, which is separate from the
        // dictionary key id. Dictionary.Add throws on a repeated id after the Grid has already
        // been built.
        Grid g = new Grid(m_kGridView.Count + 1, xCount, zCount, xStart, zStart, xStep, zStep, fRot, color,
                          forwardStart, forwardEnd, middleStart, middleEnd, guardStart, guardEnd,
                          leftWingStart, leftWingEnd, centreStart, centreEnd, rightWingStart, rightWingEnd, true);
        m_kGridView.Add(id, g);
    }

    public void SetOccupied(int gridID, int id, int gridIndex, int xLength, int zLength)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return;
        m_kGridView[gridID].SetOccupied(id, gridIndex, xLength, zLength);
    }

    public void SetOccupiedColor(Color32 color)
    {
        foreach (Grid ii in m_kGridView.Values)
        {
            ii.SetOccupiedColor(color);
        }
    }

    public void SetOccupiedColor(int gridID, Color32 color)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return;
        m_kGridView[gridID].SetOccupiedColor(color);
    }

    public void SetGridColor(Color32 color)
    {
        foreach (Grid ii in m_kGridView.Values)
        {
            ii.SetGridColor(color);
        }
    }

    public void SetGridColor(int gridID, Color32 color)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return;
        m_kGridView[gridID].SetGridColor(color);
    }

    public void SetBuffAreaColor(int gridID, Color32 color)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return;
        m_kGridView[gridID].SetBuffAreaColor(color);
    }

    public void ShowBuzhenBuffArea(int gridID, int type)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return;

        _curShowBuffAreaGridId = gridID;
        m_kGridView[gridID].ShowBuffArea(true, type);
    }

    public void HideBuzhenBuffArea()
    {
        if (!m_kGridView.ContainsKey(_curShowBuffAreaGridId))
            return;
        // The remembered id is not reset, so repeated hides act on the same grid again.
        m_kGridView[_curShowBuffAreaGridId].ShowBuffArea(false, 0);
    }

    public Vector3 GetBuzhenArrowEndPos(int gridId, int type)
    {
        // An unknown grid yields the origin, which cannot be told apart from a real end position
        // at (0,0,0).
        Vector3 endPos = Vector3.zero;
        if (m_kGridView.ContainsKey(gridId))
        {
            endPos = m_kGridView[gridId].GetBuzhenArrowEndPos(type);
        }
        return endPos;
    }

    /// <summary>
    /// Releases each grid's resources, then empties the map, so later AddGrid numbering starts
    /// again at 1.
    /// </summary>
    public void Fini()
    {
        foreach (Grid ii in m_kGridView.Values)
            ii.ReleaseResource();
        m_kGridView.Clear();
    }

    public int FindGridItem(int gridID, float x, float z)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return -1;

        return m_kGridView[gridID].FindGridItemIndex(x, z);
    }

    public bool IsNeighborGrid(int gridID, int curIndex, int otherGridIndex)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return false;

        return m_kGridView[gridID].IsNeighborGrid(curIndex, otherGridIndex);
    }

    public Vector3 GetGridPos(int gridID, int gridIndex)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return new Vector3(-999, -999, -999);
        // The index is range-checked here, so the grid is asked only for an index between 0 and
        // GetGridCount()-1.
        if (gridIndex < 0 || gridIndex >= m_kGridView[gridID].GetGridCount())
            return new Vector3(-999, -999, -999);
        return m_kGridView[gridID].GetGridPos(gridIndex);
    }

    public bool IsGridValid(int gridID, int gridIndex)
    {
        if (!m_kGridView.ContainsKey(gridID))
            return false;

        return m_kGridView[gridID].IsGridValid(gridIndex);
    }

	public void Show(bool showgrid)
	{
		foreach (Grid ii in m_kGridView.Values)
		{
			ii.ShowGrid(showgrid);
		}
	}
	public void Show(int gridID, bool showgrid)
	{
        if (!m_kGridView.ContainsKey(gridID))
            return;

		m_kGridView[gridID].ShowGrid(showgrid);
	}
}
