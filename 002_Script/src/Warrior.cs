/*
 * Manages one battlefield group of units. The unit built from model 0 is the commander, at
 * m_lsUnits[0], and the other units are followers placed in slots of a Formation around it. The
 * constructor starts Initialize, which loads or reuses a pooled model group, creates one Unit per
 * model, sets up the combined mesh, fade control, shadow and audio, and then registers the group
 * with the formation manager. Each frame, Update drives the units, the group effect and the
 * bounds, and OnFrameEnd fires queued shots and resets the second action. SetHP kills or revives
 * followers to match HP, and ReleaseResource hands pooled objects back.
 */
using System.Collections.Generic;
using UnityEngine;
using C_LanguageHelper;
using VALSANEX;
using System;
using System.Collections;
using CombatCommand;

public class Warrior {
    /// <summary>
    /// Static and shared by every Warrior; ClearFlag resets it to zero.
    /// </summary>
    private static int ms_nLoadedUnit = 0;
    /// <summary>
    /// Collider footprint per grid id, shared by all warriors. AddUnit fills it from the CSV row
    /// the first time a grid id is seen, so later warriors on that grid skip the table lookup.
    /// </summary>
    private static Dictionary<int, Vector2> csv_grid_items = new Dictionary<int, Vector2>();

    //需要同步
    public List<Unit> m_lsUnits = new List<Unit>();

    /// <summary>
    /// Set by AddUnit for model index 0. Many methods use it without a null check, so they may only
    /// run after Initialize has created the units.
    /// </summary>
    private Unit m_kCommander;		//Warrior指挥官

    /// <summary>
    /// Formation id whose slot positions RestoreFormation reloads; SetZhanfa replaces it.
    /// </summary>
    private int m_nFormID;

    /// <summary>
    /// Gives the world position of each formation slot (GetPosG) around the commander's position
    /// and direction.
    /// </summary>
    private Formation m_kFormation;
    /// <summary>
    /// While true, followers take the slot stored by LockFormation instead of being renumbered as
    /// others die.
    /// </summary>
    private bool m_bLockFormation;

    /// <summary>
    /// Captured by SetAssaultInfo and put back on the commander by ResetVelAfterAssault.
    /// </summary>
    private Vector3 m_velBeforeAssault = Vector3.zero;	//for those who are in ASSAULT action

    /// <summary>
    /// These three values are stored by SetAssaultInfo and only read back through their getters.
    /// </summary>
    private int m_nAssaultTargetId;
    private float m_fAssaultTime;
    private float m_fAssaultOffset;

    private AttackTargetMgr m_kAttackMgr;
    private SoldireAudio m_kSoldireAudio;

    /// <summary>
    /// GA_WIN and GA_DEAD are terminal: once either is the primary action, SetAction ignores every
    /// later call.
    /// </summary>
    WarriorGroupAction m_eCurrentAction = WarriorGroupAction.GA_IDLE; //需要同步
    /// <summary>
    /// OnFrameEnd resets this to GA_NONE. While it is GA_NONE, the next SetAction sets both
    /// actions; later calls in the same frame change only this one. It starts as GA_IDLE, so calls
    /// before the first OnFrameEnd change only the second action.
    /// </summary>
    private WarriorGroupAction m_eCurrentSecondAction = WarriorGroupAction.GA_IDLE;

    private float m_fCurHP;
    private float m_fMaxHP;
    /// <summary>
    /// Max HP divided by the total unit count, commander included; SetHP uses it to turn HP into a
    /// number of living units.
    /// </summary>
    private float m_fHPPerSoldire;
    /// <summary>
    /// One flag per follower: entry i-1 belongs to m_lsUnits[i]. SetHP sets it to true when it
    /// kills that follower. GetAvailableUnit hands out and clears one true entry, and a revive also
    /// clears it.
    /// </summary>
    private List<bool> m_lstAvailableUnit;

    private GameObject m_kGroupEffect;	// Effect of group;
    private Transform m_kGroupTransform; // avoiding getting compoenent transform every frame;
    /// <summary>
    /// Stays false until the first SetAction. Until then updateEffect shows the group effect
    /// whatever the action is.
    /// </summary>
    private bool m_bRecvAction;
    private Material m_kDynamicMtl;

    /// <summary>
    /// Taken from the model group or added to the warrior root in Initialize. It may stay null, so
    /// the fade setters check for it.
    /// </summary>
    private FadeBlackCtrl m_kFadeBlackCtrl;

    /// <summary>
    /// Box around the commander that _UpdateBound rebuilds each Update. Cull tests it against the
    /// camera, but only in multiplayer.
    /// </summary>
    private Bounds m_kBounds;
    private float m_fSqrtCullDist;
    private eWarriorCullState m_eCullState = eWarriorCullState.Cull_In_Frustum;

    private EMILITYPE m_eMiliType;

    private bool m_bWall;

    /// <summary>
    /// Counted up by IncreaseReadyDancingCount and compared with the living count in
    /// ShouldStartDancing.
    /// </summary>
    private int m_nReadyDancingCount;
    /// <summary>
    /// Row id in CSVBattlefieldMgr used to size the commander's placement collider.
    /// </summary>
    private int m_grid_id;

    private bool m_is_self;

    /// <summary>
    /// Set true only at the end of Initialize. During a fight this happens inside the constructor;
    /// otherwise it happens one frame later.
    /// </summary>
    public bool IsInitialized { get; private set; }
    public int GlobalID { get; private set; }
    public ESIDE Side { get; private set; }
    public bool IsWall { get; private set; }
    public FORMATION_TYPE FormationType { get; private set; }

    private Transform m_throw_target;

    /// <summary>
    /// the combined mesh for current warrior
    /// </summary>
    private GameObject m_kCombinedMesh;
    /// <summary>
    /// Upper bound for SetArrowCount, derived from the model count in Initialize.
    /// </summary>
    private int m_MaxArrowPerUnit;
    private int m_ArrowFinalCount;
    /// <summary>
    /// Set by OnFrameEnd to the first shot target of the last frame that had any.
    /// </summary>
    public Vector3 m_kAttackPos;
    private BattleResourcePool m_kResourcePool;
    /// <summary>
    /// Set by ReadyReleaseResource. The next Update returns false once and clears it.
    /// </summary>
    private bool m_bReleasing;

    /// <summary>
    /// Pooled objects this warrior borrowed, each with its pool key. ReleaseResource returns them,
    /// and LoadEffect returns the previous effect early.
    /// </summary>
    private List<BattleResourcePool.PairInfo> m_kResourceObjects = new List<BattleResourcePool.PairInfo>();

    /// <summary>
    /// Second lookup key passed to every GetModelDetail call.
    /// </summary>
    private string m_mili_second_key = string.Empty;

    /// <summary>
    /// -1 marks "not looked up yet"; the first constructor caches the id for all warriors.
    /// </summary>
    private static int shader_hash_id = -1;

    /// <summary>
    /// Model group from _loadFormation. ReleaseResource returns it to the warrior pool under its
    /// own name as key.
    /// </summary>
    private GameObject m_kSoldierGo;

