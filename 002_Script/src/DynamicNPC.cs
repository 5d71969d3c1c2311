/*
 * Streams one NPC model in and out by camera distance. Start caches the main camera, tries
 * _LoadNPC once and hides the result. Update then compares the squared camera distance with
 * showDistance squared: it loads the model on the first in-range frame and afterwards only toggles
 * its renderers and the optional function board. _LoadNPC parents the loaded prefab under this
 * object, adds shadows and a collider, and records the board height. Subclasses override the
 * distance, load and visibility hooks.
 */
using UnityEngine;
using HRGUI;
using System;
using System.Globalization;
using VALSANEX;

class DynamicNPC : MonoBehaviour
{
    public int id;

    public float yRot;
    /// <summary>
    /// World position this object is moved to on load; the base distance check measures from here
    /// even before any model exists.
    /// </summary>
    public Vector3 position = Vector3.zero;
    public float fScale = 1.0f;

    public string npcResource = string.Empty;
    /// <summary>
    /// Space-separated X Y Z size read with invariant culture, such as "1 2.5 1"; when non-empty it
    /// replaces the default capsule collider and navmesh obstacle.
    /// </summary>
    public string strBoxColliderSize = string.Empty;
    public float showDistance = 100.0f;

    /// <summary>
    /// The model loads only when this is at most the current QualityManager level; e.g. a value of
    /// 2 with a current level of 1 skips loading.
    /// </summary>
    public int qualityLevel = 1;
    public bool hasCollider = true;

    public bool hasFakeShadow = false;

    protected GameObject npcObject;
    protected Transform cachedCamera;
    protected Renderer[] cachedRenderers;
    protected bool visible;
    /// <summary>
    /// Y offset for the function board: the world bound height of the loaded model plus 0.5, and 0
    /// until a load succeeds.
    /// </summary>
    protected float height;

    protected GameObject functionBoard;

    // Use this for initialization
    void Start()
    {
        // Camera.main can be null this early; Update keeps retrying until one exists.
        if (Camera.main != null)
        {
            cachedCamera = Camera.main.transform;
        }
        _LoadNPC();
        // If the load failed, cachedRenderers is still null and only the visible flag is cleared.
        _SetVisibility(false);
        visible = false;

    }

    void Update()
    {
        // Without a main camera no distance can be measured, so the whole frame is skipped.
        if (cachedCamera == null)
        {
            if (Camera.main != null)
            {
                cachedCamera = Camera.main.transform;
            }
            else
            {
                return;
            }
        }

        // Squared distances avoid a square root; e.g. showDistance 100 is compared against 10000.
        float sqrtDist = _GetSqrtDist();
        if (sqrtDist < showDistance * showDistance)
        {
            // Loading is retried on every in-range frame while npcObject is null, including when
            // the quality check or an empty resource made _LoadNPC return null.
            if (npcObject == null)
            {
                _LoadNPC();
            }
            else if (!visible)
            {
                _SetVisibility(true);
            }
        }
        else
        {
            // Leaving range never destroys the model; it only disables its renderers and the
            // board.
            if (npcObject != null && visible)
            {
                _SetVisibility(false);
            }
        }
    }

    protected virtual float _GetSqrtDist()
    {
        return (cachedCamera.position - position).sqrMagnitude;
    }

