/*
 * Holds a tiled item size and type as fields on a component.
 */
using UnityEngine;

namespace TiledMap
{
    public class TiledConfig : MonoBehaviour
    {
        public eTiledItemSize m_eSize;
        public eTiledItemType m_eTileType;
    }
}