    /// <summary>
    /// Stores the identity, side and HP data, then starts Initialize on the game object's coroutine
    /// runner. The coroutine runs at once up to its first yield. While fighting it has no yield, so
    /// all units exist when the constructor returns.
    /// </summary>
    public Warrior(int gid,
                   ESIDE side,
                   float posx,
                   float posz,
                   float curHP,
                   float maxHP,
                   int form_id,
                   EMILITYPE mili,
                   int grid_id,
                   bool is_self,
                   int tech_level,
                   bool is_wall,
                   string form_key,
                   float scale)
    {
        if (shader_hash_id == -1)
        {
            shader_hash_id = Shader.PropertyToID("_Diffuse");
        }
        m_is_self = is_self;
        IsInitialized = false;
        IsWall = is_wall;
        GlobalID = gid;
        Side = side;
        m_fCurHP = curHP;
        m_fMaxHP = maxHP;
        m_eMiliType = mili;
        m_grid_id = grid_id;
        m_mili_second_key = form_key;
        // Fetched before Initialize starts, because _loadFormation and loadSoldireAudio draw from
        // this pool.
        m_kResourcePool = Game.Instance().GetBattlefield().GetResourcePool();

        if (Game.Instance().GetBattlefield().IsFighting())
        {
            Game.Instance().StartCoroutine(Initialize(posx, posz, form_id, mili, true, tech_level, is_wall, scale));
        }
        else
        {
            Game.Instance().StartCoroutine(Initialize(posx, posz, form_id, mili, false, tech_level, is_wall, scale));
        }
    }

    /// <summary>
    /// Only logs the global id when the object is collected; it frees nothing.
    /// </summary>
    ~Warrior()
    {
        Debug.Log("warrior " + GlobalID + " is destructed");
    }

    public bool IsSelf()
    {
        return m_is_self;
    }

    /// <summary>
    /// Any military type other than these three leaves FormationType unchanged.
    /// </summary>
    private void _SetFormatonType(EMILITYPE mili)
    {
        if (mili == EMILITYPE.MT_GONG)
        {
            FormationType = FORMATION_TYPE.FT_GONG;
        }
        else if (mili == EMILITYPE.MT_QIANG)
        {
            FormationType = FORMATION_TYPE.FT_QIANG;
        }
        else if (mili == EMILITYPE.MT_QI)
        {
            FormationType = FORMATION_TYPE.FT_QI;
        }
    }

    public static void ClearFlag()
    {
        ms_nLoadedUnit = 0;
    }

    /// <summary>
    /// Numbers the living followers 1, 2, 3… in list order; dead followers keep their old locked
    /// index. Example: followers 1–4 with follower 2 dead get 1→1, 3→2, 4→3.
    /// </summary>
    public void LockFormation()
    {
        m_bLockFormation = true;
        int idx = 1;
        for (int i = 1; i < m_lsUnits.Count; ++i)
        {
            if (m_lsUnits[i].GetDeath())
            {
                continue;
            }
            m_lsUnits[i].SetLockedIndex(idx++);
        }
    }

    public void UnLockFormation()
    {
        m_bLockFormation = false;
    }

    /// <summary>
    /// Reloads the slot offsets of m_nFormID, undoing an override set through SetFormation.
    /// </summary>
    public void RestoreFormation()
    {
        m_kFormation.SetOverridePos(Game.Instance().GetBattlefield().GetFormationManager().GetFormation(m_nFormID));
    }

    public void SetFormation(Vector3[] currentForm)
    {
        m_kFormation.SetOverridePos(currentForm);
    }

    /// <summary>
    /// When need_load is false, the model is first searched for by name in the scene. Otherwise, or
    /// if it is not found, the resource is loaded synchronously when the name is non-empty. An
    /// empty "NULLModel" object is the fallback, so callers never get null, and _CreateUnit checks
    /// for that name.
    /// </summary>
    UnityEngine.GameObject _LoadModelNew(string modelRes, bool need_load)
    {
        GameObject ret = null;
        if (!need_load)
        {
            ret = GameObject.Find(modelRes);
        }
        if (ret != null)
        {
            return ret;
        }
        if (modelRes != string.Empty)
        {
            ret = ResourceMgr.SyncLoadResource(modelRes);
        }
        
        if (ret == null)
        {
            ret = new GameObject("NULLModel");
        }
        return ret;
    }

    /// <summary>
    /// Builds the pool key from the form id, tech level and model count joined as strings, e.g.
    /// form 12, tech 3, count 4 gives "1234"; walls get a "wall:" prefix. A pooled group is reused
    /// whole. Otherwise one child is added per model that GetModelDetail accepts, in index order.
    /// Initialize reads these children back by index with GetChild(i).
    /// </summary>
    private GameObject _loadFormation(int form_id, EMILITYPE mili, int techLevel, bool is_wall, float scale = 1.0f)
    {
        BattleFormationManager form_mgr = Game.Instance().GetBattlefield().GetFormationManager();
        int count = form_mgr.GetFormationCount(form_id);
        string form_key = null;
        if (is_wall)
        {
            form_key = "wall:" + form_id.ToString() + techLevel.ToString() + count.ToString();
        }
        else
        {
            form_key = form_id.ToString() + techLevel.ToString() + count.ToString();
        }
        
        // Pooled groups come back already built, combined mesh included, so the loading loop below
        // is skipped.
        var from_pool = m_kResourcePool.get_warrior_from_pool(form_key);
        if (from_pool != null)
        {
            return from_pool;
        }
        GameObject group = new GameObject(form_key);
        string modelRes = string.Empty;
        string modelAIType = string.Empty;
        float attackHeight = 0f;
        float arrowSpeed = 0f;
        float arrowG = 0f;
        bool needLoad = false;
        bool canCombine = false;
        string matPath = string.Empty;
        string texPath = string.Empty;
        int arrow_id = 0;
        bool has_shadow = true;
        List<SkinnedMeshRenderer> list_soldire = new List<SkinnedMeshRenderer>();
        GameObject soldire_model = null;
        for (int i = 0; i < count; ++i)
        {
            if (!form_mgr.GetModelDetail(form_id,
                                         i,
                                         m_mili_second_key,
                                         ref modelRes,
                                         ref modelAIType,
                                         ref attackHeight,
                                         ref arrowSpeed,
                                         ref arrowG,
                                         ref needLoad,
                                         ref canCombine,
                                         ref matPath,
                                         ref texPath,
                                         ref arrow_id,
                                         ref has_shadow))
            {
                continue;
            }
            soldire_model = _LoadModelNew(modelRes, needLoad);
            soldire_model.transform.parent = group.transform;
            //BUG #57701 界面上选择战阵问题，上一个阵的大小会影响到下个阵的尺寸
            soldire_model.transform.localScale = soldire_model.transform.localScale * scale;
            // Only models flagged as combinable give their skinned renderers to the merged mesh.
            // The others render on their own.
            if (canCombine)
            {
                list_soldire.AddRange(soldire_model.GetComponentsInChildren<SkinnedMeshRenderer>(true));
            }
        }

        // The merged mesh gets fixed bounds of 20×5×20 around (0,1,0) and becomes the last child,
        // so the model children keep indices 0..count-1. Initialize looks it up by the child name
        // "CombinedSkinnedMesh".
        GameObject combined_models = VALSANEX.Graphic.SkinnedMeshCombiner.Combine(list_soldire, new Bounds(new Vector3(0f, 1f, 0f), new Vector3(20f, 5f, 20f)));
        combined_models.transform.parent = group.transform;
        return group;
    }

