/*
 * Manages one 40 by 40 tile chunk of a tiled map. LoadChunk reads the chunk's TiledData asset,
 * SetPosition places it in the world, and Cull streams tile contents in or out around a viewer
 * position. Cull sweeps two-row scanlines outward in +Z and -Z from the viewer's tile, testing
 * blocks of tiles against the camera frustum and then fetching pooled objects into
 * RunTimeTiledNode entries or releasing them. Each loaded node is stamped with the frame count of
 * the pass that touched it, and an unload only releases nodes stamped earlier. LoadChunk must
 * succeed before Cull, because it creates the node dictionary.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace TiledMap
{
    class TiledChunk
    {
        int m_nID;
        TiledData m_kTiledData;
        Bounds    m_kBounds;
        /// <summary>
        /// Keyed by x * TILE_X_COUNT + z, so each in-range tile has a distinct key from 0 to 1599;
        /// entries stay after unload and are refilled on the next load.
        /// </summary>
        Dictionary<int, RunTimeTiledNode> m_kRunTimeNodes;
        TiledUserPropsGroup m_kTileUserpropGroup;
        TiledPool m_kTiledPool;
        TiledStaticProp m_kTiledStaticProp;

        /// <summary>
        /// World position of the chunk's corner; tile (x, z) starts at this offset plus (x * 2, z *
        /// 2).
        /// </summary>
        Vector3   m_vTileOffset;

        /// <summary>
        /// Frame count of the latest Cull, stamped on nodes as they are loaded or refreshed.
        /// </summary>
        int       m_nFrameCounter;

        /// <summary>
        /// True from SetPosition until the end of the next Cull.
        /// </summary>
        bool      m_bVisible;

        public TiledChunk()
        { }

        //if load failed ,will return false;
        public bool LoadChunk(int id, string strTileFile, TiledPool TiledPool, TiledUserPropsGroup tileUserProp)
        {
            m_nID = id;
            TiledData data = VALSANEX.ResourceMgr.SyncLoadResourceBase<TiledData>(strTileFile, false, false);

            if (data == null)
            {
                Debug.LogError("Load Tile File Failed! " + strTileFile);
                return false;
            }

            // Static props are built only when the asset has any.
            if (data.m_kStaticTileProps != null)
            {
                m_kTiledStaticProp = new TiledStaticProp(data);
            }

            m_kTiledData = data;
            m_kTiledPool = TiledPool;
            m_kRunTimeNodes = new Dictionary<int, RunTimeTiledNode>();
            m_kTileUserpropGroup = tileUserProp;
            return true;
        }

        public void UnLoadChunk()
        {
            m_kRunTimeNodes = null;
            m_kTiledData = null;
            if (m_kTiledStaticProp != null) m_kTiledStaticProp.Clear();
        }

        public TiledData GetTiledData()
        {
            return m_kTiledData;
        }

        public void Cull(Plane[] frustumPlanes, Vector3 position, bool maskRemove, bool onlyUserProp, int frameCount, int maxZOffset)
        {
            m_nFrameCounter = frameCount;

            // Viewer tile index within this chunk, which may fall outside 0 to 39; e.g. position.x
            // 85 with offset.x 80 gives floor(5 / 2) = 2.
            int xIndex = Mathf.FloorToInt((position.x - m_vTileOffset.x) / TiledData.TILE_X_SIZE);
            int zIndex = Mathf.FloorToInt((position.z - m_vTileOffset.z) / TiledData.TILE_Z_SIZE);

            // +Z scanlines start at rows zIndex, zIndex + 2 and so on, and -Z ones at zIndex - 1,
            // zIndex - 3 and so on, each covering two rows; with maxZOffset 6, rows zIndex - 5
            // through zIndex + 5 are visited, and row zIndex is visited twice.
            int zOffset = 0;

            int cullCount = 0;

            // Resets the static counter on TileUserProps at the start of each pass.
            TileUserProps.COUNT = 0;

            //按＋Z方向加载
            do
            {
                cullCount += _ScanlineHalfCull(frustumPlanes, xIndex, zIndex + zOffset, maskRemove, onlyUserProp, false);
                cullCount += _ScanlineHalfCull(frustumPlanes, xIndex, zIndex + zOffset, maskRemove, onlyUserProp, true);

                zOffset += 2;

            }
            while (zOffset < maxZOffset);

            // Both sweeps are do-while loops, so even a maxZOffset of 0 or less still processes
            // one scanline in each direction.
            zOffset = 1;
            //按-Z方向加载
            do
            {
                cullCount += _ScanlineHalfCull(frustumPlanes, xIndex, zIndex - zOffset, maskRemove, onlyUserProp, false);
                cullCount += _ScanlineHalfCull(frustumPlanes, xIndex, zIndex - zOffset, maskRemove, onlyUserProp, true);

                zOffset += 2;
            }
            while (zOffset < maxZOffset);

            // Clears the flag after every pass; only SetPosition sets it again.
            m_bVisible = false;
        }

        /// <summary>
        /// Treats a block of xScale by zScale tiles as a flat box 0.1 high at y 0 with its minimum
        /// corner at (xPos, zPos); e.g. a 4 by 2 block spans 8 by 4 world units.
        /// </summary>
        bool IsBoxIntersectFrustum(Plane[] frustumPlanes, float xPos, float zPos, int xScale, int zScale)
        {
            Vector3 fullSize = new Vector3(TiledData.TILE_X_SIZE * xScale, 0.1f, TiledData.TILE_Z_SIZE * zScale);
            return GeometryUtility.TestPlanesAABB(frustumPlanes, new Bounds(new Vector3(xPos, 0, zPos) + fullSize / 2, fullSize));
        }

        /// <summary>
        /// Walks one two-row strip away from xStart, to the right or to the left, in blocks of
        /// xStep by zStep tiles, and loads or unloads every tile of each block. It returns the
        /// number of tile slots visited, including slots outside the chunk.
        /// </summary>
        int _ScanlineHalfCull(Plane[] frustumPlanes, int xStart, int zStart, bool maskRemove, bool onlyUserProp, bool isLeft, int xStep = 4, int zStep = 2, int maxIteration = 15)
        {
            int loadCount = 0;

            // World z of the tested box, starting half a tile before row zStart.
            float zOffset = (zStart - 0.5f) * TiledData.TILE_Z_SIZE + m_vTileOffset.z;

            // The left half starts one block to the left, so the halves meet at xStart without
            // overlapping; e.g. xStart 10 gives right blocks at 10, 14 and so on, and left blocks
            // at 6, 2 and -2.
            int xOffset = isLeft ? xStep : 0;

            int iterationCount = 0;

            int direction = isLeft ? -1 : 1;

            int noCullCount = 0;

            while (true)
            {
                int xIndex = xStart + xOffset * direction;

                int zIndex = zStart;

                // A half stops once a block starts a full step past the chunk edge: with xStart 10
                // the right half ends after the block at 42 and the left half after the block at
                // -2. Blocks partly outside still run, because _LoadTiledNodes ignores
                // out-of-range tiles.
                if (!isLeft && xIndex >= TiledData.TILE_X_COUNT + xStep)
                {
                    break;
                }
                else if (isLeft && xIndex < - xStep)
                {
                    break;
                }

                float xOffset2 = (xIndex - 0.5f) * TiledData.TILE_X_SIZE + m_vTileOffset.x;

                if (IsBoxIntersectFrustum(frustumPlanes, xOffset2, zOffset, xStep, zStep))
                {
                    for (int x = 0; x < xStep; ++x)
                    {
                        for (int z = 0; z < zStep; ++z)
                        {
                            if (maskRemove)
                            {
                                _UnloadTiledNodes(xIndex + x, zIndex + z);
                            }
                            else
                            {
                                _LoadTiledNodes(xIndex + x, zIndex + z);
                            }

                            ++loadCount;
                        }
                    }
                }
                else
                {
                    // The first block outside the frustum is still processed as a margin; the
                    // second one ends the strip.
                    ++noCullCount;
                    if (noCullCount > 1)
                    {
                        break;
                    }

                    for (int x = 0; x < xStep; ++x)
                    {
                        for (int z = 0; z < zStep; ++z)
                        {
                            if (maskRemove)
                            {
                                _UnloadTiledNodes(xIndex + x, zIndex + z);
                            }
                            else
                            {
                                _LoadTiledNodes(xIndex + x, zIndex + z);
                            }

                            ++loadCount;
                        }
                    }
                }

                xOffset += xStep;
                ++iterationCount;

                // maxIteration caps a strip at 15 blocks, which is 60 tiles with the default step.
                if (iterationCount >= maxIteration)
                {
                    break;
                }
            }

            return loadCount;
        }

        //0 - TiledData.TILE_X_COUNT range
        void _LoadTiledNodes(int x, int z)
        {
            // Out-of-range tiles are ignored silently.
            if (x < 0 || x >= TiledData.TILE_X_COUNT || z < 0 || z >= TiledData.TILE_Z_COUNT)
            {
                return;
            }
            int key = x * TiledData.TILE_X_COUNT + z;

            RunTimeTiledNode runtimeNode = null;
            bool keyExsit = m_kRunTimeNodes.TryGetValue(key, out runtimeNode);

            // An already loaded node only gets a fresh stamp, so an unload pass in the same frame
            // keeps it.
            if (keyExsit && runtimeNode.IsLoaded())
            {
                runtimeNode.SetFrameCounter(m_nFrameCounter);
                return;
            }

            TiledNode tiledNode = m_kTiledData.GetTiledNode(x, z);

            if (tiledNode != null)
            {
                // Nodes without items never get a runtime entry.
                if (tiledNode.m_nTiledItemIndex.Count > 0)
                {
                    // Only for a tile that was created before: if the user-prop group reports an
                    // overlapping prop at this tile's map-wide grid coordinate, the pooled objects
                    // are not fetched again; e.g. offset.x 80 with x 3 gives 80 / 2 + 3 = 43.
                    if (keyExsit && m_kTileUserpropGroup.HasOverlapProps((int)(m_vTileOffset.x / TiledData.TILE_X_SIZE + x), (int)(m_vTileOffset.z / TiledData.TILE_Z_SIZE + z),eTiledItemSize.eSize_1X1,0))
                    {
                        return;
                    }

                    List<RunTimeTiledGameObject>  objlist = new List<RunTimeTiledGameObject>();

                    for (int i = 0; i < tiledNode.m_nTiledItemIndex.Count; ++i)
                    {
                        // Node entries index m_kTileProps here, and each prop's m_nItemIndex
                        // selects the pooled item.
                        TileProp prop = m_kTiledData.m_kTileProps[tiledNode.m_nTiledItemIndex[i]];
                        RunTimeTiledGameObject obj = m_kTiledPool.Get(prop.m_nItemIndex, true, m_kTiledData);
                        if (obj != null)
                        {
                            // Prop positions are chunk-local, so the chunk offset is added here.
                            obj.SetTransform(prop.m_pos + m_vTileOffset, prop.m_fYRot, prop.m_scale);
                            objlist.Add(obj);
                        }
                    }

                    // An existing node is refilled rather than replaced, keeping the same
                    // dictionary entry.
                    if (keyExsit)
                    {
                        runtimeNode.SetObjs(objlist.ToArray());
                        runtimeNode.SetFrameCounter(m_nFrameCounter);
                    }
                    else
                    {
                        m_kRunTimeNodes.Add(key, new RunTimeTiledNode(objlist.ToArray(), m_nFrameCounter));
                    }
                }
            }
        }

        void _UnloadTiledNodes(int x, int z)
        {
            int key = x * TiledData.TILE_X_COUNT + z;

            RunTimeTiledNode runtimeNode = null;

            // A tile without an entry has nothing loaded, so there is nothing to release.
            if (m_kRunTimeNodes.TryGetValue(key, out runtimeNode))
            {
                if (runtimeNode.IsLoaded() )
                {
                    // A node stamped with the current frame count by this pass's loads is kept.
                    if(runtimeNode.GetFrameCounter() <  m_nFrameCounter)
                        runtimeNode.UnLoadNode();
                }
            }
        }

        public Bounds GetBounds()
        {
            return m_kBounds;
        }

        public void SetPosition(Vector3 pos)
        {
            m_vTileOffset = pos;
            // A flat TILE_X_SIZE by TILE_Z_SIZE square at the offset; with pos (80, 0, 0) the
            // center is (81, 0, 1).
            m_kBounds = new Bounds(new Vector3(TiledData.TILE_X_SIZE / 2, 0, TiledData.TILE_Z_SIZE / 2), new Vector3(TiledData.TILE_X_SIZE, 0, TiledData.TILE_Z_SIZE));
            m_kBounds.center += m_vTileOffset;
            if (m_kTiledStaticProp != null)
            {
                // Static props are reactivated and moved each time the chunk is placed.
                m_kTiledStaticProp.SetStaticPropActive(true);
                m_kTiledStaticProp.SetPosition(pos);
            }

            m_bVisible = true;
        }

        public bool IsVisible()
        {
            return m_bVisible;
        }

        public bool IsOccupied(int x, int z)
        {
            // Coordinates outside the chunk count as occupied; inside, the node's m_UnReplacable
            // flag decides.
            if(x >= TiledData.TILE_X_COUNT || x < 0 || z >= TiledData.TILE_Z_COUNT || z < 0)
            {
                return true;
            }

            return m_kTiledData.m_kTiledNodes[x*TiledData.TILE_X_COUNT + z].m_UnReplacable;
        }
    }
}
