/*
 * Builds and maintains a rectangular cell grid on the ground for one placement area, made of three
 * child meshes under one root: the cell grid, overlays for occupied footprints, and an optional
 * highlighted band. The constructor creates the root, builds the grid and occupied meshes,
 * precomputes the arrow end points of each band from the given cell ranges, and then places and
 * rotates the root. Cells are numbered column by column: cell index equals x times the z count
 * plus z. That numbering is shared by the grid mesh, SetOccupied, GetGridPos, FindGridItemIndex
 * and IsGridValid. Each call to SetOccupied rebuilds the occupied mesh and rewrites the grid mesh
 * vertices so covered cells disappear from the grid.
 */
using System.Collections.Generic;
using UnityEngine;

internal class Grid
{
    /// <summary>
    /// Holds inclusive cell ranges for each band, plus the world point its arrow ends at. The first
    /// three bands are ranges along x and the last three are ranges along z. It is a struct stored
    /// in a field, so the assignments in _initBuzhenBuffConfig change the field itself.
    /// </summary>
    struct BuffAreaConfig
    {
        public int forwardStart;
        public int forwardEnd;
        public Vector3 forwardArrowEnd;

        public int middleStart;
        public int middleEnd;
        public Vector3 middleArrowEnd;

        public int guardStart;
        public int guardEnd;
        public Vector3 guardArrowEnd;

        public int leftWingStart;
        public int leftWingEnd;
        public Vector3 leftWingArrowEnd;

        public int centreStart;
        public int centreEnd;
        public Vector3 centreArrowEnd;

        public int rightWingStart;
        public int rightWingEnd;
        public Vector3 rightWingArrowEnd;
    }

    #region 成员变量
    /// <summary>
    /// Number of cells along z; it is the divisor used to split a cell index into its x and z
    /// parts.
    /// </summary>
    private int m_nZCount;
    private int m_nXCount;
    private float m_fXStart;
    private float m_fZStart;
    private float m_fxStep;
    private float m_fzStep;
    /// <summary>
    /// Rotation around Y in degrees, applied to the root and reused by GetGlobalGridPos, GetGridPos
    /// and FindGridItemIndex.
    /// </summary>
    private float m_fRot;
    private GameObject m_kGridRoot;
    private GameObject m_kGridObj;
    private Mesh m_kGridMesh;
    private Material m_kGridMtl;
    private Color m_kColor;
    private GameObject m_kOccupiedObj;
    private Mesh m_kOccupiedMesh;
    private Material m_kOccupiedMtl;

    private Color m_OccupiedColor = Color.yellow;
    /// <summary>
    /// Occupied footprints keyed by caller id; a repeated id updates the existing footprint rather
    /// than adding a second one.
    /// </summary>
    private Dictionary<int, OccupiedArea> m_kOccupied = new Dictionary<int, OccupiedArea>();
    /// <summary>
    /// Last position passed to SetGridPos, used to turn each call into a relative move.
    /// </summary>
    private Vector3 m_lastPos = Vector3.zero;

    private GameObject _buffAreaObj;
    private Mesh _buffAreaMesh;
    private Material _buffMtl;
    private Color _buffAreaColor = Color.white;
    /// <summary>
    /// Band type whose mesh was built last, so ShowBuffArea rebuilds the band mesh only when the
    /// type changes.
    /// </summary>
    private BUZHEN_BUFF_TYPE _curAreaType;

    private BuffAreaConfig _buzhenBuffConfig;
    private bool _useGridTex = true;
    #endregion

    /// <summary>
    /// Range pairs are inclusive cell indices and default to 0, which for the band mesh means a
    /// single row or column at index 0.
    /// </summary>
    public Grid(int index, int xCount, int zCount, float xStart, float zStart, float xStep, float zStep,float fRot, Color color,
        int forwardStart = 0,int forwardEnd = 0,
        int middleStart = 0, int middleEnd = 0,
        int guardStart = 0, int guardEnd = 0,
        int leftWingStart = 0, int leftWingEnd = 0,
        int centreStart = 0, int centreEnd = 0,
        int rightWingStart = 0, int rightWingEnd = 0,
        bool useGridTex = true)
    {
        m_nXCount = xCount;
        m_nZCount = zCount;
        m_fXStart = xStart;
        m_fZStart = zStart;
        m_fxStep = xStep;
        m_fzStep = zStep;
        m_kColor = color;
        m_fRot = fRot;
        _useGridTex = useGridTex;

        // Every object built below is parented to this root, so moving, scaling, rotating or
        // hiding the root affects all of them together.
        m_kGridRoot = new GameObject("GridRoot" + index);

        _buildGridObj();
        _buildOccupiedObj();
        // Arrow end points are computed from the stored start, step and rotation fields rather
        // than from the transform, so computing them before the root is placed gives the same
        // result.
        _initBuzhenBuffConfig(forwardStart, forwardEnd, middleStart, middleEnd, guardStart, guardEnd, leftWingStart, leftWingEnd, centreStart, centreEnd, rightWingStart, rightWingEnd);

        // The root sits at y 0.4; child meshes add their own small local height on top of this.
        m_kGridRoot.transform.position = new Vector3(xStart, 0.4f, zStart);
        m_kGridRoot.transform.rotation = Quaternion.Euler(0f, fRot, 0f);
    }

