/*
 * Runs a singleton that streams a tiled map around the main camera. Start creates the resource
 * pool, LoadTileScene builds four chunks reused in a repeating 2x2 pattern, and each Update then
 * computes the ground area the camera sees and moves the chunks to cover it. When the focal point
 * has moved over one unit or a refresh is pending, it loads what the new frustum sees and unloads
 * what the previous one saw. User props sit in 2-unit tiles and load per tile around the view. The
 * class also answers occupancy queries and owns grid overlays and boundary lines, released by
 * Finish.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using LuaInterface;
using VALSANEX;
using GameCore;
namespace TiledMap
{
    public class TiledManager : Singleton<TiledManager>
    {
        private TiledPool m_kTiledPool;
        /// <summary>
        /// Four chunks indexed by x parity times two plus z parity of an 80-unit cell; null until
        /// LoadTileScene and again after Finish.
        /// </summary>
        private TiledChunk[] m_kChunks;

        private TiledUserPropsGroup m_kTiledUserPropsGroup = new TiledUserPropsGroup();

        /// <summary>
        /// Counts the Updates that pass the early checks; handed to chunk and prop loading calls.
        /// </summary>
        private int m_nFrameCounter = 0;

        private bool m_bInitial = false;

        /// <summary>
        /// Frustum of the last reload; the next reload culls chunks against it with the unload flag
        /// set. Null means no unload pass yet.
        /// </summary>
        private UnityEngine.Plane[] m_lastFrustum = null;
        /// <summary>
        /// Forces the next UpdateCamera to reload even if the camera has not moved; set by Refresh
        /// and by prop changes.
        /// </summary>
        private bool m_bRefreshAll = false;

        /// <summary>
        /// Starts far away so the first UpdateCamera after start or clear normally passes the
        /// one-unit threshold and triggers a load.
        /// </summary>
        private Vector3 m_curFocalPosition = new Vector3(1000.0f, 1000.0f, 1000.0f);

        private Bounds m_bound;

        /// <summary>
        /// Copy of m_bound taken only when a reload happens; it drives unloading of previous props
        /// and IsUserPropVisible.
        /// </summary>
        private Bounds m_lastBound;

        private Dictionary<int, TiledGridView> m_kGridViews = new Dictionary<int, TiledGridView>();
        private Dictionary<int, LineRenderer> m_kBoundaries = new Dictionary<int, LineRenderer>();

        public static bool s_bHasLuaCallBack = true;

        /// <summary>
        /// Tiles are 2 units wide, and flooring keeps negative positions in the right tile: x =
        /// -0.5 gives -1, x = 3.9 gives 1.
        /// </summary>
        public static void PostionToTileIndex(float x, float z, out int xIndex, out int zIndex)
        {
            xIndex = Mathf.FloorToInt(x / 2.0f);
            zIndex = Mathf.FloorToInt(z / 2.0f);
            return;
        }

        /// <summary>
        /// Creates a fresh pool but leaves m_bInitial false, so Update does nothing until
        /// LoadTileScene.
        /// </summary>
        public void Start(bool hasLuaCallback = true)
        {
            m_bInitial = false;
            s_bHasLuaCallBack = hasLuaCallback;
            m_kTiledPool = new TiledPool();
        }

        public void Refresh()
        {
            m_bRefreshAll = true;
        }

        public void Finish()
        {
            ClearCurrent();
        }

        public void AddUserPropResMap(int resID, string resPath)
        {
            if (m_kTiledPool != null)
            {
                m_kTiledPool.AddUserPropResMap(resID, resPath);
            }
        }

        public void AddPicBoardResMap(int resID, string resPath, float fHight, string strBgBoardTex, Vector3 kBGPos, Vector3 kScale, Vector3 kBGScale)
        {
            if (m_kTiledPool != null)
            {
                m_kTiledPool.AddPicBoardResMap(resID, resPath, fHight, strBgBoardTex, kBGPos, kScale, kBGScale);
            }
        }

        public void ClearUserPropResource()
        {
            if (m_kTiledPool != null)
            {
                m_kTiledPool.ClearUserPropResMap();
            }
        }

        /// <summary>
        /// Four chunks are built whatever the file count; missing files are filled by the last one,
        /// so with two files chunks 2 and 3 both load the second.
        /// </summary>
        public void LoadTileScene(string[] strTileFile)
        {
            m_kChunks = new TiledChunk[4];
            for(int index = 0; index < 4; ++index)
            {
                TiledChunk kChunk = new TiledChunk();
                kChunk.LoadChunk(index, strTileFile[Mathf.Min(index, strTileFile.Length - 1)], m_kTiledPool, m_kTiledUserPropsGroup);
                m_kChunks[index] = kChunk;
            }

            m_bInitial = true;
            
        }

        public GameObject GetUserPropObj(ulong id)
        {
            return m_kTiledUserPropsGroup.GetUserPropObj(id);
        }

        public Vector3 GetUserPropObjPosition(ulong id)
        {
            return m_kTiledUserPropsGroup.GetUserPropObjPosition(id);
        }

        /// <summary>
        /// Runs only after a scene was loaded. Resets the frame counter, focal point and last
        /// frustum so the next scene starts with a full load and no stale unload pass, destroys
        /// every grid view and each boundary's material copy and object, then asks Unity to unload
        /// unused assets and forces a garbage collection.
        /// </summary>
        private void ClearCurrent()
        {
            if (!m_bInitial)
            {
                return;
            }

            m_bInitial = false;
            if(m_kTiledPool != null)
            {
                m_kTiledPool.ClearPool();
            }

            m_kTiledUserPropsGroup.ClearProps();
            m_nFrameCounter = 0;
            m_curFocalPosition = new Vector3(1000.0f, 1000.0f, 1000.0f);
            m_lastFrustum = null;

            for (int index = 0, max = m_kChunks.Length; index < max; ++index)
            {
                if(m_kChunks[index] != null)
                {
                    m_kChunks[index].UnLoadChunk();
                }
            }

            m_kChunks = null;

            foreach (TiledGridView kGridView in m_kGridViews.Values)
            {
                kGridView.Destroy();
            }
            m_kGridViews.Clear();
            foreach (LineRenderer boundLine in m_kBoundaries.Values)
            {
                if (boundLine != null)
                {
                    GameObject.Destroy(boundLine.material);
                    GameObject.Destroy(boundLine.gameObject);
                }
            }
            m_kBoundaries.Clear();

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// m_bound must be computed before UpdateChunks and UpdateCamera, which both read it.
        /// </summary>
        public void Update()
        {
            if (!m_bInitial)
            {
                return;
            }

            if(Camera.main == null)
            {
                return;
            }

            m_nFrameCounter++;

            m_bound = UnityTools.CalFrustumIntersectPlaneBox(Camera.main, 0.0f);
            
            UpdateChunks();

            UpdateCamera();


        }

        void LoadCurrentUserProps()
        {
            // Converts the seen area to 2-unit tile indices widened by one tile on each side:
            // min.x = -3 and max.x = 5 give floor(-1.5) - 1 = -3 and floor(2.5) + 1 = 3, so tiles
            // -3 to 3.
            int minXIndex = Mathf.FloorToInt(m_bound.min.x / 2.0f) - 1;
            int maxXIndex = Mathf.FloorToInt(m_bound.max.x / 2.0f) + 1;

            int minZIndex = Mathf.FloorToInt(m_bound.min.z / 2.0f) - 1;
            int maxZIndex = Mathf.FloorToInt(m_bound.max.z / 2.0f) + 1;

            for (int x = minXIndex; x <= maxXIndex; ++x)
            {
                for (int z = minZIndex; z <= maxZIndex; ++z)
                {
                    m_kTiledUserPropsGroup.LoadUserProps(TileUserProps.GetUserPropTileIndex(x, z), m_kTiledPool, m_nFrameCounter);
                }
            }
        }

        /// <summary>
        /// Same tile range rule as LoadCurrentUserProps, applied to m_lastBound, the area from the
        /// previous reload.
        /// </summary>
        void UnLoadPrevUserProps()
        {
            int minXIndex = Mathf.FloorToInt(m_lastBound.min.x / 2.0f) - 1;
            int maxXIndex = Mathf.FloorToInt(m_lastBound.max.x / 2.0f) + 1;

            int minZIndex = Mathf.FloorToInt(m_lastBound.min.z / 2.0f) - 1;
            int maxZIndex = Mathf.FloorToInt(m_lastBound.max.z / 2.0f) + 1;

            for (int x = minXIndex; x <= maxXIndex; ++x)
            {
                for (int z = minZIndex; z <= maxZIndex; ++z)
                {
                    m_kTiledUserPropsGroup.UnLoadUserProps(TileUserProps.GetUserPropTileIndex(x, z), m_kTiledPool, m_nFrameCounter);
                }
            }
        }

        /// <summary>
        /// Each 80-unit cell in view takes one of the four chunks by parity and moves it there:
        /// cell (3, -2) picks index 1 * 2 + 0 = 2, placed at (240, 0, -160). Abs makes -1 and 1
        /// both odd, so negative cells keep the checkerboard.
        /// </summary>
        void UpdateChunks()
        {
            const float CHUNK_RANGE = 80.0f;

            int minXIndex = Mathf.FloorToInt(m_bound.min.x / CHUNK_RANGE);
            int maxXIndex = Mathf.FloorToInt(m_bound.max.x / CHUNK_RANGE);

            int minZIndex = Mathf.FloorToInt(m_bound.min.z / CHUNK_RANGE);
            int maxZIndex = Mathf.FloorToInt(m_bound.max.z / CHUNK_RANGE);

            for(int x = minXIndex; x <= maxXIndex; ++x)
            {
                for(int z = minZIndex; z <= maxZIndex; ++z)
                {
                    m_kChunks[(Mathf.Abs(x) % 2) * 2 + Mathf.Abs(z) % 2].SetPosition(new Vector3(CHUNK_RANGE * x, 0.0f, CHUNK_RANGE * z));
                }
            }
        }

        /// <summary>
        /// A prop already stored at the same tile under the same ID is left alone with no refresh.
        /// Otherwise any earlier placement with this ID is removed before the new one is added, and
        /// a refresh is requested for the next Update. Every path returns true.
        /// </summary>
        public bool AddUserProps(TiledUserPropData propData)
        {
            ulong id = TileUserProps.GetUserPropTileIndex(propData.m_xIndex, propData.m_zIndex);
            if(m_kTiledUserPropsGroup.IsTheSameProp(propData.m_nID, id))
            {
                return true;
            }
            if (m_kTiledUserPropsGroup.RemoveUserProps(propData.m_nID, true))
            {
            }
            m_kTiledUserPropsGroup.AddUserProps(propData);

            m_bRefreshAll = true;
            return true;
        }

        /// <summary>
        /// Unknown IDs return early, so no refresh is requested.
        /// </summary>
        public void RemoveUserProps(ulong id)
        {
            TileUserProps kUserProp = m_kTiledUserPropsGroup.GetUserProp(id);
            if(kUserProp == null)
            {
                return;
            }

            if (m_kTiledUserPropsGroup.RemoveUserProps(id, true))
            {
            }

            m_bRefreshAll = true;
        }

        public bool IsAreaOccupiedByUserProp(int minX, int minZ, eTiledItemSize itmSize, ulong id = 0)
        {

            if (m_kTiledUserPropsGroup.HasOverlapProps(minX, minZ, itmSize, id))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests the prop's tile against the last reload's area padded by one tile, the same range
        /// LoadCurrentUserProps covered then. Unknown IDs count as not visible.
        /// </summary>
        public bool IsUserPropVisible(ulong id)
        {
            TileUserProps kUserProp = m_kTiledUserPropsGroup.GetUserProp(id);
            if(kUserProp == null)
            {
                return false;
            }

            int outXIndex, outZIndex;
            kUserProp.GetIndex(out outXIndex, out outZIndex);

            int minXIndex = Mathf.FloorToInt(m_lastBound.min.x / 2.0f) - 1;
            int maxXIndex = Mathf.FloorToInt(m_lastBound.max.x / 2.0f) + 1;

            int minZIndex = Mathf.FloorToInt(m_lastBound.min.z / 2.0f) - 1;
            int maxZIndex = Mathf.FloorToInt(m_lastBound.max.z / 2.0f) + 1;

            return outXIndex >= minXIndex && outXIndex <= maxXIndex && outZIndex >= minZIndex && outZIndex <= maxZIndex;
        }

        /// <summary>
        /// minX and minZ are 2-unit tile indices.
        /// </summary>
        public bool IsAreaOccupied(int minX, int minZ, eTiledItemSize itmSize, ulong id = 0)
        {
            return IsPositionOccupied(id, minX, minZ, itmSize);
        }

        /// <summary>
        /// Each chunk spans 40 tiles, which is 80 units. For x = -5, xCi = floor(-0.125) = -1, the
        /// inner index is -5 + 40 = 35 and the chunk parity is 1. The chunk is asked only about
        /// that single inner tile, while the user-prop check gets the full size and id.
        /// </summary>
        bool IsPositionOccupied(ulong id, int x, int z, eTiledItemSize itmSize)
        {
            int xCi = Mathf.FloorToInt(x / 40.0f);
            int zCi = Mathf.FloorToInt(z / 40.0f);
            int iInnerX = x - xCi * 40;
            int iInnerZ = z - zCi * 40;

            xCi = Mathf.Abs(xCi) % 2;
            zCi = Mathf.Abs(zCi) % 2;

            if (m_kChunks[xCi * 2 + zCi].IsOccupied(iInnerX, iInnerZ))
            {
                return true;
            }

            if (m_kTiledUserPropsGroup.HasOverlapProps(x, z, itmSize, id))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// halfTiledUnitZ is half the seen depth in tiles plus two: a depth of 30 units gives
        /// ceil(7.5) + 2 = 10. Props in view load and visible chunks cull against the current
        /// frustum first; then, if allowed and a previous frustum exists, every chunk culls against
        /// the old frustum with the unload flag and the previous area's props unload. The current
        /// frustum is kept for the next unload pass.
        /// </summary>
        void _LoadSceneAroundPosition(Vector3 position, Vector3 oldPosition, bool unloadOldResources = true, bool onlyUserProp = false)
        {
            Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
            int halfTiledUnitZ = Mathf.CeilToInt(m_bound.size.z * 0.5f / 2.0f) + 2;

            LoadCurrentUserProps();
            for (int i = 0; i < m_kChunks.Length; ++i)
            {
                if (!m_kChunks[i].IsVisible())
                {
                    continue;
                }
                m_kChunks[i].Cull(frustumPlanes, position, false, onlyUserProp, m_nFrameCounter, halfTiledUnitZ);
            }

            if (unloadOldResources && (m_lastFrustum != null))
            {

                for (int iChunk = 0; iChunk < m_kChunks.Length; ++iChunk)
                {
                    m_kChunks[iChunk].Cull(m_lastFrustum, oldPosition, true, onlyUserProp, m_nFrameCounter, halfTiledUnitZ);
                }

                UnLoadPrevUserProps();
            }

            m_lastFrustum = frustumPlanes;
        }

        Vector3 _CalFocalPosition()
        {
            return UnityTools.CalFocalPos(Camera.main, 0.0f);
        }


        /// <summary>
        /// The refresh flag is cleared before loading, and the focal point and last bound are
        /// updated after it, so the next unload pass works on this view.
        /// </summary>
        void UpdateCamera()
        {
            Vector3 position = _CalFocalPosition();
            if ((position - m_curFocalPosition).magnitude > 1 || m_bRefreshAll)
            {
                m_bRefreshAll = false;
                _LoadSceneAroundPosition(position, m_curFocalPosition);
                m_curFocalPosition = position;
                m_lastBound = m_bound;
            }
        }

        /// <summary>
        /// Passes the clicked object and its name to the Lua function, if one is set.
        /// </summary>
        public static void OnClickDelegate(GameObject go)
        {
            if(S_OnClickFunc != null)
            {
                S_OnClickFunc.Call(go, go.name);
            }
        }
        
        public static LuaInterface.LuaFunction S_OnClickFunc;
        
        public static string s_callbackSystem;

        public static string s_callbackFunction;

        /// <summary>
        /// The resource path comes from the pool's user-prop map and stays empty when no pool
        /// exists. Dictionary.Add throws if the index is already taken.
        /// </summary>
        public void AddGridView(int index, int resID, int xCount, int zCount, float scale, Color unOccupiedColor, Color color)
        {
            string strPath = string.Empty;
            if (m_kTiledPool != null)
            {
                m_kTiledPool.GetUserPropRes(resID, out strPath);
            }

            m_kGridViews.Add(index, new TiledGridView(index, strPath, xCount, zCount, scale, unOccupiedColor, color));
        }

        /// <summary>
        /// An unknown index returns the zero vector.
        /// </summary>
        public Vector3 GetGridViewPos(int index)
        {
            TiledGridView kGridView = null;
            if (m_kGridViews.TryGetValue(index, out kGridView))
            {
                return kGridView.GetPos();
            }

            return new Vector3(0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// After the move every cell is re-evaluated: its world position becomes a tile index by
        /// flooring x and z over 2, checked as a 1X1 area with id 0 against chunks and user props.
        /// </summary>
        public void SetGridViewPos(int index, Vector3 pos)
        {
            TiledGridView kGridView = null;
            if (m_kGridViews.TryGetValue(index, out kGridView))
            {
                kGridView.SetPos(pos);

                int xCount = kGridView.GetXCount();
                int zCount = kGridView.GetZCount();

                for (int i = 0; i < xCount; ++i)
                {
                    for (int j = 0; j < zCount; ++j)
                    {
                        Vector3 gridPos = kGridView.GetGridPos(i, j);

                        if (IsPositionOccupied(0, Mathf.FloorToInt(gridPos.x / 2.0f), Mathf.FloorToInt(gridPos.z / 2.0f), eTiledItemSize.eSize_1X1))
                        {
                            kGridView.SetOccupied(i, j);
                        }
                        else
                        {
                            kGridView.SetUnOccupied(i, j);
                        }

                    }
                }

            }
        }

        public void RemoveGridView(int index)
        {
            TiledGridView kGridView = null;
            if (m_kGridViews.TryGetValue(index, out kGridView))
            {
                kGridView.Destroy();
                m_kGridViews.Remove(index);
            }
        }

        /// <summary>
        /// A duplicate id logs an error and keeps the existing line. The line loops back to its
        /// first point and starts with no points; AddBoundaryPoint supplies them.
        /// </summary>
        public void CreateBoundaryLine(int id, float width, Color32 matColor)
        {
            if (m_kBoundaries.ContainsKey(id))
            {
                Debug.LogError("Boundary ID Duplicated " + id);
                return;
            }

            GameObject boundObj = new GameObject("boundary" + id);
            LineRenderer boundLine = boundObj.AddComponent<LineRenderer>();
            boundLine.useWorldSpace = true;
            boundLine.lightProbeUsage = LightProbeUsage.Off;
            boundLine.reflectionProbeUsage = ReflectionProbeUsage.Off;

            boundLine.startWidth = width;
            boundLine.endWidth = width;
            boundLine.loop = true;

            boundLine.positionCount = 0;

            m_kBoundaries.Add(id, boundLine);

            // Setting the colour through material makes a per-line copy of the shared material;
            // RemoveBoundaryLines and ClearCurrent destroy that copy.
            boundLine.sharedMaterial = VALSANEX.ResourceMgr.SyncLoadMaterial("WildCity/w_line_boundary", false);
            if (boundLine.sharedMaterial != null)
            {
                boundLine.material.color = matColor;
            }
        }


        /// <summary>
        /// Appends one point by copying the current positions into an array one entry longer and
        /// writing the new point last.
        /// </summary>
        public void AddBoundaryPoint(int id, Vector3 back)
        {
            if (!m_kBoundaries.ContainsKey(id))
            {
                Debug.LogError("Boundary ID  Not Existed  " + id);
                return;
            }

            LineRenderer boundLine = m_kBoundaries[id];
            if (boundLine == null)
            {
                return;
            }

            int num = boundLine.positionCount;

            Vector3[] arrivedLoc = new Vector3[num + 1];

            boundLine.GetPositions(arrivedLoc);

            if (num > 0)
            {
                arrivedLoc[num] = arrivedLoc[num - 1];
            }
            arrivedLoc[num] = back;

            boundLine.positionCount = (num + 1);

            boundLine.SetPositions(arrivedLoc);
        }


        /// <summary>
        /// The entry is removed even when its LineRenderer is null.
        /// </summary>
        public void RemoveBoundaryLines(int id)
        {
            if (!m_kBoundaries.ContainsKey(id))
            {
                Debug.LogError("Boundary ID Not Existed " + id);
                return;
            }

            LineRenderer boundLine = m_kBoundaries[id];
            if (boundLine != null)
            {
                GameObject.Destroy(boundLine.material);
                GameObject.Destroy(boundLine.gameObject);
            }

            m_kBoundaries.Remove(id);
        }

    }
}
