/*
 * Builds and drives a grid of flat quads whose individual cells can be switched between two
 * materials. The constructor creates both materials from the same unlit shader with different
 * textures and tints and optionally loads a companion object. It then creates xCount by zCount
 * quads under a new root and parks the root at UnityTools.S_INVALID_POS. Callers move the whole
 * grid with SetPos and set single cells with SetOccupied or SetUnOccupied, addressing them by (i,
 * j) with flat index i * zCount + j. Destroy releases the root, the companion object and both
 * materials.
 */
using UnityEngine;
using VALSANEX;
namespace TiledMap
{
    public class TiledGridView
    {
        private int m_nIndex;
        private Transform m_kGridRoot;
        private UnityEngine.GameObject m_kObj;
        /// <summary>
        /// Only set here to zero, so the companion object sits exactly at the grid root.
        /// </summary>
        private Vector3 m_kObjOffset = Vector3.zero;
        private Material m_occupiedMtl, m_unOccupiedMtl;
        private int m_nXCount = 0;
        private int m_nZCount = 0;
        private float m_fScale = 0;

        /// <summary>
        /// One renderer per cell at index i * zCount + j, matching the order in which the quads are
        /// parented.
        /// </summary>
        private Renderer[] m_kCachedRenderers;

        public TiledGridView(int index, string res, int xCount, int zCount, float scale, Color unOccupiedColor, Color occupiedColor)
        {
            m_nIndex = index;
            m_nXCount = xCount;
            m_nZCount = zCount;
            m_fScale = scale;

            if (m_occupiedMtl == null)
            {
                _BuildOccupiedMaterial(occupiedColor);
            }

            if (m_unOccupiedMtl == null)
            {
                _BuildUnOccupiedMaterial(unOccupiedColor);
            }

            if (res != null && res != string.Empty)
            {
                m_kObj =  ResourceMgr.SyncLoadResource(res, true, false);
                // The grid index is appended to the name, e.g. "_grid_2".
                m_kObj.name = m_kObj.name + "_grid_" + index;
            }

            GameObject gridGroup = new GameObject("TileSelGrids");

            m_kGridRoot = gridGroup.transform;
       
            m_kGridRoot.position = Vector3.zero;

            // Filled in the same i-major order used for child creation, so renderer and child
            // indices line up.
            m_kCachedRenderers = new Renderer[xCount * zCount];
            for (int i = 0; i < xCount; ++i )
            {
                for (int j = 0; j < zCount; ++j )
                {
                    GameObject go = VALSANEX.Geometries.Quad.CreateQuadObject(null);
                    go.transform.parent = m_kGridRoot;
                    // Cell (i, j) sits at (i, 0.5, j) * scale in root space; e.g. scale 2 puts
                    // cell (1, 2) at (2, 1, 4).
                    go.transform.localPosition = new Vector3(i, 0.5f, j) * scale;
                    go.transform.localScale = new Vector3(scale, 1, scale);
                    m_kCachedRenderers[i * zCount + j] = go.GetComponent<Renderer>();
                }
            }
            // The grid starts parked at the invalid position until a caller moves it.
            SetPos(UnityTools.S_INVALID_POS);
        }

        private void _BuildOccupiedMaterial(Color color)
        {
            m_occupiedMtl = new Material(ResourceMgr.FindShader("PPSG/UI-Unlit"));
            Texture mainTexture = ResourceMgr.SyncLoadTexture("Battlefield/Buzhen/shade_tex", false);
            if (mainTexture == null)
            {
                Debug.LogError(" Load Failed ! Battlefield/Buzhen/shade_tex");
            }
            // Repeat wrap is set only when the texture loaded; a failed load leaves the material
            // without a main texture.
            if (mainTexture != null) mainTexture.wrapMode = TextureWrapMode.Repeat;
            m_occupiedMtl.mainTexture =  mainTexture;
            m_occupiedMtl.SetColor("_Color",color);
            // Both materials use render queue 3010, which draws after Unity's default transparent
            // queue of 3000.
            m_occupiedMtl.renderQueue = 3010;
        }

        private void _BuildUnOccupiedMaterial(Color color)
        {
            m_unOccupiedMtl = new Material(ResourceMgr.FindShader("PPSG/UI-Unlit"));
            Texture mainTexture = ResourceMgr.SyncLoadTexture("Battlefield/Buzhen/shade_01_tex", false);
            if (mainTexture == null)
            {
                Debug.LogError(" Load Failed ! Battlefield/Buzhen/shade_01_tex");
            }
            if (mainTexture != null) mainTexture.wrapMode = TextureWrapMode.Repeat;
            m_unOccupiedMtl.mainTexture = mainTexture;
            m_unOccupiedMtl.SetColor("_Color",color);
            m_unOccupiedMtl.renderQueue = 3010;

        }

        public Vector3 GetGridPos(int i, int j)
        {
            // With zCount 4, cell (1, 2) is child 6; indices at or beyond the child count return
            // S_INVALID_POS.
            int _idx = i * m_nZCount + j;
            if (_idx < m_kGridRoot.childCount)
            {
                Transform childGo = m_kGridRoot.GetChild(_idx);
                return childGo.position;
            }
            else
            {
                return UnityTools.S_INVALID_POS;
            }
        }

        public void SetPos(UnityEngine.Vector3 pos)
        {
            m_kGridRoot.position = pos;
            if (m_kObj != null)
            {
                // The companion object follows the root, offset by m_kObjOffset.
                m_kObj.transform.position = pos + m_kObjOffset;
            }
        }

        public UnityEngine.Vector3 GetPos()
        {
            return m_kGridRoot.position;
        }

        public void SetOccupied(int i, int j)
        {
            int _idx = i * m_nZCount + j;
            // Assigning sharedMaterial swaps the reference without creating a per-renderer
            // material copy.
            if (_idx < m_kCachedRenderers.Length && m_kCachedRenderers[_idx] != null)
            {
                m_kCachedRenderers[_idx].sharedMaterial = m_occupiedMtl;
            }
        }

        public void SetUnOccupied(int i, int j)
        {
            int _idx = i * m_nZCount + j;
            // childCount equals the renderer array length, since every quad was parented to the
            // root.
            if (_idx < m_kGridRoot.childCount && m_kCachedRenderers[_idx] != null)
            {
                m_kCachedRenderers[_idx].sharedMaterial = m_unOccupiedMtl;

            }
        }

        public void Destroy()
        {
            if (m_kGridRoot != null)
            {
                // Destroying the root also removes every quad under it.
                GameObject.Destroy(m_kGridRoot.gameObject);
            }
            if (m_kObj != null)
            {
                GameObject.Destroy(m_kObj);
                m_kObj = null;
            }
            if (m_occupiedMtl != null)
            {
                // The materials were created by this class, so they are destroyed here along with
                // the objects.
                GameObject.Destroy(m_occupiedMtl);
                m_occupiedMtl = null;
            }
            if (m_unOccupiedMtl != null)
            {
                GameObject.Destroy(m_unOccupiedMtl);
                m_unOccupiedMtl = null;
            }
        }

        public int GetXCount()
        {
            return m_nXCount;
        }

        public int GetZCount()
        {
            return m_nZCount;
        }
    }

}