    /// <summary>
    /// Applies only to the grid and occupied materials; the band material keeps its own queue.
    /// </summary>
    public void SetGridMaterialRenderQueue(int renderQueue)
    {
        if (m_kGridMtl != null)
        {
            m_kGridMtl.renderQueue = renderQueue;
        }

        if (m_kOccupiedMtl != null)
        {
            m_kOccupiedMtl.renderQueue = renderQueue;
        }
    }

    /// <summary>
    /// Creates the grid child, then its mesh and material; if either comes back null the child is
    /// destroyed and the grid draws nothing.
    /// </summary>
    private void _buildGridObj()
    {
        m_kGridObj = UnityTools.AddChild(m_kGridRoot);
        m_kGridObj.name = "grid";

        _buildGridMesh(true);
        if (m_kGridMesh == null)
        {
            UnityEngine.Object.Destroy(m_kGridObj);
            return;
        }

        _buildGridMaterial();
        if (m_kGridMtl == null)
        {
            UnityEngine.Object.Destroy(m_kGridObj);
            return;
        }

        MeshFilter meshFilder = m_kGridObj.AddComponent<MeshFilter>();
        meshFilder.mesh = m_kGridMesh;

        MeshRenderer render = m_kGridObj.AddComponent<MeshRenderer>();

        render.material = m_kGridMtl;
    }

    /// <summary>
    /// The tiling texture is loaded only when the constructor asked for it; the colour and render
    /// queue 3010 are set in either case.
    /// </summary>
    private void _buildGridMaterial()
    {
        m_kGridMtl = new Material(VALSANEX.ResourceMgr.FindShader("SELRORIA/UI-Unlit"));
        if (true == _useGridTex)
        {
            Texture tTex = VALSANEX.ResourceMgr.SyncLoadTexture("Battlefield/Buzhen/shade_01_tex", false);
            if (tTex == null)
            {
                Debug.LogError(" Load Failed ! Battlefield/Buzhen/shade_01_tex");
            }
            tTex.wrapMode = TextureWrapMode.Repeat;
            m_kGridMtl.mainTexture = tTex;
        }
        m_kGridMtl.SetColor("_Color", m_kColor);
        m_kGridMtl.renderQueue = 3010;
    }

    /// <summary>
    /// With buildAll true a new mesh with positions, UVs and triangles is created; with false only
    /// positions are rewritten into the existing mesh, which is valid because the vertex count
    /// stays xCount times zCount times six.
    /// </summary>
    private void _buildGridMesh(bool buildAll = true)
    {
        // Six unshared vertices per cell, two triangles each; for example 4 by 6 cells gives 144
        // vertices.
        int vertex = m_nXCount * m_nZCount * 6;

        Vector3[] vertices = new Vector3[vertex];
        Vector2[] uvs = null;
        int[] trians = null;

        if (buildAll)
        {
            m_kGridMesh = new Mesh();
            uvs = new Vector2[vertex];
            trians = new int[vertex];
        }

        int v = 0;
        int uv = 0;
        int tr = 0;
        for (int i = 0; i < m_nXCount; i++)
        {
            float x = i * m_fxStep;
            for (int j = 0; j < m_nZCount; j++)
            {
                float z = j * m_fzStep;
                // Covered cells keep their six slots but collapse to the origin, which makes
                // zero-area triangles and keeps every later cell at the same vertex offset.
                if (IsOccupied(i, j))
                {
                    vertices[v++] = Vector3.zero;
                    vertices[v++] = Vector3.zero;
                    vertices[v++] = Vector3.zero;
                    vertices[v++] = Vector3.zero;
                    vertices[v++] = Vector3.zero;
                    vertices[v++] = Vector3.zero;
                }
                else
                {
                    // Corners go (x0,z0), (x0,z1), (x1,z1), then (x0,z0), (x1,z1), (x1,z0): two
                    // triangles sharing the diagonal from the low corner to the high corner.
                    vertices[v++] = new Vector3(x, 0f, z);
                    vertices[v++] = new Vector3(x, 0f, z + m_fzStep);
                    vertices[v++] = new Vector3(x + m_fxStep, 0f, z + m_fzStep);
                    vertices[v++] = new Vector3(x, 0f, z);
                    vertices[v++] = new Vector3(x + m_fxStep, 0f, z + m_fzStep);
                    vertices[v++] = new Vector3(x + m_fxStep, 0f, z);
                }

                // UVs and triangles depend only on cell order, not on occupancy, so they are
                // written only on a full build.
                if (buildAll)
                {
                    uvs[uv++] = new Vector2(1f, 0f);
                    uvs[uv++] = new Vector2(1f, 1f);
                    uvs[uv++] = new Vector2(0f, 1f);
                    uvs[uv++] = new Vector2(1f, 0f);
                    uvs[uv++] = new Vector2(0f, 1f);
                    uvs[uv++] = new Vector2(0f, 0f);

                    // Because no vertices are shared, each triangle index is simply its own
                    // position in the vertex array.
                    trians[tr] = tr;
                    tr++;
                    trians[tr] = tr;
                    tr++;
                    trians[tr] = tr;
                    tr++;
                    trians[tr] = tr;
                    tr++;

                    trians[tr] = tr;
                    tr++;
                    trians[tr] = tr;
                    tr++;
                }
            }
        }
        // On a partial build this assigns vertices to the mesh made by an earlier full build,
        // reusing its UVs and triangles.
        m_kGridMesh.vertices = vertices;

        if (buildAll)
        {
            m_kGridMesh.uv = uvs;
            m_kGridMesh.triangles = trians;
        }

        m_kGridMesh.RecalculateBounds();
    }

