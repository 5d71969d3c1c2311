/*
 * Wraps one placed map object: a Unity GameObject plus its type, a footprint Bounds kept centred
 * on the object's position, and the kingdom controller and level setter found on it. Callers move,
 * rotate and scale it through the setters, park it with UnLoad rather than destroying it, and copy
 * it with CloneObj. SetPicBoard loads a board prefab once, attaches it under the object and
 * retextures its front and background quads, or destroys both when given an empty texture path.
 */
using UnityEngine;
using UnityEngine.Rendering;
using VALSANEX;
namespace TiledMap
{
    public class RunTimeTiledGameObject
    {
        protected GameObject m_kGo;
        /// <summary>
        /// Only a flag for callers; flipping it changes nothing about rendering here.
        /// </summary>
        protected bool m_bHidden;
        /// <summary>
        /// Footprint in world units. Its centre follows SetPosition and SetTransform, but rotation
        /// and scale never resize it.
        /// </summary>
        protected Bounds m_kBounds;
        protected eTiledItemType m_eItemType;

        protected UIWildCityKingdomController m_kKingdomController;
        protected TiledpropLevelSetter m_kLevelSetter;

        protected GameObject m_kPicBoard;
        protected GameObject m_kPicBgBoard;
        protected string m_strBoardPath;
        protected string m_strBgBoardPath;

        public RunTimeTiledGameObject()
        {
        }

        /// <summary>
        /// Derives the footprint from the size enum: 1X1 gives 1x1x1, 2X2 gives 2x1x2 and 3X3 gives
        /// 3x1x3, centred at the origin until the first SetPosition. Any other size leaves the
        /// default zero-size bounds. The level setter search includes the object itself as well as
        /// its children.
        /// </summary>
        public RunTimeTiledGameObject(GameObject kGo, eTiledItemSize itemSize, eTiledItemType itemType)
        {
            m_kGo = kGo;
            m_bHidden = false;

            m_kKingdomController = m_kGo.GetComponent<UIWildCityKingdomController>();

            m_kLevelSetter = m_kGo.GetComponentInChildren<TiledpropLevelSetter>();

            m_eItemType = itemType;

            if(itemSize == eTiledItemSize.eSize_1X1)
            {
                m_kBounds = new Bounds(Vector3.zero, Vector3.one);
            }else if(itemSize == eTiledItemSize.eSize_2X2)
            {
                m_kBounds = new Bounds(Vector3.zero, new Vector3(2.0f, 1.0f, 2.0f));
            }else if(itemSize == eTiledItemSize.eSize_3X3)
            {
                m_kBounds = new Bounds(Vector3.zero, new Vector3(3.0f, 1.0f, 3.0f));
            }
        }

        /// <summary>
        /// Takes the bounds as given, centre included, and does not look up the level setter;
        /// CloneObj fills that in afterwards.
        /// </summary>
        public RunTimeTiledGameObject(GameObject kGo, eTiledItemType itemType, Bounds bound)
        {
            m_kGo = kGo;
            m_bHidden = false;
            m_kBounds = bound;
            m_eItemType = itemType;
            m_kKingdomController = m_kGo.GetComponent<UIWildCityKingdomController>();
        }

        public eTiledItemType GetItemType()
        {
            return m_eItemType;
        }

        /// <summary>
        /// Parks the object 10000 units above the map, which also moves the bounds centre there,
        /// and flags it hidden. The GameObject stays active and comes back with the next
        /// SetPosition.
        /// </summary>
        public void UnLoad()
        {
            SetPosition(new Vector3(0.0f, 10000.0f, 0.0f));
            SetHiddenState(true);
        }

        public Bounds GetBound()
        {
            return m_kBounds;
        }

        /// <summary>
        /// Duplicates the GameObject under rootNode; assigning transform.parent keeps the copy's
        /// world position. The new wrapper copies type and bounds, including the current centre,
        /// but its picture board fields stay unset.
        /// </summary>
        public RunTimeTiledGameObject CloneObj(GameObject rootNode)
        {
            GameObject obj = UnityEngine.GameObject.Instantiate<GameObject>(m_kGo);
            obj.transform.parent = rootNode.transform;
            RunTimeTiledGameObject gameObj = new RunTimeTiledGameObject(obj, m_eItemType, m_kBounds);
            gameObj.m_kLevelSetter = obj.GetComponentInChildren<TiledpropLevelSetter>();
            return gameObj;
        }

        /// <summary>
        /// Keeps the footprint centre in step with the transform, y value included.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            m_kGo.transform.position = pos;
            m_kBounds.center = pos;
        }

        public GameObject GetGameObject()
        {
            return m_kGo;
        }

        public Vector3 GetPosition()
        {
            return m_kGo.transform.position;
        }

        /// <summary>
        /// Replaces the whole rotation with a pure yaw, discarding any x or z tilt.
        /// </summary>
        public void SetRotation(float yRot)
        {
            m_kGo.transform.rotation = Quaternion.Euler(0, yRot, 0);
        }

