/*
 * Defines the serialized asset for one tile chunk. It holds a flat 40 by 40 grid of TiledNode
 * entries, each listing indices into the chunk's arrays, plus per-prop transforms and static
 * props. Tiles measure 2 by 2 world units, so a chunk is 80 units square. GetTiledNode maps (x, z)
 * to index x * 40 + z and returns null outside the grid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using VALSANEX;

namespace TiledMap
{
    [Serializable]
    public class TiledItem
    {
        public GameObject m_kTilePrefab;
        public eTiledItemType m_eTileType;
        public eTiledItemSize m_eTileSize;
    }

    [Serializable]
    public class TiledNode
    {
        public List<int> m_nTiledItemIndex;
        /// <summary>
        /// Read by TiledChunk.IsOccupied to report a tile as occupied.
        /// </summary>
        public bool m_UnReplacable = false;
    }

    [Serializable]
    public class TileProp
    {
        public int m_nItemIndex;
        public Vector3 m_pos;
        public float m_fYRot;
        public Vector3 m_scale = Vector3.one;
    }

    [Serializable]
    public class StaticTileProp
    {
        public int m_nItemIndex;
        public Vector3 m_pos;
        public float m_fYRot;
        public Vector3 m_scale = Vector3.one;
    }

    [Serializable]
    public class FogSetting
    {
        public bool    fogEnabled;
        public float fogDensity;
        public Color fogColor;
        public FogMode fogMode;
        public float fogEndDistance;
        public float fogStartDistance;
    }

    [Serializable]
    public class TiledData : ScriptableObject     // 40 * 40 * 2 * 2
    {
        public const int TILE_X_COUNT = 40;
        public const int TILE_Z_COUNT = 40;
        public const float TILE_X_SIZE = 2.0f;
        public const float TILE_Z_SIZE = 2.0f;
        /// <summary>
        /// 80 world units per chunk side on each axis.
        /// </summary>
        public const float TILE_X_CHUNK_SIZE = TILE_X_COUNT * TILE_X_SIZE;
        public const float TILE_Z_CHUNK_SIZE = TILE_Z_COUNT * TILE_Z_SIZE;

        public TiledItem[] m_kTiledItems;
        /// <summary>
        /// Expected to hold TILE_X_COUNT * TILE_Z_COUNT = 1600 nodes, laid out x-major.
        /// </summary>
        public TiledNode[] m_kTiledNodes;
        public TileProp[] m_kTileProps;
        public StaticTileProp[] m_kStaticTileProps;

        public TiledNode GetTiledNode(int xIndex, int zIndex)
        {
            // A null array or out-of-range index yields null rather than throwing.
            if (m_kTiledNodes == null || xIndex < 0 || zIndex < 0 || xIndex >= TILE_X_COUNT || zIndex >= TILE_Z_COUNT)
            {
                return null;
            }

            return m_kTiledNodes[xIndex * TILE_X_COUNT + zIndex];
        }

        public void LoadTile(int xIndex, int zIndex)
        {
            TiledNode tile = GetTiledNode(xIndex, zIndex);

            if (tile == null)
            {
                return;
            }

            // Here node indices are read as m_kTiledItems positions, and each prefab is placed at
            // the tile's world corner with no chunk offset; e.g. tile (3, 5) goes to (6, 0, 10).
            for (int i = 0; i < tile.m_nTiledItemIndex.Count; ++i)
            {
                GameObject go = GameObject.Instantiate(m_kTiledItems[tile.m_nTiledItemIndex[i]].m_kTilePrefab) as GameObject;
                go.transform.position = new Vector3(xIndex * TILE_X_SIZE, 0, zIndex * TILE_Z_SIZE);
            }
        }
    }
}