    private void _buildOccupiedObj()
    {
        m_kOccupiedObj = UnityTools.AddChild(m_kGridRoot);
        m_kOccupiedObj.name = "occupied";
        // Lifts the overlays 0.3 above the grid so they draw over the covered area.
        m_kOccupiedObj.transform.localPosition = new Vector3(0f, 0.3f, 0f);

        _buildOccupiedMesh(true);
        if (m_kOccupiedMesh == null)
        {
            UnityEngine.Object.Destroy(m_kOccupiedObj);
            return;
        }

        _buildOccupiedMaterial();
        if (m_kOccupiedMtl == null)
        {
            UnityEngine.Object.Destroy(m_kOccupiedObj);
            return;
        }

        MeshFilter meshFilder = m_kOccupiedObj.AddComponent<MeshFilter>();
        meshFilder.mesh = m_kOccupiedMesh;

        MeshRenderer render = m_kOccupiedObj.AddComponent<MeshRenderer>();

        render.material = m_kOccupiedMtl;
    }

    private void _buildOccupiedMaterial()
    {
        m_kOccupiedMtl = new Material(VALSANEX.ResourceMgr.FindShader("SELRORIA/UI-Unlit"));

        Texture tTex = VALSANEX.ResourceMgr.SyncLoadTexture("Battlefield/Buzhen/shade_tex", false);
        if (tTex == null)
        {
            Debug.LogError(" Load Failed ! Battlefield/Buzhen/shade_tex");
        }
        tTex.wrapMode = TextureWrapMode.Repeat;
        m_kOccupiedMtl.mainTexture = tTex;
        m_kOccupiedMtl.SetColor("_Color", m_OccupiedColor);
        m_kOccupiedMtl.renderQueue = 3010;
    }

    /// <summary>
    /// Emits one quad per footprint, six vertices each, using the same corner order as the grid
    /// cells. The vertex count follows the number of footprints, so only a full build may be used
    /// after a footprint is added.
    /// </summary>
    private void _buildOccupiedMesh(bool buildAll = true)
    {
        int vertex = m_kOccupied.Count * 6;
        Vector3[] vertices = new Vector3[vertex];
        Vector2[] uvs = null;
        int[] trians = null;

        if (buildAll)
        {
            m_kOccupiedMesh = new Mesh();
            uvs = new Vector2[vertex];
            trians = new int[vertex];
        }

        int v = 0;
        int uv = 0;
        int tr = 0;
        foreach (OccupiedArea area in m_kOccupied.Values)
        {
            // Quad corners run from cell (_x minus 1, _z minus 1) to (_x plus _xLength minus 1, _z
            // plus _zLength minus 1), matching the cells IsOccupied reports as covered.
            vertices[v++] = GetLocalGridPos(area._x - 1, area._z - 1);
            vertices[v++] = GetLocalGridPos(area._x - 1, area._z + area._zLength - 1);
            vertices[v++] = GetLocalGridPos(area._x + area._xLength - 1, area._z + area._zLength - 1);
            vertices[v++] = GetLocalGridPos(area._x - 1, area._z - 1);
            vertices[v++] = GetLocalGridPos(area._x + area._xLength - 1, area._z + area._zLength - 1);
            vertices[v++] = GetLocalGridPos(area._x + area._xLength - 1, area._z - 1);

            if (buildAll)
            {
                uvs[uv++] = new Vector2(0f, 0f);
                uvs[uv++] = new Vector2(1f, 0f);
                uvs[uv++] = new Vector2(1f, 1f);
                uvs[uv++] = new Vector2(0f, 0f);
                uvs[uv++] = new Vector2(1f, 1f);
                uvs[uv++] = new Vector2(0f, 1f);

                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;
            }
        }
        m_kOccupiedMesh.vertices = vertices;

        if (buildAll)
        {
            m_kOccupiedMesh.uv = uvs;
            m_kOccupiedMesh.triangles = trians;
        }

        m_kOccupiedMesh.RecalculateBounds();
    }