        public void SetScale(Vector3 scale)
        {
            m_kGo.transform.localScale = scale;
        }

        /// <summary>
        /// Same effect as SetPosition, SetRotation and SetScale in one call; only the position
        /// reaches the bounds.
        /// </summary>
        public void SetTransform(Vector3 pos, float yRot, Vector3 scale)
        {
            m_kGo.transform.position = pos;
            m_kBounds.center = pos;
            m_kGo.transform.rotation = Quaternion.Euler(0, yRot, 0);
            m_kGo.transform.localScale = scale;
        }

        public bool IsHidden()
        {
            return m_bHidden;
        }

        public void SetHiddenState(bool hidden)
        {
            m_bHidden = hidden;
        }

        public UIWildCityKingdomController GetKingdomController()
        {
            return m_kKingdomController;
        }

        public TiledpropLevelSetter GetLevelSetter()
        {
            return m_kLevelSetter;
        }

        /// <summary>
        /// A non-empty strBoardTex reuses the loaded board prefab or loads it. The front texture is
        /// reloaded only when its path differs from the last one applied, while the background is
        /// retextured and repositioned on every call with a non-empty strBgBoardTex. An empty
        /// strBoardTex destroys both quads and clears the remembered path.
        /// </summary>
        public void SetPicBoard(string strBoardTex, float fBoardHight, string strBgBoardTex, Vector3 kBGPos, Vector3 kScale, Vector3 kBGScale)
        {
            // Hidden up front so an early return below leaves no stale board showing; it is shown
            // again once the new texture state is set.
            if(m_kPicBoard != null)
            {
                m_kPicBoard.SetActive(false);
            }

            if (strBoardTex != string.Empty)
            {
                if (m_kPicBoard == null)
                {
                    m_kPicBoard = VALSANEX.ResourceMgr.SyncLoadResource("npc/function_board_prefab", true, true);
                    
                }

                if (m_kPicBoard == null)
                {
                    return;
                }

                bool bHasBoard = strBoardTex != string.Empty;

                // The background quad is taken as the first child of the board's first child.
                Transform child = m_kPicBoard.transform.GetChild(0);

                if (child != null)
                {
                    Transform bg_child = child.gameObject.transform.GetChild(0);

                    if (bg_child != null)
                    {
                        m_kPicBgBoard = bg_child.gameObject;
                    }
                }


                // Skipping this when the path is unchanged avoids reloading the texture and
                // re-parenting on repeated calls.
                if (m_strBoardPath != strBoardTex && bHasBoard)
                {

                    MeshRenderer renderer = m_kPicBoard.GetComponentInChildren<MeshRenderer>();
                    if (renderer != null)
                    {
                        // Writing through renderer.material gives this board its own material
                        // copy, so the texture does not spread to other boards made from the same
                        // prefab.
                        renderer.material.mainTexture = VALSANEX.ResourceMgr.SyncLoadTexture(strBoardTex, true);
                        // Both values lie in the transparent range; the front at 3200 draws after
                        // the background at 3100, so it appears on top.
                        renderer.material.renderQueue = 3200;
                    }

                    m_kPicBoard.transform.parent = m_kGo.transform;
                    // Local offsets are relative to the owning object, so fBoardHight is a height
                    // above it.
                    m_kPicBoard.transform.localPosition = new Vector3(0, fBoardHight, 0);
                    m_kPicBoard.transform.localRotation = Quaternion.identity;
                    m_kPicBoard.transform.localScale = kScale;

                    m_strBoardPath = strBoardTex;
                }

                m_kPicBoard.SetActive(bHasBoard);

                // The background is shown or hidden apart from the front board.
                bHasBoard = strBgBoardTex != string.Empty;

                if (m_kPicBgBoard != null && bHasBoard)
                {
                    
                    MeshRenderer renderer = m_kPicBgBoard.GetComponentInChildren<MeshRenderer>();
                    if (renderer != null)
                    {
                        renderer.material.mainTexture = VALSANEX.ResourceMgr.SyncLoadTexture(strBgBoardTex, true);
                        renderer.material.renderQueue = 3100;
                    }

                    // kBGPos and kBGScale are local to the board's first child, not to the owning
                    // object.
                    m_kPicBgBoard.transform.localPosition = kBGPos;
                    m_kPicBgBoard.transform.localScale = kBGScale;
                }

                m_kPicBgBoard.SetActive(bHasBoard);
            }
            else
            {
                if (m_kPicBoard != null)
                {
                    GameObject.Destroy(m_kPicBoard);
                }

                if(m_kPicBgBoard != null)
                {
                    GameObject.Destroy(m_kPicBgBoard);
                }

                m_kPicBoard = null;
                m_kPicBgBoard = null;
                // Clearing the path makes the next non-empty call load the texture again, even for
                // the same file.
                m_strBoardPath = string.Empty;
            }
        }
    }
}