    /// <summary>
    /// Same as _loadFormation, but the caller supplies the model count instead of asking the
    /// formation manager, and scale is applied before parenting.
    /// </summary>
    private GameObject _loadSpecialFormation(int form_id, EMILITYPE mili, int techLevel, bool is_wall, int count, float scale = 1.0f)
    {
        BattleFormationManager form_mgr = Game.Instance().GetBattlefield().GetFormationManager();
        string form_key = null;
        if (is_wall)
        {
            form_key = "wall:" + form_id.ToString() + techLevel.ToString() + count.ToString();
        }
        else
        {
            form_key = form_id.ToString() + techLevel.ToString() + count.ToString();
        }
        
        var from_pool = m_kResourcePool.get_warrior_from_pool(form_key);
        if (from_pool != null)
        {
            return from_pool;
        }
        GameObject group = new GameObject(form_key);
        string modelRes = string.Empty;
        string modelAIType = string.Empty;
        float attackHeight = 0f;
        float arrowSpeed = 0f;
        float arrowG = 0f;
        bool needLoad = false;
        bool canCombine = false;
        string matPath = string.Empty;
        string texPath = string.Empty;
        int arrow_id = 0;
        bool has_shadow = true;
        List<SkinnedMeshRenderer> list_soldire = new List<SkinnedMeshRenderer>();
        GameObject soldire_model = null;
        for (int i = 0; i < count; ++i)
        {
            if (!form_mgr.GetModelDetail(form_id,
                                         i,
                                         m_mili_second_key,
                                         ref modelRes,
                                         ref modelAIType,
                                         ref attackHeight,
                                         ref arrowSpeed,
                                         ref arrowG,
                                         ref needLoad,
                                         ref canCombine,
                                         ref matPath,
                                         ref texPath,
                                         ref arrow_id,
                                         ref has_shadow))
            {
                continue;
            }
            soldire_model = _LoadModelNew(modelRes, needLoad);
            //BUG #57701 界面上选择战阵问题，上一个阵的大小会影响到下个阵的尺寸
            soldire_model.transform.localScale = soldire_model.transform.localScale * scale;
            soldire_model.transform.parent = group.transform;
            if (canCombine)
            {
                list_soldire.AddRange(soldire_model.GetComponentsInChildren<SkinnedMeshRenderer>(true));
            }
        }

        GameObject combined_models = VALSANEX.Graphic.SkinnedMeshCombiner.Combine(list_soldire, new Bounds(new Vector3(0f, 1f, 0f), new Vector3(20f,5f,20f)));
        combined_models.transform.parent = group.transform;
        return group;
    }

    private IEnumerator Initialize(float posx,
                                   float posz,
                                   int form_id,
                                   EMILITYPE mili,
                                   bool isFighting,
                                   int tech_level,
                                   bool is_wall,
                                   float scale)
    {
        m_nFormID = form_id;
        Vector3 init_pos = new Vector3(posx, 0f, posz);

        // Created first, because later setup and every Unit may refer to this warrior's attack
        // manager.
        m_kAttackMgr = new AttackTargetMgr(this);

        BattleFormationManager formationMgr = Game.Instance().GetBattlefield().GetFormationManager();
        BattlefieldArrowPool arrow_pool = Game.Instance().GetBattlefield().GetArrowPoolScript();
        // Arrows per unit shrink with the natural log of the model count: 2 models give
        // (int)(6/0.693)=8, 3 give 5, 20 give 2. One model or none takes the fixed 6, since ln 1
        // is 0.
        int modelCount = formationMgr.GetFormationCount(form_id);
        //reduce the arrows per unit if there are too many model units
        if (modelCount <= 1)
        {
            m_MaxArrowPerUnit = 6;
        }
        else
        {
            m_MaxArrowPerUnit = (int)(6 / Math.Log(modelCount));
        }

        // Red faces +X and every other side faces −X, matching the facing set at the end of this
        // coroutine.
        m_kFormation = new Formation(init_pos,
                    Side == ESIDE.SIDE_RED ? Vector3.right : Vector3.left,
                    modelCount,
                    Game.Instance().GetBattlefield().GetFormationManager().GetFormation(form_id));

        _SetFormatonType(mili);

        // Per-warrior root under the battlefield's soldier root; the model group, audio and any
        // added FadeBlackCtrl hang under it.
        Transform group = new GameObject("warrior" + GlobalID).transform;
        group.parent = Game.Instance().GetBattlefield().m_kSoldrieRoot.transform;

        GameObject soldier_go = _loadFormation(form_id, mili, tech_level, is_wall, scale);
        m_kSoldierGo = soldier_go;
        soldier_go.transform.parent = group;

        m_lstAvailableUnit = new List<bool>();
        string modelRes = string.Empty;
        string modelAIType = string.Empty;
        // Start value for the ref argument of the first GetModelDetail call.
        float attackHeight = 1.8f;
        float arrowSpeed = 0f;
        float arrowG = 0f;
        bool needLoad = false;
        bool canCombine = false;
        string matPath = string.Empty;
        string texPath = string.Empty;
        string combineMatPath = string.Empty;
        string combineTexPath = string.Empty;
        int arrow_id = 0;
        bool has_shadow = true;
        for (int i = 0; i < modelCount; ++i)
        {
            if (!formationMgr.GetModelDetail(form_id,
                                             i,
                                             m_mili_second_key,
                                             ref modelRes,
                                             ref modelAIType,
                                             ref attackHeight,
                                             ref arrowSpeed,
                                             ref arrowG,
                                             ref needLoad,
                                             ref canCombine,
                                             ref matPath,
                                             ref texPath,
                                             ref arrow_id,
                                             ref has_shadow))
            {
                continue;
            }
            // The first combinable model fixes the shared material and texture. A later model with
            // a different pair only logs an error and the first pair is kept, because all
            // combinable models share one merged renderer.
            if (canCombine)
            {
                if (combineMatPath != string.Empty
                    && (combineMatPath != matPath || combineTexPath != texPath))
                {
                    Debug.LogError("Formation contains differnt combineMat or tex, id:" + form_id + "|new mat:" + matPath + "_" + combineMatPath
                        + "|new tex:" + texPath + "==" + combineTexPath);
                }
                else
                {
                    combineMatPath = matPath;
                    combineTexPath = texPath;
                }
            }
            // Relies on the child at index i being model i.
            GameObject soldire_model = soldier_go.transform.GetChild(i).gameObject;
            // Every follower gets a "not free" flag; the commander at index 0 has none.
            if (i != 0)
            {
                m_lstAvailableUnit.Add(false);
            }

            Unit unit = _CreateUnit(arrow_pool,
                                    modelAIType,
                                    soldire_model,
                                    i,
                                    mili,
                                    attackHeight,
                                    arrowSpeed,
                                    arrowG,
                                    arrow_id);

            //静态模型位置不能重置
            if (!modelAIType.Contains("Static"))
            {
                soldier_go.transform.GetChild(i).position = init_pos;
            }

            if (unit != null)
            {
                // Model 0 becomes the commander and starts with the spawn point as its target;
                // followers get their targets from UpdateFormationPosition.
                if (i == 0)
                {
                    AddUnit(unit, Side, true, isFighting);
                    unit.SetTargetPos(init_pos);
                }
                else
                {
                    AddUnit(unit, Side, false, isFighting);
                }
            }
        }
        
        // When any model was combinable, the merged mesh is shown at the spawn point on layer 16
        // with the shared material and a pooled texture. Find(...).gameObject assumes
        // _loadFormation created that child.
        if (combineMatPath != string.Empty)
        {
            m_kCombinedMesh = soldier_go.transform.Find("CombinedSkinnedMesh").gameObject;
            m_kCombinedMesh.SetActive(true);
            m_kCombinedMesh.transform.position = init_pos;
            m_kCombinedMesh.layer = 16;
            Renderer r = m_kCombinedMesh.GetComponentInChildren<Renderer>();
            r.material = VALSANEX.ResourceMgr.SyncLoadMaterial(combineMatPath);
            if (r.material != null)
            {
                r.material.SetTexture(shader_hash_id,
                    m_kResourcePool.get_res_from_pool<Texture>(combineTexPath, false));
            }
            // The material's fade renderer is attached to the control only when no control exists
            // yet.
            if (m_kFadeBlackCtrl == null)
            {
                m_kFadeBlackCtrl = soldier_go.GetComponent<FadeBlackCtrl>();
                if (m_kFadeBlackCtrl == null)
                {
                    m_kFadeBlackCtrl = group.gameObject.AddComponent<FadeBlackCtrl>();
                }
                m_kFadeBlackCtrl.AddFadeMaterial(r.material);
            }
        }
        else
        {
            // With nothing combined, the commander's own object stands in for the merged mesh.
            // Later moves of m_kCombinedMesh, such as those in OnFrameEnd and
            // SetPositionAndRotation, then move the commander's model.
            m_kCombinedMesh = m_kCommander.GetGameObject();
            if (m_kFadeBlackCtrl == null)
            {
                m_kFadeBlackCtrl = soldier_go.GetComponent<FadeBlackCtrl>();
                Renderer r = m_kCombinedMesh.GetComponentInChildren<Renderer>();
                if (r != null)
                {
                    if (m_kFadeBlackCtrl == null)
                    {
                        m_kFadeBlackCtrl = group.gameObject.AddComponent<FadeBlackCtrl>();
                    }
                    m_kFadeBlackCtrl.AddFadeMaterial(r.material);
                }
            }
        }
        // has_shadow holds the value from the last successful GetModelDetail call in the loop
        // above.
        if (has_shadow)
        {
            PlanarShadow shadow = PlanarShadows.EnableShadowOnGameObject(m_kCombinedMesh, true, QualityLevel.Low);
            if (shadow != null)
            {
                shadow.ShadowColor = new Color(0.2f, 0.2f, 0.2f, 0.6f);
                shadow.SHADOW_ATTITUDE_OFFSET = 0.1f;
            }
        }
        // Runs after every unit is added, so the divisor is the full unit count.
        CaculateHpPerSoldire();
        loadSoldireAudio(mili, group);

        // The only yield: outside a fight the rest of the setup waits one frame, so IsInitialized
        // and registration come later.
        if (!isFighting)
        {
            yield return null;
        }

        //三国绘卷到武林联盟时，没有重设军队朝向看上去有动作残留，所以这里发射黑，开始动作
        SetPositionAndRotation(GetPos(), GetPos() + (Side == ESIDE.SIDE_RED ? Vector3.right : Vector3.left));

        // Set only after the facing reset above, so other code sees a fully placed group.
        IsInitialized = true;
        Game.Instance().GetBattlefield().GetFormationManager().RegisterWarrior(Side, this);
    }