    /// <summary>
    /// Each arrow end is the middle of its band: x bands are centred on their columns at half the z
    /// count, and z bands on their rows at half the x count.
    /// </summary>
    private void _initBuzhenBuffConfig(int forwardStart, int forwardEnd,
        int middleStart, int middleEnd,
        int guardStart, int guardEnd,
        int leftWingStart, int leftWingEnd,
        int centreStart, int centreEnd,
        int rightWingStart, int rightWingEnd)
    {
        _buzhenBuffConfig.forwardStart = forwardStart;
        _buzhenBuffConfig.forwardEnd = forwardEnd;
        // Example: start 2 and end 4 give (2 + 4 + 1) / 2 = 3.5 cells, the centre of columns 2 to
        // 4. The point comes from GetGlobalGridPos, so it has y 0 and ignores later SetGridPos and
        // SetScale calls.
        _buzhenBuffConfig.forwardArrowEnd = GetGlobalGridPos((forwardStart + forwardEnd + 1) / 2f, m_nZCount / 2f);

        _buzhenBuffConfig.middleStart = middleStart;
        _buzhenBuffConfig.middleEnd = middleEnd;
        _buzhenBuffConfig.middleArrowEnd = GetGlobalGridPos((middleStart + middleEnd + 1) / 2f, m_nZCount / 2f);

        _buzhenBuffConfig.guardStart = guardStart;
        _buzhenBuffConfig.guardEnd = guardEnd;
        _buzhenBuffConfig.guardArrowEnd = GetGlobalGridPos((guardStart + guardEnd + 1) / 2f, m_nZCount / 2f);

        _buzhenBuffConfig.leftWingStart = leftWingStart;
        _buzhenBuffConfig.leftWingEnd = leftWingEnd;
        // Wing bands run along z, so the centre is taken on z while x stays at the grid middle.
        _buzhenBuffConfig.leftWingArrowEnd = GetGlobalGridPos(m_nXCount / 2f, (leftWingStart + leftWingEnd + 1) / 2f);

        _buzhenBuffConfig.centreStart = centreStart;
        _buzhenBuffConfig.centreEnd = centreEnd;
        _buzhenBuffConfig.centreArrowEnd = GetGlobalGridPos(m_nXCount / 2f, (centreStart + centreEnd + 1) / 2f);

        _buzhenBuffConfig.rightWingStart = rightWingStart;
        _buzhenBuffConfig.rightWingEnd = rightWingEnd;
        _buzhenBuffConfig.rightWingArrowEnd = GetGlobalGridPos(m_nXCount / 2f, (rightWingStart + rightWingEnd + 1) / 2f);
    }

    /// <summary>
    /// The area type is cast from an int; any value not listed returns Vector3.zero.
    /// </summary>
    public Vector3 GetBuzhenArrowEndPos(int type)
    {
        Vector3 arrowEndPos = Vector3.zero;
        switch ((BUZHEN_AREA_TYPE)type)
        {
            case BUZHEN_AREA_TYPE.BAT_X1:
                arrowEndPos = _buzhenBuffConfig.forwardArrowEnd;
                break;
            case BUZHEN_AREA_TYPE.BAT_X2:
                arrowEndPos = _buzhenBuffConfig.middleArrowEnd;
                break;
            case BUZHEN_AREA_TYPE.BAT_X3:
                arrowEndPos = _buzhenBuffConfig.guardArrowEnd;
                break;
            case BUZHEN_AREA_TYPE.BAT_Z1:
                arrowEndPos = _buzhenBuffConfig.leftWingArrowEnd;
                break;
            case BUZHEN_AREA_TYPE.BAT_Z2:
                arrowEndPos = _buzhenBuffConfig.centreArrowEnd;
                break;
            case BUZHEN_AREA_TYPE.BAT_Z3:
                arrowEndPos = _buzhenBuffConfig.rightWingArrowEnd;
                break;
        }
        return arrowEndPos;
    }

