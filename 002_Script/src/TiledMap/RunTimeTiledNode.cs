/*
 * Groups the runtime objects of one map node with a loaded flag and a frame stamp. A node built
 * from an object array starts loaded; UnLoadNode parks its objects through their UnLoad and clears
 * the flag, and SetObjs marks it loaded again.
 */
using UnityEngine;
using UnityEngine.Rendering;
using VALSANEX;
namespace TiledMap
{
    public class RunTimeTiledNode
    {
        /// <summary>
        /// Frame number set by the caller; only stored and returned here.
        /// </summary>
        private int m_nFrameCounter;
        private bool m_bLoaded;
        private RunTimeTiledGameObject[] m_lstObjs;

        protected RunTimeTiledNode(RunTimeTiledGameObject[] objs, bool loaded, bool hidden)
        {
            m_lstObjs = null;

            m_bLoaded = loaded;
            m_nFrameCounter = 0;

        }

        public RunTimeTiledNode(RunTimeTiledGameObject[] objs, int frameCounter)
        {
            m_lstObjs = objs;

            m_bLoaded = true;
            m_nFrameCounter = frameCounter;
        }

        /// <summary>
        /// Produces a node with no objects that reports not loaded, so UnLoadNode on it returns at
        /// once.
        /// </summary>
        public static RunTimeTiledNode CreateEmptyHiddenNode()
        {
            RunTimeTiledNode kNode = new RunTimeTiledNode(null, false, true);
            return kNode;
        }

        /// <summary>
        /// Maps the size enum to a footprint (1X1 is 1x1x1, 2X2 is 2x1x2, 3X3 is 3x1x3) and drops
        /// the centre to y = 0; any other size gives a zero-size box.
        /// </summary>
        Bounds _CreateBounds(Vector3 centerPos, eTiledItemSize itmSize)
        {
            Vector3 size = Vector3.zero;
            
            if(itmSize == eTiledItemSize.eSize_1X1)
            {
                size = new Vector3(1.0f, 1.0f, 1.0f);
            }else if(itmSize == eTiledItemSize.eSize_2X2)
            {
                size = new Vector3(2.0f, 1.0f, 2.0f);
            }else if(itmSize == eTiledItemSize.eSize_3X3)
            {
                size = new Vector3(3.0f, 1.0f, 3.0f);
            }
            centerPos.y = 0.0f;
            return new Bounds(centerPos, size);
        }

        public void SetObjs(RunTimeTiledGameObject[] lstObjs)
        {
            m_lstObjs = lstObjs;
            m_bLoaded = true;
        }

        public void HideOverlap()
        {
        }

        public void SetFrameCounter(int frameCounter)
        {
            m_nFrameCounter = frameCounter;
        }

        public int GetFrameCounter()
        {
            return m_nFrameCounter;
        }

        public bool IsLoaded()
        {
            return m_bLoaded;
        }

        /// <summary>
        /// A null array returns without touching the loaded flag, and null entries are skipped.
        /// Objects are parked through UnLoad, not destroyed.
        /// </summary>
        public void UnLoadNode()
        {
            if(m_lstObjs == null)
            {
                return;
            }
            for(int i = 0; i < m_lstObjs.Length; ++i)
            {
                if(m_lstObjs[i] == null)
                {
                    continue;
                }
                m_lstObjs[i].UnLoad();
            }
            m_bLoaded = false;
        }
    }
}