    /// <summary>
    /// Adds and sets up an ArrowAnimEvent when arrowID is nonzero, then chooses the Unit subclass
    /// from modelAIType. "BOSS", "NPC", "ThrowBoss" and "ThrowNPC" must match exactly. "AnimNPC",
    /// "WALL" and "DOOR" are substring tests, checked in that order, and "Static" in the type turns
    /// off the last constructor flag. An unknown type falls back to NPC.
    /// </summary>
    private Unit _CreateUnit(BattlefieldArrowPool arrow_pool,
                             string modelAIType,
                             GameObject kSoldire,
                             int i,
                             EMILITYPE mili,
                             float attackHeight,
                             float arrowSpeed,
                             float arrowG,
                             int arrowID)
    {
        Unit unit = null;
        if (arrowID != 0)
        {
            ArrowAnimEvent arrowEvent = kSoldire.GetComponent<ArrowAnimEvent>();
            if (arrowEvent == null)
            {
                arrowEvent = kSoldire.AddComponent<ArrowAnimEvent>();
            }
            arrowEvent.Init(this, arrow_pool, arrowID, attackHeight, arrowSpeed, arrowG);
        }
        if (modelAIType == "BOSS")
        {
            unit = new BOSS(kSoldire, this, i, mili);
        }
        else if (modelAIType == "NPC")
        {
            unit = new NPC(kSoldire, this, i, mili);
        }
        else if (modelAIType.Contains("AnimNPC"))
        {
            // "NonAnimNPC" also contains "AnimNPC", so it must be tested inside this branch to be
            // told apart.
            if (modelAIType.Contains("NonAnimNPC"))
            {
                // Passes whether the model is the placeholder made by _LoadModelNew.
                unit = new StaticArrowNPC(kSoldire, this, i, mili, kSoldire.name == "NULLModel", !modelAIType.Contains("Static"));
            }
            else
            {
                unit = new StaticNPC(kSoldire, this, i, mili);
            }
        }
        else if (modelAIType.Contains("WALL"))
        {
            unit = new StaticWall(kSoldire, this, i, mili, !modelAIType.Contains("Static"));
        }
        else if (modelAIType.Contains("DOOR"))
        {
            unit = new StaticDoor(kSoldire, this, i, mili, !modelAIType.Contains("Static"));
        }
        else if (modelAIType == "ThrowBoss")
        {
            // Throwing types are a plain BOSS or NPC plus the BulletThrow found under the model. A
            // missing component is only logged, and the unit then has no throw.
            unit = new BOSS(kSoldire, this, i, mili);
            var husong_throw = kSoldire.GetComponentInChildren<BulletThrow>(true);
            if (husong_throw != null)
            {
                unit.m_kThrow = husong_throw;
            }
            else
            {
                Debug.LogError("Warrior_" + GlobalID + ":THROW component find fail." + kSoldire.name);
            }
        }
        else if (modelAIType == "ThrowNPC")
        {
            unit = new NPC(kSoldire, this, i, mili);
            var husong_throw = kSoldire.GetComponentInChildren<BulletThrow>(true);
            if (husong_throw != null)
            {
                unit.m_kThrow = husong_throw;
            }
            else
            {
                Debug.LogError("Warrior_" + GlobalID + ":THROW component find fail." + kSoldire.name);
            }
        }
        else
        {
            // 没有检测到模型类型时给默认值，防止只有动作文件；
            unit = new NPC(kSoldire, this, i, mili);
        }
        return unit;
    }

    /// <summary>
    /// Before first use, the GA_WIN/GA_DEAD guard blocks every change. Then the action is stored by
    /// the GA_NONE rule on m_eCurrentSecondAction. Finally GA_DEAD kills the whole group, and the
    /// tower and turret firing actions loop "attack" on all units.
    /// </summary>
    public void SetAction(WarriorGroupAction eAction)
    {
        if (m_eCurrentAction == WarriorGroupAction.GA_WIN || m_eCurrentAction == WarriorGroupAction.GA_DEAD)
        {
            return;
        }
        
        if (m_eCurrentSecondAction == WarriorGroupAction.GA_NONE)
        {
            m_eCurrentAction = eAction;
            m_eCurrentSecondAction = eAction;

        }
        else
        {
            m_eCurrentSecondAction = eAction; 
        }
        
        
        m_bRecvAction = true;

        // SetHP(0, 1) drives the alive count to 0. With 5 units, HP per soldier becomes 0.2 and
        // ceil(0/0.2)=0, so all 4 followers die; the commander, which SetHP never touches, is
        // killed on the next line.
        if (eAction == WarriorGroupAction.GA_DEAD)
        {
            SetHP(0, 1);
            m_lsUnits[0].SetDeath();
            // In single player each death is broadcast with the unit index; here 0 stands for the
            // commander.
            if (!Game.Instance().GetBattlefield().IsMultiPlayer())
            {
                MessageHelper.Broadcast<int, int>(MessageName.MN_SoldireDead, GlobalID, 0);
            }
        }
        else if (eAction == WarriorGroupAction.GA_TOWER_SHEJI)
        {
            // Plays on every unit, dead ones included.
            foreach (Unit unit in m_lsUnits)
            {
                unit.GetGameObject().CrossfadeAnimation("attack", true);
            }
        }
        else if (eAction == WarriorGroupAction.GA_TURRET_SHEJI)
        {
            foreach (Unit unit in m_lsUnits)
            {
                unit.GetGameObject().CrossfadeAnimation("attack", true);
            }
        }
    }