    public void SetBuffAreaColor(Color color)
    {
        _buffAreaColor = color;
        if (null != _buffMtl)
            _buffMtl.SetColor("_Color", color);
    }

    /// <summary>
    /// Passing false, or the none type, only hides the band object and keeps its mesh and material
    /// for the next show.
    /// </summary>
    public void ShowBuffArea(bool isActive, int type)
    {
        if(isActive)
        {
            BUZHEN_BUFF_TYPE buffType = (BUZHEN_BUFF_TYPE)type;
            if(buffType == BUZHEN_BUFF_TYPE.BBT_NONE)
            {
                if(null != _buffAreaObj)
                {
                    _buffAreaObj.SetActive(false);
                }
            }
            else
            {
                // The band object, mesh and material are created on first use and reused
                // afterwards; the object sits 0.2 above the grid root.
                if (_buffAreaObj == null)
                {
                    _buffAreaObj = UnityTools.AddChild(m_kGridRoot);
                    _buffAreaObj.name = "area";
                    if (_buffAreaObj == null)
                        return;

                    _buffAreaObj.transform.localPosition = new Vector3(0f, 0.2f, 0f);

                    _buffAreaMesh = new Mesh();

                    MeshFilter meshFilder = _buffAreaObj.AddComponent<MeshFilter>();
                    meshFilder.mesh = _buffAreaMesh;

                    _BuildBuffAreaMaterial();

                    MeshRenderer render = _buffAreaObj.AddComponent<MeshRenderer>();

                    render.material = _buffMtl;
                }
                _buffAreaObj.SetActive(true);


                // A type that matches no branch below is still recorded, and the mesh keeps
                // whatever was built before.
                if (_curAreaType != buffType)
                {
                    _curAreaType = buffType;
                    if(buffType == BUZHEN_BUFF_TYPE.BBT_FORWARD)
                    {
                        _BuildBuffAreaMesh(_buzhenBuffConfig.forwardStart, _buzhenBuffConfig.forwardEnd, 0, m_nZCount - 1);
                    }
                    else if(buffType == BUZHEN_BUFF_TYPE.BBT_MIDFIELD)
                    {
                        _BuildBuffAreaMesh(_buzhenBuffConfig.middleStart, _buzhenBuffConfig.middleEnd, 0, m_nZCount - 1);
                    }
                    else if(buffType == BUZHEN_BUFF_TYPE.BBT_GUARD)
                    {
                        _BuildBuffAreaMesh(_buzhenBuffConfig.guardStart, _buzhenBuffConfig.guardEnd, 0, m_nZCount - 1);
                    }
                    else if(buffType == BUZHEN_BUFF_TYPE.BBT_WING_FORWARD)
                    {
                        // This type highlights two full-width bands at once: the left wing rows
                        // and the right wing rows.
                        _BuildBuffAreaMesh(0, m_nXCount - 1, _buzhenBuffConfig.leftWingStart, _buzhenBuffConfig.leftWingEnd, 0, m_nXCount - 1, _buzhenBuffConfig.rightWingStart, _buzhenBuffConfig.rightWingEnd);
                    }
                }
            }
        }
        else
        {
            if (null != _buffAreaObj)
            {
                _buffAreaObj.SetActive(false);
            }
        }
    }

    private void _BuildBuffAreaMaterial()
    {
        _buffMtl = new Material(VALSANEX.ResourceMgr.FindShader("SELRORIA/UI-Unlit"));

        Texture tTex = VALSANEX.ResourceMgr.SyncLoadTexture("Battlefield/Buzhen/shade_tex", false);
        if (tTex == null)
        {
            Debug.LogError(" Load Failed ! Battlefield/Buzhen/shade_tex");
        }
        tTex.wrapMode = TextureWrapMode.Repeat;
        _buffMtl.mainTexture = tTex;
        _buffMtl.SetColor("_Color", _buffAreaColor);
    }