    protected virtual GameObject _LoadNPC()
    {
        // Quality gate: for example, qualityLevel 3 only loads when the current quality level is 3
        // or higher.
        if (qualityLevel > (int)QualityManager.Instance().GetQualityLevel())
        {
            return null;
        }

        if (string.IsNullOrEmpty(npcResource))
        {
            return null;
        }

        npcObject = ResourceMgr.SyncLoadResource(npcResource, true, false);

        if (npcObject == null)
        {
            return null;
        }

        // The holder takes the position and yaw; the model is zeroed locally under it and only
        // scaled.
        this.gameObject.transform.position = position;
        this.gameObject.transform.rotation = Quaternion.Euler(0, yRot, 0);
        npcObject.transform.parent = this.gameObject.transform;
        npcObject.transform.localPosition = Vector3.zero;
        npcObject.transform.localRotation = Quaternion.identity;
        npcObject.transform.localScale = new Vector3(fScale, fScale, fScale);

        if (hasFakeShadow)
        {
            FakeShadow fakeShadow = npcObject.AddComponent<FakeShadow>();
            fakeShadow.m_eShadowType = ShadowPool.SHADOWTYPE.ST_ATTACH_FEET;
            fakeShadow.qualityLevel = QualityLevel.Medium;

            PlanarShadow ps = PlanarShadows.EnableShadowOnGameObject(npcObject, true, QualityLevel.High);
            ps.ShadowColor = new Color(0.2f, 0.2f, 0.2f, 0.4f);
            ps.SHADOW_ATTITUDE_OFFSET = 0.05f;
        }

        if (!string.IsNullOrEmpty(strBoxColliderSize))
        {
            string[] sizeStrings = strBoxColliderSize.Split(' ');
            if (sizeStrings != null && sizeStrings.Length >= 3)
            {
                float sizeX = (float)Convert.ToDouble(sizeStrings[0], CultureInfo.InvariantCulture);
                float sizeY = (float)Convert.ToDouble(sizeStrings[1], CultureInfo.InvariantCulture);
                float sizeZ = (float)Convert.ToDouble(sizeStrings[2], CultureInfo.InvariantCulture);

                BoxCollider boxCollider = npcObject.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(sizeX, sizeY, sizeZ);

                npcObject.layer = 12;
                npcObject.tag = "NPC";
            }
        }
        else
        {
            if (hasCollider)
            {
                // The collider sits on the scaled model, so its sizes are divided by fScale to
                // keep a world radius of 0.4 and a height of 2.5; e.g. fScale 2 gives a local
                // radius of 0.2.
                float invscale = 1.0f / fScale;

                CapsuleCollider c = npcObject.AddComponent<CapsuleCollider>();
                c.radius = 0.4f * invscale;
                c.height = 2.5f * invscale;
                c.center = invscale * (new Vector3(0, 0.9f, 0));

                // The obstacle carves the navmesh only after staying still for 0.1 seconds, moving
                // less than 0.1 units.
                UnityEngine.AI.NavMeshObstacle obstacle = npcObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
                obstacle.shape = UnityEngine.AI.NavMeshObstacleShape.Capsule;
                obstacle.radius = 0.4f * invscale;
                obstacle.height = 2.5f * invscale;
                obstacle.carving = true;
                obstacle.carveOnlyStationary = true;
                obstacle.carvingMoveThreshold = 0.1f;
                obstacle.carvingTimeToStationary = 0.1f;

                npcObject.layer = 12;
                npcObject.tag = "NPC";
            }
        }

        // Cached after colliders and shadows are added, so _SetVisibility toggles every renderer
        // present under the model at this point.
        cachedRenderers = npcObject.GetComponentsInChildren<Renderer>();

        // Marks the fresh model as shown, so the next out-of-range Update hides it.
        visible = true;

        height = UnityTools.CalcWorldBound(npcObject).size.y + 0.5f;
        // A board added before the model loaded is lifted to the new height and shown now.
        if (functionBoard != null)
        {
            functionBoard.transform.localPosition = new Vector3(0, height, 0);
            functionBoard.SetActive(true);
        }
        return npcObject;
    }

    protected virtual void _SetVisibility(bool vis)
    {
        visible = vis;
        if (cachedRenderers != null)
        {
            for (int i = 0, icnt = cachedRenderers.Length; i < icnt; ++i)
            {
                cachedRenderers[i].enabled = vis;
            }
        }
        if (functionBoard != null)
        {
            functionBoard.SetActive(vis);
        }
    }

    public void AddFunctionBoard(string functionBoardTex)
    {
        // An empty texture path leaves any existing board untouched.
        if (functionBoardTex != string.Empty)
        {
            functionBoard = ResourceMgr.SyncLoadResource("npc/function_board_prefab", true, true);
                if (functionBoard == null)
                {
                    return;
                }

                MeshRenderer mr = functionBoard.GetComponentInChildren<MeshRenderer>();
                if (mr != null)
                {
                    mr.material.mainTexture = ResourceMgr.SyncLoadTexture(functionBoardTex, false);
                }

                functionBoard.transform.parent = this.gameObject.transform;
                // height is still 0 if the model hasn't loaded yet; _LoadNPC lifts the board once
                // it does.
                functionBoard.transform.localPosition = new Vector3(0, height, 0);
                functionBoard.transform.localRotation = Quaternion.identity;
                functionBoard.transform.localScale = Vector3.one;

                // Keeps a new board hidden while the model is hidden, matching _SetVisibility.
                if (!visible)
                {
                    functionBoard.SetActive(false);
                }
        }
    }

    public void RemoveFunctionBoard()
    {

        if (functionBoard != null)
        {
            GameObject.Destroy(functionBoard);
            functionBoard = null;
        }
    }
}