    public void CloseActionAudio()
    {
        if (m_kSoldireAudio != null)
        {
            m_kSoldireAudio.SetActive(false);
        }
    }

    public void SetActionAudio(string audioName)
    {
        if (m_kSoldireAudio != null)
        {
            m_kSoldireAudio.PlaySound(audioName);
        }
    }

    public void SetActionAudioVolume(float volume)
    {
        if (m_kSoldireAudio != null)
        {
            m_kSoldireAudio.SetVolume(volume);
        }
    }

    public WarriorGroupAction GetAction()
    {
        return m_eCurrentAction;
    }

    public WarriorGroupAction GetSecondAction()
    {
        return m_eCurrentSecondAction;
    }

    /// <summary>
    /// Takes an audio prefab instance from the pool and records it for return in ReleaseResource.
    /// If the pool gives nothing, m_kSoldireAudio stays null and the audio setters do nothing.
    /// </summary>
    private void loadSoldireAudio(EMILITYPE mili, Transform parent)
    {
        var prefab = m_kResourcePool.get_res_from_pool<GameObject>("BattleField/SoldireAudioPrefab", true);
        if (prefab != null)
        {
            m_kResourceObjects.Add(new BattleResourcePool.PairInfo("BattleField/SoldireAudioPrefab", prefab));
            m_kSoldireAudio = prefab.GetComponent<SoldireAudio>();
            m_kSoldireAudio.Init(mili);
            m_kSoldireAudio.transform.parent = parent;
        }
    }