    /// <summary>
    /// Builds one or two rectangles of cells with inclusive bounds, using the same vertex order,
    /// UVs and triangle scheme as the grid mesh.
    /// </summary>
    private void _BuildBuffAreaMesh(int startX, int endX, int startZ, int endZ,int startX2 = 0, int endX2 = 0, int startZ2 = 0, int endZ2 = 0)
    {
        // Example: x 0 to 1 and z 0 to 4 give 2 times 5 cells, times 6, which is 60 vertices.
        int vertex = (endX - startX + 1) * (endZ - startZ + 1) * 6;
        bool useArea2 = false;
        // The second rectangle counts as present when any of its four bounds is non-zero, so an
        // all-zero second area is treated as absent.
        if(startX2 != 0 || endX2 != 0 || startZ2 != 0 || endZ2 != 0)
        {
            useArea2 = true;
            vertex += (endX2 - startX2 + 1) * (endZ2 - startZ2 + 1) * 6;
        }
        Vector3[] vertices = new Vector3[vertex];
        Vector2[] uvs = new Vector2[vertex];
        int[] trians = new int[vertex];

        int v = 0;
        int uv = 0;
        int tr = 0;

        for (int i = startX; i <= endX; i++)
        {
            float x = i * m_fxStep;
            for (int j = startZ; j <= endZ; j++)
            {
                float z = j * m_fzStep;
                vertices[v++] = new Vector3(x, 0f, z);
                vertices[v++] = new Vector3(x, 0f, z + m_fzStep);
                vertices[v++] = new Vector3(x + m_fxStep, 0f, z + m_fzStep);
                vertices[v++] = new Vector3(x, 0f, z);
                vertices[v++] = new Vector3(x + m_fxStep, 0f, z + m_fzStep);
                vertices[v++] = new Vector3(x + m_fxStep, 0f, z);

                uvs[uv++] = new Vector2(1f, 0f);
                uvs[uv++] = new Vector2(1f, 1f);
                uvs[uv++] = new Vector2(0f, 1f);
                uvs[uv++] = new Vector2(1f, 0f);
                uvs[uv++] = new Vector2(0f, 1f);
                uvs[uv++] = new Vector2(0f, 0f);

                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;

                trians[tr] = tr;
                tr++;
                trians[tr] = tr;
                tr++;
            }
        }
        if(useArea2)
        {
            for (int i = startX2; i <= endX2; i++)
            {
                float x = i * m_fxStep;
                for (int j = startZ2; j <= endZ2; j++)
                {
                    float z = j * m_fzStep;
                    vertices[v++] = new Vector3(x, 0f, z);
                    vertices[v++] = new Vector3(x, 0f, z + m_fzStep);
                    vertices[v++] = new Vector3(x + m_fxStep, 0f, z + m_fzStep);
                    vertices[v++] = new Vector3(x, 0f, z);
                    vertices[v++] = new Vector3(x + m_fxStep, 0f, z + m_fzStep);
                    vertices[v++] = new Vector3(x + m_fxStep, 0f, z);

                    uvs[uv++] = new Vector2(1f, 0f);
                    uvs[uv++] = new Vector2(1f, 1f);
                    uvs[uv++] = new Vector2(0f, 1f);
                    uvs[uv++] = new Vector2(1f, 0f);
                    uvs[uv++] = new Vector2(0f, 1f);
                    uvs[uv++] = new Vector2(0f, 0f);

                    trians[tr] = tr;
                    tr++;
                    trians[tr] = tr;
                    tr++;
                    trians[tr] = tr;
                    tr++;
                    trians[tr] = tr;
                    tr++;

                    trians[tr] = tr;
                    tr++;
                    trians[tr] = tr;
                    tr++;
                }
            }
        }

        // The vertex count can change between band types; clearing first drops the old triangles
        // so the new, possibly shorter vertex array can be assigned without stale indices.
        _buffAreaMesh.Clear();

        _buffAreaMesh.vertices = vertices;


        _buffAreaMesh.uv = uvs;
        _buffAreaMesh.triangles = trians;

        _buffAreaMesh.RecalculateBounds();
    }
    #region 公共接口类

    /// <summary>
    /// Footprint stored from SetOccupied: _x and _z are the split cell index, and the lengths are
    /// in cells.
    /// </summary>
    private class OccupiedArea
    {
        public int _x;
        public int _z;
        public int _xLength;
        public int _zLength;

        public OccupiedArea(int xPos, int zPos, int xLength, int zLength)
        {
            _x = xPos;
            _z = zPos;
            _xLength = xLength;
            _zLength = zLength;
        }
    }

