/*
 * Draws up to 50 flat ground shadows as quads in one shared mesh, so they all render through a
 * single renderer. Start builds fixed vertex, UV and triangle arrays with four vertices and two
 * triangles per slot. Callers claim a slot with ApplyShadow, move it with UpdateShadowPosition and
 * free it with ReleaseShadow or ReleaseAll. Each of these edits only the arrays and sets
 * m_bNeedUpdate, and LateUpdate then uploads everything to the mesh at most once per frame.
 */
using UnityEngine;

public class ShadowPool : MonoBehaviour
{
    /// <summary>
    /// Chooses how ResetUV maps UVs, and whether Start creates and assigns the single-texture
    /// material.
    /// </summary>
    public ShadowPool.ShadowMaterial m_eMtlType;
    private const int SHADOW_COUNT = 50;
    private const int UV_PER_SHADOW = 4;
    private const int VERTICE_PER_SHADOW = 4;
    private const int TRIANGLE_PER_SHADOW = 2;
    private const int VERTICE_PER_TRIANGLE = 3;
    /// <summary>
    /// Number of shadow images laid side by side horizontally in an atlas, so each image spans a
    /// quarter of the U range.
    /// </summary>
    private const float COUNT_PER_TEXTURE = 4.0f;
    public const float SHADOW_RADIUS = 0.7f;
    public int INVALID_SHADOW_ID = -1;
    static public float SHADOW_POSITION_Y = 0.01f;
    public enum ShadowMaterial
    {
        SM_TEXTURE,
        SM_ATLAS
    }

    public enum SHADOWTYPE
    {
        ST_ATTACH_FEET,
        ST_ATTACH_GROUND_ZERO
    }

    /// <summary>
    /// One flag per slot. Public methods ignore slots that are not flagged, and ApplyShadow hands
    /// out the lowest unflagged index.
    /// </summary>
    private bool[] m_bShadowUsed;
    private int m_ShadowUsegeCount;
    /// <summary>
    /// Slot n owns vertices 4n to 4n+3. A freed slot has all four set to the origin, so its
    /// triangles collapse to nothing.
    /// </summary>
    private Vector3[] m_vertices;
    private Vector2[] m_UVTemp;
    private int[] m_triangles;
    /// <summary>
    /// Dirty flag: any number of edits within a frame cost a single mesh upload in LateUpdate.
    /// </summary>
    private bool m_bNeedUpdate = true;
    private Mesh m_mesh;
    private Material m_textureShadowMtl;
    private Material m_atlasShadowMtl;

    void Start()
    {
        // Puts the object at the origin so the vertex positions written by the update methods are
        // world coordinates.
        gameObject.transform.position = Vector3.zero;

        gameObject.AddComponent<MeshFilter>();
        gameObject.AddComponent<MeshRenderer>();

        m_bShadowUsed = new bool[SHADOW_COUNT];
        for (int nIndex = 0; nIndex < SHADOW_COUNT; ++nIndex)
        {
            m_bShadowUsed[nIndex] = false;
        }

        m_ShadowUsegeCount = 0;

        MeshFilter filter = gameObject.GetComponent<MeshFilter>();
        m_mesh = filter.mesh;

        m_vertices = new Vector3[SHADOW_COUNT * VERTICE_PER_SHADOW];
        m_UVTemp = new Vector2[SHADOW_COUNT * UV_PER_SHADOW];

        for (int nIndex = 0; nIndex < SHADOW_COUNT; ++nIndex)
        {
            {
                // The default UVs map the whole texture onto each quad, with U following x and V
                // following z in the corner order the update methods use.
                m_UVTemp[GetUVIndexByShadowIndex(nIndex)].Set(0, 0);
                m_UVTemp[GetUVIndexByShadowIndex(nIndex) + 1].Set(0, 1);
                m_UVTemp[GetUVIndexByShadowIndex(nIndex) + 2].Set(1, 1);
                m_UVTemp[GetUVIndexByShadowIndex(nIndex) + 3].Set(1, 0);
            }
        }

        m_triangles = new int[SHADOW_COUNT * TRIANGLE_PER_SHADOW * VERTICE_PER_TRIANGLE];

        for (int nIndex = 0; nIndex < SHADOW_COUNT; ++nIndex)
        {
            int nArrayIndex = GetTriagleArrayIndexByShadowIndex(nIndex);
            int nDummyIndex = GetVerticeIndexByShadowIndex(nIndex);

            // Splits each quad into triangles (0,1,2) and (0,2,3). With the corners ordered from
            // -x-z through -x+z and +x+z to +x-z, this winds clockwise when seen from above, which
            // Unity treats as the front face. For example, slot 3 fills triangle entries 18 to 23
            // with vertices 12 to 15.
            m_triangles[nArrayIndex] = nDummyIndex;
            m_triangles[nArrayIndex + 1] = nDummyIndex + 1;
            m_triangles[nArrayIndex + 2] = nDummyIndex + 2;

            m_triangles[nArrayIndex + 3] = nDummyIndex;
            m_triangles[nArrayIndex + 4] = nDummyIndex + 2;
            m_triangles[nArrayIndex + 5] = nDummyIndex + 3;
        }

        if (m_eMtlType == ShadowMaterial.SM_TEXTURE)
        {
            m_textureShadowMtl = new Material(VALSANEX.ResourceMgr.FindShader("Unlit/Transparent"));

            m_textureShadowMtl.mainTexture = (Texture)VALSANEX.ResourceMgr.SyncLoadTexture("UI/Texture/Bg/Bg_FakeShadow", false);

            Renderer render = gameObject.GetComponent<Renderer>();

            render.material = m_textureShadowMtl;//材质
        }

        m_bNeedUpdate = true;
        // This runs after all arrays exist, because it uploads them immediately.
        SingleCalcBound();// 设置boundbox，防止这个object被view culling 掉
    }