    /// <summary>
    /// Hands any current group effect back to the pool and drops it from the tracking list.
    /// Breaking right after Remove keeps the foreach from going on over a changed list. A null or
    /// empty path leaves the group with no effect. A new effect starts hidden, and updateEffect
    /// decides when to show it.
    /// </summary>
    public void LoadEffect(string zhanfaFx)
    {
        if (m_kGroupEffect != null)
        {
            foreach (var pair in m_kResourceObjects)
            {
                if (pair.obj == m_kGroupEffect)
                {
                    m_kResourcePool.return_res_to_pool(pair);
                    m_kResourceObjects.Remove(pair);
                    break;
                }
            }
            m_kGroupEffect = null;
            m_kGroupTransform = null;
        }
        
        if (!string.IsNullOrEmpty(zhanfaFx))
        {
            var fx = m_kResourcePool.get_res_from_pool<GameObject>(zhanfaFx, true);
            if(fx != null)
            {
                m_kGroupEffect = fx;
                m_kResourceObjects.Add(new BattleResourcePool.PairInfo(zhanfaFx, fx));
                m_kGroupTransform = m_kGroupEffect.transform;
                m_kGroupEffect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Before any action has arrived, the effect is shown 3 units ahead of the commander with the
    /// commander's rotation. Afterwards it is hidden while the commander is dead or the group is
    /// out of control. Otherwise it is shown and placed only for GA_MOVE or GA_ASSAULT.
    /// </summary>
    private void updateEffect()
    {
        if (m_kGroupEffect == null)
        {
            return;
        }
        

        //还没接受过动作信息(下一个动作到来)
        if (!m_bRecvAction)
        {
            if (!m_kGroupEffect.activeSelf)
            {
                m_kGroupEffect.SetActive(true);
            }
            m_kGroupTransform.position = m_kCommander.GetPos() + m_kCommander.GetTransform().forward * 3.0f;
            m_kGroupTransform.rotation = m_kCommander.GetTransform().rotation;
        }
        else
        {
            if ((m_kCommander != null && m_kCommander.GetDeath())
                || IsOutOfControl())
            {
                if (m_kGroupEffect.activeSelf)
                {
                    m_kGroupEffect.SetActive(false);
                }
                return;
            }

            if (m_kCommander != null)
            {
                if (m_eCurrentAction == WarriorGroupAction.GA_MOVE || m_eCurrentAction == WarriorGroupAction.GA_ASSAULT)
                {
                    if (!m_kGroupEffect.activeSelf)
                    {
                        m_kGroupEffect.SetActive(true);
                    }
                    m_kGroupTransform.position = m_kCommander.GetPos() + m_kCommander.GetTransform().forward * 3.0f;
                    m_kGroupTransform.rotation = m_kCommander.GetTransform().rotation;
                }
                else
                {
                    if (m_kGroupEffect.activeSelf)
                    {
                        m_kGroupEffect.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the commander of a red group added outside a fight gets a BoxCollider. Its size is
    /// taken from the grid cache or from the CSV row as twice fStepX and fStepZ: fStepX 3 and
    /// fStepZ -2 give (6, 1, 4). With no CSV row the collider keeps its default size and nothing is
    /// cached. OnBattleStarted removes this collider.
    /// </summary>
    private void AddUnit(Unit kUnit, ESIDE eSide, bool bIsCommander, bool isFighting)
    {
        m_lsUnits.Add(kUnit);
        if (bIsCommander)
        {
            m_kCommander = kUnit;
            if (eSide == ESIDE.SIDE_RED && !isFighting)
            {
                BoxCollider collider2 = m_kCommander.GetGameObject().AddComponent<BoxCollider>();
                if (csv_grid_items.ContainsKey(m_grid_id))
                {
                    float weight = Mathf.Abs(csv_grid_items[m_grid_id].x);
                    float high = Mathf.Abs(csv_grid_items[m_grid_id].y);
                    collider2.size = new Vector3(weight, 1f, high);
                }
                else
                {
                    LuaInterface.LuaTable gradeTable = ScriptMgr.Instance().FindCsvItem("CSVBattlefieldMgr", m_grid_id);
                    if (gradeTable != null)
                    {
                        float weight = Mathf.Abs(gradeTable.GetFloatValue("fStepX") * 2);
                        float high = Mathf.Abs(gradeTable.GetFloatValue("fStepZ") * 2);
                        collider2.size = new Vector3(weight, 1f, high);
                        csv_grid_items.Add(m_grid_id, new Vector2(weight, high));
                        gradeTable.Dispose();
                    }

                }
            }
        }
    }

    /// <summary>
    /// Velocity is displacement over time. Moving from (0,0,0) to (10,0,4) in 2 s gives (5,0,2).
    /// fTime must be nonzero.
    /// </summary>
    public void CommanderGoto(Vector3 kNewPos, float fTime)
    {
        m_kCommander.SetTargetPos(kNewPos);
        Vector3 velocity = (kNewPos - m_kCommander.GetPos()) / fTime;
        m_kCommander.SetVel(velocity);
    }

    /// <summary>
    /// Snaps the commander and the merged mesh to pos and recomputes follower targets (skipped
    /// while out of control). It then turns every unit toward lookAtPos − pos.
    /// </summary>
    public void SetPositionAndRotation(Vector3 pos, Vector3 lookAtPos)
    {
        m_kCommander.SetTargetPos(pos);
        m_kCommander.GetGameObject().transform.position = pos;
        m_kCombinedMesh.transform.position = pos;
        UpdateFormationPosition();
        foreach (Unit unit in m_lsUnits)
        {
            unit.SetPosAndRotate(lookAtPos - pos);
        }
    }

    /// <summary>
    /// Example: max HP 1000 with 10 units gives 100 HP per soldier. The count includes the
    /// commander.
    /// </summary>
    private void CaculateHpPerSoldire()
    {
        m_fHPPerSoldire = m_fMaxHP / m_lsUnits.Count;
    }

    public EMILITYPE GetMilitype()
    {
        return m_eMiliType;
    }

    public int GetUnitCount()
    {
        return m_lsUnits.Count;
    }

    public Unit GetUnitAt(int nIndex)
    {
        return m_lsUnits[nIndex];
    }

    /// <summary>
    /// Culls only in multiplayer, then updates every unit, the effect and the bounds. It returns
    /// false exactly once after ReadyReleaseResource, and true again after that.
    /// </summary>
    public bool Update(float fDelta)
    {
        if (Game.Instance().GetBattlefield().IsMultiPlayer())
        {
            Cull();
        }      
        int unit_count = m_lsUnits.Count;
        for (int i = 0; i < unit_count; ++i)
        {
            m_lsUnits[i].Update(fDelta);
        }
        updateEffect();
        _UpdateBound();
        if (m_bReleasing)
        {
            m_bReleasing = false;
            return false;
        }
        return true;
    }

    public Unit GetCommander()
    {
        return m_kCommander;
    }

    /// <summary>
    /// Dizzy, knocked back, assaulting and casting groups skip normal formation updates (unless
    /// forced) and hide the group effect.
    /// </summary>
    public bool IsOutOfControl()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_DIZZY
            || m_eCurrentAction == WarriorGroupAction.GA_BACK
            || m_eCurrentAction == WarriorGroupAction.GA_ASSAULT
            || m_eCurrentAction == WarriorGroupAction.GA_CASTING;
    }

    //不更新Commander的位置
    public void UpdateFormationPosition(bool bForced = false)
    {
        // bForced lets a caller re-place followers even while the group is out of control.
        if (IsOutOfControl() && !bForced)
        {
            return;
        }

        // Slots are recomputed from the commander's current position and direction.
        m_kFormation.SetCammanderPosAndDir(m_kCommander.GetPos(), m_kCommander.GetDir());
        // Locked followers keep their locked slot. During hand-to-hand combat a dead follower
        // keeps slot i and does not advance idx, so with follower 2 dead, follower 1 takes slot 1,
        // follower 2 slot 2 and follower 3 slot 2 as well. In every other case idx just counts up.
        int idx = 1;
        for (int i = 1; i < m_lsUnits.Count; ++i)
        {
            //锁阵时，单位不能死亡脱阵
            if (m_bLockFormation)
            {
                m_lsUnits[i].SetTargetPos(m_kFormation.GetPosG(m_lsUnits[i].GetLockedIndex()));
            }
            //重复使用战斗技能后，可能有部分人死亡，为了确保动作结束时军队血量和模型数量正确，
            //此部分不参与正常的排阵
            else if (m_eCurrentAction == WarriorGroupAction.GA_HAND2HAND_ATTACK
                && m_lsUnits[i].GetDeath())
            {
                m_lsUnits[i].SetTargetPos(m_kFormation.GetPosG(i));
            }
            else
            {
                m_lsUnits[i].SetTargetPos(m_kFormation.GetPosG(idx++));
            }
        }
    }

    //因AI网络问题，需要立即达到，此处的处理不影响离线
    public void ForceArrive()
    {
        // Followers are snapped to their locked-index slot whether or not the formation is locked.
        m_kCommander.GetTransform().position = m_kCommander.GetTargetPos();
        for (int i = 1; i < m_lsUnits.Count; ++i)
        {
            m_lsUnits[i].GetTransform().position = m_kFormation.GetPosG(m_lsUnits[i].GetLockedIndex());
        }
    }

    /// <summary>
    /// Targets build up until OnFrameEnd fires them all at once.
    /// </summary>
    public void AddShotTarget(Vector3 kTarget)
    {
        m_shot_targets.Add(kTarget);
    }

    /// <summary>
    /// Keeps only the latest throw target; OnFrameEnd uses it but does not clear it.
    /// </summary>
    public void AddThrowTarget(Transform t)
    {
        m_throw_target = t;
    }

    private List<Vector3> m_shot_targets = new List<Vector3>();

    /// <summary>
    /// If any shot targets were queued, each living unit fires at all of them and throws at the
    /// stored throw target. The first target is kept in m_kAttackPos. A new list replaces the old
    /// one instead of clearing it, so the list passed to the units is left unchanged. Then the
    /// merged mesh follows the commander and the second action is reset.
    /// </summary>
    public void OnFrameEnd()
    {
        if (m_shot_targets.Count > 0)
        {
            for (int i = 0, icount = m_lsUnits.Count; i < icount; i++)
            {
                if (m_lsUnits[i].GetDeath())
                {
                    continue;
                }
                m_lsUnits[i].LongDistanceAttack(m_shot_targets);
                m_lsUnits[i].ThrowAttack(m_throw_target);
            }
            m_kAttackPos = m_shot_targets[0];
            m_shot_targets = new List<Vector3>();
        }

        m_kCombinedMesh.transform.position = m_kCommander.GetPos();
        // GA_NONE lets the first SetAction of the next frame set the primary action again.
        m_eCurrentSecondAction = WarriorGroupAction.GA_NONE;
    }

    /// <summary>
    /// Spreads a total over all units, dead ones included, and clamps to [1, m_MaxArrowPerUnit].
    /// Example: 100 arrows over 10 units with a cap of 2 gives 2; 5 arrows over 10 units gives 0,
    /// raised to 1. With no units the previous value stays.
    /// </summary>
    public void SetArrowCount(int count)
    {
        if (m_lsUnits.Count == 0)
        {
            return;
        }
        int averageCount = count / m_lsUnits.Count;
        if (averageCount > m_MaxArrowPerUnit)
        {
            m_ArrowFinalCount = m_MaxArrowPerUnit;
        }
        else if (averageCount > 0)
        {
            m_ArrowFinalCount = averageCount;
        }
        else
        {
            m_ArrowFinalCount = 1;
        }
    }

    public int GetArrowCount()
    {
        return m_ArrowFinalCount;
    }

    /// <summary>
    /// Wraps the single target in a one-item list and aims every living unit at it.
    /// </summary>
    public void SetLongDistanceAttackTarget(Vector3 kTarget)
    {
        int nCount = m_lsUnits.Count;
        List<Vector3> kList = new List<Vector3>();
        kList.Add(kTarget);
        for (int i = 0; i < nCount; ++i)
        {
            if (m_lsUnits[i].GetDeath())
            {
                continue;
            }
            m_lsUnits[i].LongDistanceAttack(kList);
        }
    }

    /// <summary>
    /// The count includes the commander.
    /// </summary>
    public int GetAliveCount()
    {
        int nValidCount = 0;
        for (int i = 0, len = m_lsUnits.Count; i < len; ++i)
        {
            if (m_lsUnits[i].GetDeath())
            {
                continue;
            }
            ++nValidCount;
        }
        return nValidCount;
    }

    /// <summary>
    /// Counts the living units among the first index entries. Example: index 3 with unit 1 dead
    /// counts units 0 and 2 and returns 2. Zero or a negative index returns 0.
    /// </summary>
    public int GetAliveUnitIndex(int index)
    {
        int idx = 0;
        foreach (var unit in m_lsUnits)
        {
            if (index-- <= 0)
            {
                break;
            }
            if (!unit.GetDeath())
            {
                idx++;
            }
        }
        return idx;
    }

    public float GetCurHPRatio()
    {
        return m_fCurHP / m_fMaxHP;
    }

    //计算增兵影响
    public void SetHP(float curHP, float maxHP)
    {
        // A new max changes HP per soldier before the alive count is derived.
        if (maxHP != m_fMaxHP)
        {
            m_fMaxHP = maxHP;
            CaculateHpPerSoldire();
        }
        m_fCurHP = curHP;

        // Example: 100 HP per soldier and curHP 350 give ceil(3.5)=4 living units, commander
        // included. Negative HP is clamped to 0.
        int nAliveCount = Mathf.Max(0, Mathf.CeilToInt(m_fCurHP / m_fHPPerSoldire));
        int nNeedChange = GetAliveCount() - nAliveCount;
        // Too few alive: dead followers are revived in list order. Without a lock they fill slots
        // from the new alive count down, e.g. 4 needed with 2 alive gives nNeedChange −2, so slot
        // 2 and then slot 3. The commander at index 0 is never changed here.
        if (nNeedChange < 0)
        {
            for (int i = 1; i < m_lsUnits.Count; ++i)//除了Commander（索引是0）
            {
                if (nNeedChange == 0)
                {
                    break;
                }
                if (m_lsUnits[i].GetDeath())
                {
                    Vector3 offert = Vector3.zero;
                    if (m_bLockFormation)
                    {
                        offert = m_kFormation.GetPosG(m_lsUnits[i].GetLockedIndex());
                    }
                    else
                    {
                        offert = m_kFormation.GetPosG(nAliveCount + nNeedChange);
                    }
                    
                    m_lsUnits[i].Revive(offert, m_lsUnits[0].GetDir());                  
                    m_lstAvailableUnit[i - 1] = false;
                    ++nNeedChange;
                }
            }
        }
        else if (nNeedChange > 0)
        {
            // Too many alive: the first living followers in list order die, their flags are marked
            // free, and in single player each death is broadcast with its unit index. Both loops
            // stop early if the list runs out of candidates.
            for (int i = 1; i < m_lsUnits.Count; ++i)
            {
                if (nNeedChange == 0)
                {
                    break;
                }
                if (!m_lsUnits[i].GetDeath())
                {
                    m_lsUnits[i].SetDeath();
                    m_lstAvailableUnit[i - 1] = true;
                    if (!Game.Instance().GetBattlefield().IsMultiPlayer())
                    {
                        MessageHelper.Broadcast<int, int>(MessageName.MN_SoldireDead, GlobalID, i);
                    }             
                    --nNeedChange;
                }
            }
        }
    }

    //当血量改善时，如果没有可用位置，则技能将失效 
    public bool GetAvailableUnit(ref Vector3 pos)
    {
        // Returns the target position of the first follower that SetHP freed and consumes that
        // flag, so each freed slot is handed out at most once.
        for (int i = 0; i < m_lstAvailableUnit.Count; ++i)
        {
            if (m_lstAvailableUnit[i])
            {
                pos = m_lsUnits[i + 1].GetTargetPos();
                m_lstAvailableUnit[i] = false;
                return true;
            }
        }
        return false;
    }

    public void PauseAnimation()
    {
        for (int i = 0, icount = m_lsUnits.Count; i < icount; ++i)
        {
            m_lsUnits[i].PauseAnimation();
        }
    }

    public void ResumeAnimation()
    {
        for (int i = 0, icount = m_lsUnits.Count; i < icount; ++i)
        {
            m_lsUnits[i].ResumeAnimation();
        }
    }

    public void Pause()
    {
        for (int i = 0, icount = m_lsUnits.Count; i < icount; ++i)
        {
            m_lsUnits[i].Pause();
        }
    }

    public void Resume()
    {
        for (int i = 0, icount = m_lsUnits.Count; i < icount; ++i)
        {
            m_lsUnits[i].Resume();
        }
    }

    public AttackTargetMgr GetAttackTargetMgr()
    {
        return m_kAttackMgr;
    }

    /// <summary>
    /// Sets the flag and the direction on every unit, dead ones included.
    /// </summary>
    public void SetSufferTuji(Vector3 kTujiDir)
    {
        int nSoliderCount = m_lsUnits.Count;
        for (int i = 0; i < nSoliderCount; ++i)
        {
            Unit unit = m_lsUnits[i];
            unit.SetSufferTuji(true);
            unit.SetSufferTujiDir(kTujiDir);

        }
    }

    public void SetSufferYingji()
    {
        int nSoliderCount = m_lsUnits.Count;
        for (int i = 0; i < nSoliderCount; ++i)
        {
            Unit unit = m_lsUnits[i];
            unit.SetSufferYingji(true);
        }
    }

    /// <summary>
    /// Marks every unit as trapped and pushes it toward target_pos over backTime.
    /// </summary>
    public void SetBackInfo(Vector3 target_pos, float backTime)
    {
        int nSoliderCount = m_lsUnits.Count;
        for (int i = 0; i < nSoliderCount; ++i)
        {
            Unit unit = m_lsUnits[i];
            unit.SetSufferTrap(true);
            unit.SetBackDir(target_pos, backTime);
        }
    }

    /// <summary>
    /// Also saves the commander's current velocity, which ResetVelAfterAssault restores after the
    /// assault.
    /// </summary>
    public void SetAssaultInfo(int targetId = 0, float time = 0f, float targetOffset = 0f)
    {
        m_nAssaultTargetId = targetId;
        m_fAssaultTime = time;
        m_fAssaultOffset = targetOffset;

        m_velBeforeAssault = GetCommander().GetVel();
    }

    /// <summary>
    /// Sets the dancing flag and casting period on every unit, dead ones included.
    /// </summary>
    public void SetCastingInfo(bool isDancing, float period)
    {
        int size = m_lsUnits.Count;
        for (int i = 0; i < size; ++i)
        {
            Unit unit = m_lsUnits[i];
            unit.SetDancing(isDancing);
            unit.SetCastingPeriod(period);
        }
    }

    public void SetRecvFadeMSG(bool bRecv)
    {
        if (m_kFadeBlackCtrl != null)
        {
            m_kFadeBlackCtrl.SetRecieveMSG(bRecv);
        }
    }

    public void SetFadeType(FadeBlackCtrl.FadeOP eType)
    {
        if (m_kFadeBlackCtrl != null)
        {
            m_kFadeBlackCtrl.SetFadeOp(eType);
        }
    }

    public Vector3 GetPos()
    {
        return m_kCommander.GetPos();
    }

    public float GetPosX()
    {
        return m_kCommander.GetPosX();
    }

    public float GetPosZ()
    {
        return m_kCommander.GetPosZ();
    }

    /// <summary>
    /// Averages the commander's actual position with the target positions of living followers. A
    /// commander at (0,0,0) with followers aimed at (2,0,0) and (4,0,0) gives (2,0,0).
    /// </summary>
    public Vector3 GetCentroidPos()
    {
        Vector3 pos = m_lsUnits[0].GetPos();
        int nPosCount = 1;
        for (int i = 1; i < m_lsUnits.Count; ++i)
        {
            if (m_lsUnits[i].GetDeath())
            {
                continue;
            }
            pos += m_lsUnits[i].GetTargetPos();
            ++nPosCount;
        }
        return pos / nPosCount;
    }

    /// <summary>
    /// Returns every tracked pooled object and empties the unit list. It hides the merged mesh,
    /// which is the commander model when nothing was combined. It returns the model group to the
    /// warrior pool except for walls, clears the attack manager and unregisters from the formation
    /// manager.
    /// </summary>
    public void ReleaseResource()
    {
        foreach (var pair in m_kResourceObjects)
        {
             m_kResourcePool.return_res_to_pool(pair);
        }
        m_lsUnits.Clear();
        m_kCombinedMesh.SetActive(false);
        if (!IsWall)
        {
            m_kResourcePool.return_warrior_to_pool(m_kSoldierGo.name, m_kSoldierGo);
        }
        m_kAttackMgr.Clear();
        Game.Instance().GetBattlefield().GetFormationManager().UnregisterWarrior(Side, this);
    }

    private void _UpdateBound()
    {
        m_kBounds.center = m_kCommander.GetPos();
        // The size is fixed at 10×5×10 whatever the unit count.
        m_kBounds.size = new Vector3(10, 5, 10);
    }

    public void Cull()
    {
        // The battlefield also writes the squared-distance value read by GetSqrtCullDist.
        if (Game.Instance().GetBattlefield().CullBounds(m_kBounds, ref m_fSqrtCullDist))
        {
            m_eCullState = eWarriorCullState.Cull_In_Frustum;
        }
        else
        {
            m_eCullState = eWarriorCullState.Cull_Out_Frustum;
        }
    }

    public eWarriorCullState GetCullState()
    {
        return m_eCullState;
    }

    public float GetSqrtCullDist()
    {
        return m_fSqrtCullDist;
    }

    public void BeginFight()
    {
    }

    /// <summary>
    /// Switches to the formation of formID, snaps the group back to its side's facing and swaps the
    /// group effect. When isOn is set, archers play the long-range attack: with 10 units and a cap
    /// of 2, SetArrowCount(100) gives 2 arrows each, aimed longAttackDist ahead of the commander.
    /// Other troop types play "attack" once.
    /// </summary>
    public void SetZhanfa(bool isOn, int formID, string fxPath, float longAttackDist = 20.0f)
    {
        m_nFormID = formID;
        m_kFormation.SetOverridePos(Game.Instance().GetBattlefield().GetFormationManager().GetFormation(formID));
        SetPositionAndRotation(GetPos(), GetPos() + (Side == ESIDE.SIDE_RED ? Vector3.right : Vector3.left));
        LoadEffect(fxPath);
        if (isOn)
        {
            if (m_eMiliType == EMILITYPE.MT_GONG)
            {
                PlayAnimationOnce("longdist_attack", true);
                SetArrowCount(100);
                SetLongDistanceAttackTarget(GetPos() + m_kCommander.GetGameObject().transform.forward * longAttackDist);
            }
            else
            {
                PlayAnimationOnce("attack");
            }
        }
    }

    /// <summary>
    /// Removes the placement collider added by AddUnit, if there is one.
    /// </summary>
    public void OnBattleStarted()
    {
        BoxCollider collider2 = m_kCommander.GetGameObject().GetComponent<BoxCollider>();
        if (collider2 != null)
        {
            GameObject.Destroy(collider2);
        }

    }

    public void PlayAnimationOnce(string animation, bool isLongDistAttack = false)
    {
        for (int i = 0, icount = m_lsUnits.Count; i < icount; ++i)
        {
            m_lsUnits[i].PlayAnim(animation, false, true, isLongDistAttack);
        }
    }

    public void IncreaseReadyDancingCount()
    {
        ++m_nReadyDancingCount;
    }

    public void ResetReadyDancingCount()
    {
        m_nReadyDancingCount = 0;
    }

    /// <summary>
    /// The alive count includes the commander, so one fewer ready unit is enough: 5 alive need 4
    /// ready.
    /// </summary>
    public bool ShouldStartDancing()
    {
        return m_nReadyDancingCount >= GetAliveCount() - 1;
    }

    public Quaternion GetCommanderRot()
    {
        return GetCommander().GetCurRot();
    }

    public int GetAssaultTargetId()
    {
        return m_nAssaultTargetId;
    }

    public float GetAssaultTime()
    {
        return m_fAssaultTime;
    }

    public float GetAssualtOffset()
    {
        return m_fAssaultOffset;
    }

    public void ResetVelAfterAssault()
    {
        GetCommander().SetVel(m_velBeforeAssault);
    }

    /// <summary>
    /// Index 0 is ignored so the commander is never revived here. The unlocked slot is
    /// nCurAliveCount.
    /// </summary>
    private void ReviveOneUnit(int nIndex, int nCurAliveCount)
    {
        if (nIndex < 1)
        {
            return;
        }
        Vector3 offert = Vector3.zero;
        if (m_bLockFormation)
        {
            offert = m_kFormation.GetPosG(m_lsUnits[nIndex].GetLockedIndex());
        }
        else
        {
            offert = m_kFormation.GetPosG(nCurAliveCount);
        }

        m_lsUnits[nIndex].Revive(offert, m_lsUnits[0].GetDir());
        m_lstAvailableUnit[nIndex - 1] = false;
    }

    /// <summary>
    /// The commander turns to face tar first, then each living unit refreshes its own enemy.
    /// </summary>
    public void RefreshAttackEnemy(Vector3 tar)
    {
        GetCommander().GetTransform().LookAt(tar);
        int nSoliderCount = m_lsUnits.Count;
        for (int i = 0; i < nSoliderCount; ++i)
        {
            Unit unit = m_lsUnits[i];
            if (unit.GetDeath())
            {
                continue;
            }
            unit.RefreshAttackEnemy();
        }
    }

    public void ReadyReleaseResource()
    {
        m_bReleasing = true;
    }

    /// <summary>
    /// pos is zero and the result is false when the attack manager's target id matches no warrior.
    /// </summary>
    public bool GetTargetWarriorPos(out Vector3 pos)
    {
        int target_warrior = m_kAttackMgr.GetTargetWarrior();
        pos = Vector3.zero;
        var target = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(target_warrior);
        if (target != null)
        {
            pos = target.GetPos();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts true and changes only through SetFocusTarget.
    /// </summary>
    private bool mIsFocusTarget = true;

    public bool IsFocusTarget()
    {
        return mIsFocusTarget;
    }

    public void SetFocusTarget(bool isFocusTarget)
    {
        mIsFocusTarget = isFocusTarget;
    }

    /// <summary>
    /// These checks read only the primary action, so an action held in m_eCurrentSecondAction does
    /// not count.
    /// </summary>
    public bool IsWin()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_WIN;
    }

    public bool IsDead()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_DEAD;
    }

    public bool IsHand2HandAttacking()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_HAND2HAND_ATTACK;
    }

    public bool IsShotting()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_GONGBING_SHEJI;
    }

    public bool IsMoving()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_MOVE;
    }

    public bool IsIdle()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_IDLE;
    }

    public bool IsAssaulting()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_ASSAULT;
    }

    public bool IsCasting()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_CASTING;
    }

    public bool IsDizzy()
    {
        return m_eCurrentAction == WarriorGroupAction.GA_DIZZY;
    }
}