    /// <summary>
    /// Scans every footprint. A footprint covers cells _x minus 1 up to, but not including, _x plus
    /// _xLength minus 1, and the same on z. Example: _x 3 with _xLength 2 covers columns 2 and 3.
    /// </summary>
    public bool IsOccupied(int x, int z)
    {
        foreach (OccupiedArea area in m_kOccupied.Values)
        {
            if (x >= area._x - 1 && x < area._x + area._xLength - 1
                && z >= area._z - 1 && z < area._z + area._zLength - 1)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// 设置格子root节点在世界坐标系中的位置
    /// </summary>
    public void SetGridPos(Vector3 newPos)
    {
        if(null != m_kGridRoot)
        {
            // Moves by the difference from the previous call, so the root ends at the constructor
            // position plus newPos; for example a start of (5, 0.4, 2) and newPos (1, 0, 0) give
            // (6, 0.4, 2).
            m_kGridRoot.transform.Translate(newPos - m_lastPos, Space.World);
        }
        m_lastPos = newPos;
    }

    public void ShowGrid(bool showState)
    {
        if(showState)
        {
            if (null != m_kGridRoot)
            {
                m_kGridRoot.SetActive(true);
            }
        }
        else
        if(null != m_kGridRoot)
        {
            m_kGridRoot.SetActive(false);
        }
    }

    public void SetOccupiedColor(Color color)
    {
        m_OccupiedColor = color;
        if(null != m_kOccupiedMtl)
        {
            m_kOccupiedMtl.SetColor("_Color", color);
        }
    }

    /// <summary>
    /// Adds or updates the footprint for id, then rewrites the grid vertices so the cells it covers
    /// are hidden.
    /// </summary>
    public void SetOccupied(int id, int gridIndex, int xLength, int zLength)
    {
        // Example with 5 cells along z: gridIndex 13 gives zpos 3 and xpos 2.
        int zpos = gridIndex % m_nZCount;
        int xpos = (gridIndex - zpos) / m_nZCount;

        // An existing id keeps the footprint count, so only the overlay vertices are rewritten.
        if (m_kOccupied.ContainsKey(id))
        {
            m_kOccupied[id]._x = xpos;
            m_kOccupied[id]._z = zpos;
            m_kOccupied[id]._xLength = xLength;
            m_kOccupied[id]._zLength = zLength;

            _buildOccupiedMesh(false);
        }
        else
        {
            // A new id changes the vertex count, so the old mesh is destroyed and a full one is
            // built and handed to the filter.
            m_kOccupied.Add(id, new OccupiedArea(xpos, zpos, xLength, zLength));

            if (m_kOccupiedMesh != null) UnityEngine.Object.Destroy(m_kOccupiedMesh);

            _buildOccupiedMesh(true);
            m_kOccupiedObj.GetComponent<MeshFilter>().mesh = m_kOccupiedMesh;
        }

        // Cells freed by a moved footprint reappear here as well, because every cell is tested
        // again.
        _buildGridMesh(false);
    }

    public void SetGridColor(Color color)
    {
        // The stored colour changes only when the material exists.
        if (m_kGridMtl)
        {
            m_kColor = color;
            m_kGridMtl.SetColor("_Color", color);
        }
    }

    /// <summary>
    /// Meshes and materials created with new are not freed when their objects are destroyed, so
    /// each is destroyed explicitly here.
    /// </summary>
    public void ReleaseResource()
    {
        if (m_kGridObj != null)
        {
            UnityEngine.Object.Destroy(m_kGridObj);
        }
        m_kGridObj = null;
        if (m_kGridMesh != null) UnityEngine.Object.Destroy(m_kGridMesh);
        m_kGridMesh = null;
        if (m_kGridMtl != null) UnityEngine.Object.Destroy(m_kGridMtl);
        m_kGridMtl = null;

        UnityEngine.Object.Destroy(m_kOccupiedObj);
        if (m_kOccupiedMesh != null) UnityEngine.Object.Destroy(m_kOccupiedMesh);
        m_kOccupiedMesh = null;
        if (m_kOccupiedMtl != null) UnityEngine.Object.Destroy(m_kOccupiedMtl);
        m_kOccupiedMtl = null;
        if (_buffAreaMesh != null) UnityEngine.Object.Destroy(_buffAreaMesh);
        _buffAreaMesh = null;
        if (_buffMtl != null) UnityEngine.Object.Destroy(_buffMtl);
        _buffMtl = null;

        // Destroying the root also removes its children, including the band object, which is not
        // destroyed on its own above.
        UnityEngine.Object.Destroy(m_kGridRoot);
        m_kGridRoot = null;
    }

    /// <summary>
    /// Scales all child meshes uniformly; positions computed by GetGlobalGridPos and GetGridPos do
    /// not include this scale.
    /// </summary>
    public void SetScale(float scale)
    {
        if (m_kGridRoot != null)
        {
            m_kGridRoot.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    /// <summary>
    /// Returns the low corner of a cell in the root's local space, which is the space the occupied
    /// mesh uses.
    /// </summary>
    public Vector3 GetLocalGridPos(int x, int z)
    {
        return (new Vector3(x * m_fxStep, 0f, z * m_fzStep));
    }

    /// <summary>
    /// Rotates the local corner by the grid angle and adds the start offset, giving a world XZ
    /// point at y 0; fractional cells are allowed.
    /// </summary>
    public Vector3 GetGlobalGridPos(float x, float z)
    {
        return (Quaternion.Euler(0f, m_fRot, 0f) * new Vector3(x * m_fxStep, 0f, z * m_fzStep) + new Vector3(m_fXStart, 0f, m_fZStart));
    }

    /// <summary>
    /// World low corner of the cell with this index, not the cell centre.
    /// </summary>
    public Vector3 GetGridPos(int index)
    {
        int zpos = index % m_nZCount;
        int xpos = (index - zpos) / m_nZCount;

        return (Quaternion.Euler(0f, m_fRot, 0f) * new Vector3(xpos * m_fxStep, 0f, zpos * m_fzStep) + new Vector3(m_fXStart, 0f, m_fZStart));
    }

    public int GetGridCount()
    {
        return m_nZCount * m_nXCount;
    }

    /// <summary>
    /// Maps a world point to a cell index. The offset from the start is rotated back by the grid
    /// angle, made positive and clamped inside the grid, then divided by the step.
    /// </summary>
    public int FindGridItemIndex(float x, float z)
    {
        // Absolute values below let this work when a step is negative and the grid extends the
        // other way.
        Vector3 ret = (Quaternion.Euler(0f, -m_fRot, 0f) * new Vector3(x - m_fXStart, 0f, z - m_fZStart));

        float xStep = Mathf.Abs(m_fxStep);
        float zStep = Mathf.Abs(m_fzStep);

        // Clamping 0.15 inside the edges keeps points outside the grid mapped to the nearest edge
        // cell.
        ret.x = Mathf.Clamp(Mathf.Abs(ret.x), 0.15f, xStep * m_nXCount - 0.15f);
        ret.z = Mathf.Clamp(Mathf.Abs(ret.z), 0.15f, zStep * m_nZCount - 0.15f);

        // The 0.1 shifts every cell boundary by 0.1 toward the low side. Example with step 1 and 4
        // cells: 2.95 becomes 3.05 and maps to column 3; 3.85 at the clamp limit also maps to
        // column 3.
        return (int)((ret.x + 0.1f) / xStep) * m_nZCount + (int)((ret.z + 0.1f) / zStep);
    }

    /// <summary>
    /// True when both the column and row differ by at most one, so diagonal cells and the cell
    /// itself count as neighbours.
    /// </summary>
    public bool IsNeighborGrid(int curIndex, int otherGridIndex)
    {
        int curZIndex = curIndex % m_nZCount;
        int curXIndex = curIndex / m_nZCount;

        int otherZIndex = otherGridIndex % m_nZCount;
        int otherXIndex = otherGridIndex / m_nZCount;

        int xStep = Mathf.Abs(curXIndex - otherXIndex);
        int zStep = Mathf.Abs(curZIndex - otherZIndex);

        if (xStep <= 1 && zStep <= 1)
            return true;

        return false;
    }

    /// <summary>
    /// Expects coordinates relative to the grid origin in unrotated grid space; no start offset or
    /// rotation is applied here.
    /// </summary>
    public bool IsOnGrid(float x, float z)
    {
        if (x >= 0 && x <= m_fxStep * m_nXCount && z >= 0 && z <= m_fzStep * m_nZCount)
            return true;

        return false;
    }

    /// <summary>
    /// Checks whether a 2 by 2 footprint placed at this index stays inside the grid.
    /// </summary>
    public bool IsGridValid(int index)
    {
        int zIndex = index % m_nZCount;
        int xIndex = (index - zIndex) / m_nZCount;

        return _IsPositionValid(xIndex, zIndex, 2, 2);
    }
    #endregion

    #region 私有函数
    /// <summary>
    /// Requires the index to be at least 1 and at most count minus (length minus 1). For a length
    /// of 2 this means 1 to count minus 1, so the covered cells, index minus 1 and index, both lie
    /// within 0 to count minus 1.
    /// </summary>
    private bool _IsPositionValid(int xIndex, int zIndex, int xLengh, int zLength)
    {
        int xpos = Mathf.Max(0, xLengh - 1);
        int zpos = Mathf.Max(0, zLength - 1);
        if (xIndex >= 1 && xIndex <= (m_nXCount - xpos)
            && zIndex >= 1 && zIndex <= (m_nZCount - zpos))
            return true;

        return false;
    }
    #endregion
}