    void LateUpdate()
    {
        if (m_bNeedUpdate)
        {
            UpdateAllDataToMesh();
            m_bNeedUpdate = false;
            m_mesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// Writes the corners of a box 400 wide and 200 tall into the vertices of the first two slots
    /// and lets the mesh compute bounds from them. It then zeroes those vertices again so no shadow
    /// is drawn there. The next LateUpdate uploads the arrays again and recalculates bounds from
    /// the vertices in place at that time.
    /// </summary>
    private void SingleCalcBound() 
    {
        m_vertices[0].Set(200, 0, 200);
        m_vertices[1].Set(200, 0, -200);
        m_vertices[2].Set(-200, 0, 200);
        m_vertices[3].Set(-200, 0, -200);
        m_vertices[4].Set(200, 200, 200);
        m_vertices[5].Set(200, 200, -200);
        m_vertices[6].Set(-200, 200, 200);
        m_vertices[7].Set(-200, 200, -200);

        UpdateAllDataToMesh();
        m_mesh.RecalculateBounds();

        for (int nIndex = 0; nIndex < 8; ++nIndex)
        {
            m_vertices[nIndex] = Vector3.zero;
        }
        UpdateAllDataToMesh();
        m_bNeedUpdate = true;
    }

    /// <summary>
    /// The three arrays always have matching fixed sizes (200 vertices and UVs, 300 indices), so
    /// every triangle index stays in range whichever order they are assigned in.
    /// </summary>
    private void UpdateAllDataToMesh()
    {
        m_mesh.vertices = m_vertices;
        m_mesh.uv = m_UVTemp;
        m_mesh.triangles = m_triangles;
    }

    //DataSync
    public void ResetUV(int miliIndex, int shadowIndex)
    {
        // miliIndex is compared with a float, so only 0 to 3 pass. When it fails, the slot keeps
        // whatever UVs it had.
        if (miliIndex < 0 || miliIndex >= COUNT_PER_TEXTURE)
        {
            return;
        }

        if (shadowIndex < 0 || shadowIndex >= SHADOW_COUNT)
        {
            return;
        }

        if (m_eMtlType == ShadowMaterial.SM_ATLAS)
        {
            // Selects the atlas column. For example, miliIndex 2 gives U from 2/4 = 0.5 to 3/4 =
            // 0.75, with V still covering the full height.
            m_UVTemp[GetUVIndexByShadowIndex(shadowIndex)].Set(miliIndex / COUNT_PER_TEXTURE, 0);
            m_UVTemp[GetUVIndexByShadowIndex(shadowIndex) + 1].Set(miliIndex / COUNT_PER_TEXTURE, 1);
            m_UVTemp[GetUVIndexByShadowIndex(shadowIndex) + 2].Set((miliIndex + 1) / COUNT_PER_TEXTURE, 1);
            m_UVTemp[GetUVIndexByShadowIndex(shadowIndex) + 3].Set((miliIndex + 1) / COUNT_PER_TEXTURE, 0);
        }
        else if (m_eMtlType == ShadowMaterial.SM_TEXTURE)
        {
            m_UVTemp[GetUVIndexByShadowIndex(shadowIndex)].Set(0, 0);
            m_UVTemp[GetUVIndexByShadowIndex(shadowIndex) + 1].Set(0, 1);
            m_UVTemp[GetUVIndexByShadowIndex(shadowIndex) + 2].Set(1, 1);
            m_UVTemp[GetUVIndexByShadowIndex(shadowIndex) + 3].Set(1, 0);
        }
        m_bNeedUpdate = true;
    }

    /// <summary>
    /// Claims the first free slot and returns its index, or -1 when all 50 are in use.
    /// </summary>
    public int ApplyShadow(int miliIndex)
    {
        for (int nIndex = 0; nIndex < SHADOW_COUNT; ++nIndex)
        {
            if (!m_bShadowUsed[nIndex])
            {
                //find 
                m_bShadowUsed[nIndex] = true;
                ++m_ShadowUsegeCount;
                // The slot is marked used first, so it stays claimed even if ResetUV rejects
                // miliIndex.
                ResetUV(miliIndex, nIndex);
                return nIndex;
            }
        }

        return -1;
    }

    public void UpdateShadowPosition(int nShadowID, Vector3 vShadowPosition, SHADOWTYPE eType, float radius = SHADOW_RADIUS)
    {
        if (nShadowID < 0 || nShadowID >= SHADOW_COUNT)
        {
            return;
        }

        if (!m_bShadowUsed[nShadowID])
        {
            return;
        }

        float fPositionY = 0f;
        // Feet mode lifts the quad 0.01 above the given height. Otherwise it sits at the shared
        // SHADOW_POSITION_Y.
        if (eType == SHADOWTYPE.ST_ATTACH_FEET)
        {
            fPositionY = vShadowPosition.y + 0.01f;
        }
        else
        {
            fPositionY = SHADOW_POSITION_Y;
        }

        // Builds a square 2×radius wide around the point. For example, (5, y, 3) with radius 0.7
        // spans x 4.3 to 5.7 and z 2.3 to 3.7.
        m_vertices[GetVerticeIndexByShadowIndex(nShadowID)].Set(vShadowPosition.x - radius, fPositionY, vShadowPosition.z - radius);
        m_vertices[GetVerticeIndexByShadowIndex(nShadowID) + 1].Set(vShadowPosition.x - radius, fPositionY, vShadowPosition.z + radius);
        m_vertices[GetVerticeIndexByShadowIndex(nShadowID) + 2].Set(vShadowPosition.x + radius, fPositionY, vShadowPosition.z + radius);
        m_vertices[GetVerticeIndexByShadowIndex(nShadowID) + 3].Set(vShadowPosition.x + radius, fPositionY, vShadowPosition.z - radius);
        m_bNeedUpdate = true;
    }

    /// <summary>
    /// Takes the four corners directly, written in the order ld, lu, ru, rd to match the triangle
    /// winding. In feet mode only ld.y sets the height for the whole quad.
    /// </summary>
    public void UpdateShadowPosition(int nShadowID, Vector3 ld, Vector3 rd, Vector3 ru, Vector3 lu, SHADOWTYPE eType)
    {
        if (nShadowID < 0 || nShadowID >= SHADOW_COUNT)
        {
            return;
        }

        if (!m_bShadowUsed[nShadowID])
        {
            return;
        }

        float fPositionY = 0f;
        if (eType == SHADOWTYPE.ST_ATTACH_FEET)
        {
            fPositionY = ld.y + 0.01f;
        }
        else
        {
            fPositionY = SHADOW_POSITION_Y;
        }

        m_vertices[GetVerticeIndexByShadowIndex(nShadowID)].Set(ld.x, fPositionY, ld.z);
        m_vertices[GetVerticeIndexByShadowIndex(nShadowID) + 1].Set(lu.x, fPositionY, lu.z);
        m_vertices[GetVerticeIndexByShadowIndex(nShadowID) + 2].Set(ru.x, fPositionY, ru.z);
        m_vertices[GetVerticeIndexByShadowIndex(nShadowID) + 3].Set(rd.x, fPositionY, rd.z);

        m_bNeedUpdate = true;
    }

    /// <summary>
    /// Walking every index is enough, because ReleaseShadow skips slots that are already free.
    /// </summary>
    public void ReleaseAll()
    {
        for (int nIndex = 0; nIndex < SHADOW_COUNT; ++nIndex)
        {
            ReleaseShadow(nIndex);
        }
    }

    public void ReleaseShadow(int nShadowID)
    {
        if (nShadowID < 0 || nShadowID >= SHADOW_COUNT)
        {
            return;
        }
        if (!m_bShadowUsed[nShadowID])
        {
            return;
        }
        // Collapsing the vertices to the origin hides the quad without touching the triangle
        // array.
        for (int nIndex = 0; nIndex < VERTICE_PER_SHADOW; ++nIndex)
        {
            m_vertices[GetVerticeIndexByShadowIndex(nShadowID) + nIndex].Set(0, 0, 0);
        }
        m_bShadowUsed[nShadowID] = false;
        // The counter drops only after the used check, so it keeps matching the number of flagged
        // slots.
        --m_ShadowUsegeCount;
        m_bNeedUpdate = true;
    }

    /// <summary>
    /// For example, shadow 3 starts at vertex 12. The UV helper uses the same spacing, so vertices
    /// and UVs line up per slot.
    /// </summary>
    int GetVerticeIndexByShadowIndex(int nShadowIndex)
    {
        return nShadowIndex * VERTICE_PER_SHADOW;
    }

    int GetTriagleArrayIndexByShadowIndex(int nShadowIndex)
    {
        return nShadowIndex * TRIANGLE_PER_SHADOW * VERTICE_PER_TRIANGLE;
    }

    int GetUVIndexByShadowIndex(int nShadowIndex)
    {
        return nShadowIndex * UV_PER_SHADOW;
    }

    private void PrintShadowCount()
    {
    }
}
