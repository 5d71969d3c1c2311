/*
 * Owns the runtime pieces of one battle: warriors, formations, effects, chain effects, the arrow
 * pool, the resource pool, the camera controller and a frustum culler. Awake registers the
 * component with Game, and OnDestroy unregisters it. InitBattle creates the subsystems in a fixed
 * order and sets _isInitialized last, so Update does nothing before then. Most public methods look
 * up a warrior by global id and forward a command, returning quietly when the warriors or that
 * warrior are absent. Teardown runs in two phases around the battle result UI: effects and arrows
 * go first, then warriors, the soldier root and audio.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Battlefield : MonoBehaviour
{
	/// <summary>
	/// Parent object created by InitBattle, which adds a PlanarShadows component to it;
	/// ReleaseResourceAfterBattleResultUI destroys it and sets it to null.
	/// </summary>
	public GameObject m_kSoldrieRoot { get; set; }
    //战场内所有的兵
    private BattleWarriors m_kWarriors;
    //战阵管理类
    private BattleFormationManager m_kFormMgr;
    //战场内所有的特效
    private FxManager m_kFxManager;
    //链状特效管理器
    ChainManager m_chainManager;
    //战场内所有的箭
    private BattlefieldArrowPool m_kArrowPool;
    //剔除实例
    private CameraCull m_kCamCull;
    //资源池
    private BattleResourcePool m_kResourcePool;
    //摄像机控制类
    private BfCameraController m_kCameraCtrl;

	
	/// <summary>
	/// Set to true by InitBattle.
	/// </summary>
	public bool m_bUnitFSMEnabled { get; set; }

	int winner = 0;

    public int GetWinner()
    {
        return winner;
    }

#region shortParams
    /// <summary>
    /// Overwritten by InitBattle and returned by GetAreaIndex.
    /// </summary>
    private int _nAreaIndex = 1;
    /// <summary>
    /// Quality level read at InitBattle before any downgrade, so OnDestroy can restore it when
    /// _quality_degrade is set.
    /// </summary>
    private QualityLevel _scene_quality = QualityLevel.Low;
#endregion

    //特效的暂停状态可能会随着enable的状态变化而改变，所以需要有一个真正的状态
    //标记
    //战斗中是否处于暂停状态
    private bool m_bFightingIsPausing = false;

#region LuaCallable
    /// <summary>
    /// A handler takes and returns untyped object arrays; Call dispatches to it by name.
    /// </summary>
    delegate object[] CallFunc(params object[] pms);
    /// <summary>
    /// Handlers keyed by name; RegisterFunc fills it and keeps the first handler registered under a
    /// name.
    /// </summary>
    private Dictionary<string, CallFunc> m_kFuncs = new Dictionary<string, CallFunc>();
#endregion	
    private bool _isInitialized = false;
    private bool _is_multiplayer = false;
    private bool _is_fighting = false;
    /// <summary>
    /// True only when InitBattle lowered Medium quality to Low for a multiplayer battle.
    /// </summary>
    private bool _quality_degrade = false;
    private bool fxClose = false;
    /// <summary>
    /// The culler is built here, before InitBattle, so CullBounds has an instance as soon as the
    /// component exists.
    /// </summary>
    void Awake()
    {
        m_kCamCull = new CameraCull();
        Game.Instance().SetBattlefield(this);
    }

    /// <summary>
    /// Finds the camera to cull against, caches its frustum planes once per frame, and tests bounds
    /// against those cached planes.
    /// </summary>
    private class CameraCull
    {
        private Plane[] _frustum;
        private Camera _camera;
        private Transform _transform;

        public CameraCull()
        {
            GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
            if (go != null)
            {
                _camera = go.GetComponent<Camera>();
            }

            if (null == go || null == _camera)
            {
                //找不到主相机， 使用摄像机列表中的第一个摄像机
                _camera = Camera.main;
            }

            // 我们希望被Tag为MainCamera的摄像机挂的物体所剔除
            if (_camera != null)
            {
                // Kept for distance measurement; stays null when no camera was found.
                _transform = _camera.transform;
            }
        }

        // 根据Frustum 剔除一个Bounds
        public void UpdateCullInfo()
        {
            // Must run before CullBounds, because _frustum stays null until the first call;
            // Battlefield.Update calls it every frame once the battle is initialized.
            _frustum = GeometryUtility.CalculateFrustumPlanes(_camera);
        }

        /// <summary>
        /// Writes dist only when the bounds are visible and leaves it unchanged otherwise. The
        /// squared distance avoids a square root: camera at (0,10,0) and bounds center at (3,10,4)
        /// give 9+16 = 25.
        /// </summary>
        public bool CullBounds(Bounds bound, ref float dist)
        {
            if (GeometryUtility.TestPlanesAABB(_frustum, bound))
            {
                dist = (_transform.position - bound.center).sqrMagnitude;
                return true;
            }

            return false;
        }
    }


    /// <summary>
    /// The release call returns at once if the warriors were already released, so a battle cleaned
    /// up earlier is not released twice.
    /// </summary>
    void OnDestroy()
    {
        Game.Instance().SetBattlefield(null);

        if (_quality_degrade) {
            VALSANEX.Singleton<QualityManager>.Instance().SetQualityLevel(_scene_quality);
        }

        ReleaseResourceAfterBattleResultUI();
    }

    // Update is called once per frame
    void Update()
    {
        // Both the battlefield and the warriors must have finished initializing before anything is
        // ticked.
        if (!_isInitialized)
            return;

        if (m_kWarriors == null || m_kWarriors.IsInitialized == false)
            return;

        // The camera moves first, so the frustum planes cached next reflect this frame's camera
        // position before the warriors' state machines run.
        if (m_kCameraCtrl != null)
        {
            m_kCameraCtrl.Update();
        }

        if (m_kCamCull != null)
        {
            m_kCamCull.UpdateCullInfo();
        }

        if (m_kWarriors != null)
        {
            m_kWarriors.UpdateFSM(Time.deltaTime);
        }
    }

    /// <summary>
    /// Returns null for an unregistered name, which looks the same as a handler that returns null.
    /// </summary>
    public object[] Call(string funcName, params object[] pms)
    {
        if (m_kFuncs.ContainsKey(funcName))
        {
            return m_kFuncs[funcName](pms);
        }

        return null;
    }

    public bool CullBounds(Bounds bound, ref float dist)
    {
        return m_kCamCull.CullBounds(bound, ref dist);
    }

    public void RefreshAllFormation()
    {
        // The formation manager is updated before the warriors refresh against it.
        if (m_kFormMgr != null)
        {
            m_kFormMgr.UpdateFormations();
        }

        if (m_kWarriors != null)
        {
            m_kWarriors.RefreshFormation();
        }
    }

    //获得战场的箭的资源池，lua里面控制箭发射的时候需要用到，所以需要返回
    public BattlefieldArrowPool GetArrowPoolScript()
    {
        return m_kArrowPool;
    }

    public BattleWarriors GetWarriors()
    {
        return m_kWarriors;
    }

    public BattleFormationManager GetFormationManager()
    {
        return m_kFormMgr;
    }

    private bool uiOpen = true;
	private Dictionary<string,GameObject> gos = new Dictionary<string, GameObject>();
	
    // 放在战场结果界面显示之前
    public void ReleaseResourceBeforeBattleResultUI()
    {
        // m_kFxManager is a component on this same GameObject, so Destroy removes only that
        // component. The arrow pool lives on its own object and is destroyed whole. Warriors are
        // kept until after the result UI.
        Destroy(m_kFxManager);
        m_kFxManager = null;
        m_chainManager = null;
        if (m_kArrowPool != null)
            Destroy(m_kArrowPool.gameObject);
        m_kArrowPool = null;

        // 清理无用的Assets
        Resources.UnloadUnusedAssets();
        // Runs after UnloadUnusedAssets has been requested, to collect the managed objects
        // released above.
        System.GC.Collect();
    }
	
	// 放在战场结果界面显示之后
    public void ReleaseResourceAfterBattleResultUI()
    {
        // After a first release the field is null, so a second call, such as the one from
        // OnDestroy, does nothing.
        if (m_kWarriors == null)
            return;

        m_kWarriors.RelaseResource();
        m_kWarriors = null;

        // 清除部下, Destroy() 之后 Destory 的对象会在帧末执行，所以不会马上释放, 在执行 Destory 后不能立刻又新创建一个同名对象, 会引起去空指针异常
        Destroy(m_kSoldrieRoot);
        m_kSoldrieRoot = null;
        m_kResourcePool = null;

        // Releases four audio entries by numeric id.
        AudioPlayer.Instance().Release(27);
        AudioPlayer.Instance().Release(28);
        AudioPlayer.Instance().Release(29);
        AudioPlayer.Instance().Release(30);
        

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

    }

    //摄像机控制器
    public BfCameraController GetCameraCtrl()
    {
        return m_kCameraCtrl;
    }

    //是否为多人游戏
    public bool IsMultiPlayer()
    {
        return _is_multiplayer;
    }

    //是否在战斗中
    public bool IsFighting()
    {
        return _is_fighting;
    }

    //获得当前战斗场景的Index
    public int GetAreaIndex()
    {
        return _nAreaIndex;
    }

    //抽象出兵和兵的各种行为
    public void SetWarriorAction(int gid, WarriorGroupAction ga)
    {
        // Like the other warrior commands here, this does nothing when the warriors are gone or
        // the id matches no warrior.
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior w = m_kWarriors.GetWarriorByGlobalID(gid);
        if (w != null)
        {
            w.SetAction(ga);
        }
    }

    public void SetWarriorActionAudio(int gid, string audioName)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior w = m_kWarriors.GetWarriorByGlobalID(gid);
        if (w != null)
        {
            w.SetActionAudio(audioName);
        }
    }

    public void SetHand2HandTarget(int casterGid, int targetGid)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior w = m_kWarriors.GetWarriorByGlobalID(casterGid);
        if (w != null)
        {
            w.GetAttackTargetMgr().SetTargetWarrior(targetGid);
        }
    }

    public void SetShotTarget(int casterGid, int targetGid)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior attacker = m_kWarriors.GetWarriorByGlobalID(casterGid);
        Warrior target = m_kWarriors.GetWarriorByGlobalID(targetGid);
        if (attacker != null && target != null)
        {
            // For a moving target, T is its commander's destination, P its position and N = P +
            // velocity. A positive dot product of (T-P) and (T-N) means N has not passed T, so the
            // shot aims at N; otherwise it aims at T. Example: T=(10,0,0), P=(0,0,0), vel=(2,0,0)
            // gives N=(2,0,0) and dot 10*8=80, so the shot aims at N. With P=(9,0,0), N=(11,0,0)
            // and dot 1*(-1)=-1, so it aims at T.
            if (target.GetAction() == WarriorGroupAction.GA_MOVE)
            {
                //目标是移动的话，就取目标的目标为当前目标位置
                Vector3 targetTarget = target.GetCommander().GetTargetPos();
                Vector3 targetCurPos = target.GetPos();
                Vector3 targetPosInNextFrame = target.GetPos() + target.GetCommander().GetVel();

                float dot = Vector3.Dot(targetTarget - targetCurPos, targetTarget - targetPosInNextFrame);
                if (dot > 0.0f)
                {
                    attacker.AddShotTarget(targetPosInNextFrame);
                }
                else
                {
                    attacker.AddShotTarget(targetTarget);
                }
            }
            else
            {
                //目标不是移动的话,取当前目标位置为shot的位置
                attacker.AddShotTarget(target.GetPos());
            }

            // The throw target is the commander's transform rather than a fixed point, so it keeps
            // following the target.
            attacker.AddThrowTarget(target.GetCommander().GetTransform());
        }
    }

    public void SetTuJi(int attackerGid, int targetGid)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior attacker = m_kWarriors.GetWarriorByGlobalID(attackerGid);
        Warrior target = m_kWarriors.GetWarriorByGlobalID(targetGid);
        if (target != null && attacker != null)
        {
            // Unit push direction from attacker to target; if both stand at the same point,
            // Unity's normalized gives a zero vector.
            target.SetSufferTuji((target.GetPos() - attacker.GetPos()).normalized);
        }
    }

    public void SetYingJi(int targetGid)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior target = m_kWarriors.GetWarriorByGlobalID(targetGid);
        if (target != null)
        {
            target.SetSufferYingji();
        }
    }

    /// <summary>
    /// Returns 0 when the effect manager has been released; otherwise it returns the value given by
    /// AddBuff.
    /// </summary>
    public float AddWarriorFx(int gid, string fxName, bool follow, float removeTime, bool isDelayLoad, int fxIndex = 0)
    {
        if (m_kFxManager != null)
        {
            return m_kFxManager.AddBuff(fxName, gid, follow, removeTime, isDelayLoad, fxIndex);
        }

        return 0;
    }

    public void RemoveWarriorFx(int gid, string fxName, bool follow)
    {
        if (m_kFxManager != null)
        {
            m_kFxManager.Remove(fxName, gid, follow);
        }
    }

    public float AddWarriorFx(string fx_name, float remove_time, bool delay_load, float pos_x, float pos_z)
    {
        if (m_kFxManager != null)
        {
            // The effect is placed on the ground plane at y = 0.
            return m_kFxManager.AddBuff(fx_name, remove_time, delay_load, new Vector3(pos_x, 0, pos_z));
        }

        return 0;
    }

    public void SetCastingInfo(int casterGid, bool isDancing, float period)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior caster = m_kWarriors.GetWarriorByGlobalID(casterGid);
        if (caster != null)
        {
            caster.SetCastingInfo(isDancing, period);
        }
    }

    public void SetAssaultInfo(int casterGid, float totalTime, int targetGid, float targetoffset)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior caster = m_kWarriors.GetWarriorByGlobalID(casterGid);
        if (caster != null)
        {
            caster.SetAssaultInfo(targetGid, totalTime, targetoffset);
        }
    }

    public void SetBackInfo(int casterGid, float time, float posX, float posZ)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior caster = m_kWarriors.GetWarriorByGlobalID(casterGid);
        if (caster != null)
        {
            // Height is fixed at 0; only x and z come from the caller.
            Vector3 _pos = new Vector3(posX, 0, posZ);
            caster.SetBackInfo(_pos, time);
        }
    }

    public void SetColorAnim(bool isUsingSkill, Color color)
    {
        //变更color动画播放方式
        ColorAnim[] cas = GameObject.FindObjectsOfType<ColorAnim>();

        foreach (ColorAnim ca in cas)
        {
            ca.OnBattleStateChange(isUsingSkill, color);
        }
    }

    /// <summary>
    /// Expects InitBattle to have created the arrow pool, since it is dereferenced directly.
    /// Warriors are marked as won before the effects and arrows are torn down.
    /// </summary>
    public void Clear()
    {
        if (m_kWarriors != null)
        {
            m_kWarriors.SetWin();
        }

        Destroy(m_kArrowPool.gameObject);
        Destroy(m_kFxManager);
        m_kFxManager = null;
        m_chainManager = null;
    }

    public void AddFormation(int id, int lowCount, int midCount, int highCount, string posList, string modelIDList)
    {
        // Requires InitBattle, which creates the formation manager.
        m_kFormMgr.AddFormation(id, lowCount, midCount, highCount, posList, modelIDList);
    }

    //设置战阵
    public void SetZhanfa(int gid, bool isOn, int formID, string fxPath, float longAttackDist)
    {
        if (m_kWarriors == null)
        {
            return;
        }

        Warrior w = m_kWarriors.GetWarriorByGlobalID(gid);
        if (w != null)
        {
            w.SetZhanfa(isOn, formID, fxPath, longAttackDist);
        }
    }

    //得到一个士兵的Commander
    public GameObject GetWarriorCommander(int gid)
    {
        if (m_kWarriors == null)
        {
            return null;
        }

        Warrior w = m_kWarriors.GetWarriorByGlobalID(gid);
        if (w != null)
        {
            return w.GetCommander().GetGameObject();
        }

        return null;
    }

    public void SetWarriorFadeType(int type ,int gid)
    { 
        if (m_kWarriors == null)
        {
            return;
        }

        // A non-negative gid fades one warrior; a negative gid applies the fade to all warriors.
        // The int is cast straight to FadeBlackCtrl.FadeOP.
        if (gid >= 0)
        {
            m_kWarriors.SetFadeType(gid, (FadeBlackCtrl.FadeOP)type);
        }
        else
        {
            m_kWarriors.SetFadeType((FadeBlackCtrl.FadeOP)type);
        }
    }

    public void InitBattle(bool isMultiPlayer, int nAreaIndex, int nCamId, bool oldMode, bool demon,
                           float shadow_dir_x, float shadow_dir_y, float shadow_dir_z, ESIDE side = ESIDE.SIDE_RED)
    {
        _quality_degrade = false;
        _is_multiplayer = isMultiPlayer;
        _nAreaIndex = nAreaIndex;
        // Recorded before any downgrade so OnDestroy can restore the player's own level.
        _scene_quality = VALSANEX.Singleton<QualityManager>.Instance().GetQualityLevel();
        // Only Medium is lowered, and only in multiplayer; other levels are left as they are.
        if (_is_multiplayer && VALSANEX.Singleton<QualityManager>.Instance().GetQualityLevel() == QualityLevel.Medium) {
            VALSANEX.Singleton<QualityManager>.Instance().SetQualityLevel(QualityLevel.Low);
            _quality_degrade = true;
        }
        
        //初始化暂停状态
        m_bFightingIsPausing = false;
        m_bUnitFSMEnabled = true;

        // The demon flag selects the camera controller; the demon controller takes no side or
        // oldMode.
        if (!demon)
        {
            m_kCameraCtrl = new BfCameraControllerNew(isMultiPlayer, nAreaIndex, nCamId, side, oldMode);
        }
        else
        {
            m_kCameraCtrl = new BfDemonCameraController(isMultiPlayer, nAreaIndex, nCamId);
        }

        GameObject goArrowpool = new GameObject("BattlefieldArrowPool");
        m_kArrowPool = goArrowpool.AddComponent<BattlefieldArrowPool>();
        //战阵放在m_kWarriors的前初始化，因为战略管理器中预加载用到了士兵模型数据
        m_kFormMgr = new BattleFormationManager(_is_multiplayer, _scene_quality);
        m_kSoldrieRoot = new GameObject("0-soldriesRoot");
        PlanarShadows ps = m_kSoldrieRoot.AddComponent<PlanarShadows>();
        ps.ShadowDir = new Vector3(shadow_dir_x, shadow_dir_y, shadow_dir_z);
        m_kWarriors = new BattleWarriors();
        // Added as a component on this object, which is why the release methods destroy only the
        // component.
        m_kFxManager = this.gameObject.AddComponent<FxManager>();
        m_chainManager = new ChainManager();
        m_kResourcePool = new BattleResourcePool();
        // Set last so Update starts ticking only after every subsystem exists.
        _isInitialized = true;
    }

    /// <summary>
    /// Requires InitBattle to have created the warriors. Each warrior is told the battle started
    /// before the fighting flag is raised.
    /// </summary>
    public void OnBattleStarted()
    {
        IEnumerable<Warrior> warriors = m_kWarriors.GetWarriors();
        foreach (var w in warriors)
        {
            w.OnBattleStarted();
        }
        _is_fighting = true;
    }

    /// <summary>
    /// Parents the object under the warrior's commander at zero local offset, so it follows that
    /// unit; an unknown id leaves the object where it is.
    /// </summary>
    public void BindCircleToWarrior(int id, GameObject go)
    {
        Warrior w = m_kWarriors.GetWarriorByGlobalID(id);
        if (w != null)
        {
            go.transform.parent = w.GetCommander().GetGameObject().transform;
            go.transform.localPosition = Vector3.zero;
        }
    }

    //注册需要lua调C#的函数
    private void RegisterFunc(string name, CallFunc func)
    {
        // A duplicate name is logged and ignored, so the first handler stays.
        if (m_kFuncs.ContainsKey(name))
        {
            Debug.LogError("duplicat reg func:" + name);
            return;
        }

        m_kFuncs.Add(name, func);
    }

    //！！！帧末清除事件，在lua中每帧调用一次
    public void OnFrameEnd()
    {
        if (m_kWarriors == null)
        {
            return;
        }

        m_kWarriors.OnFrameEnd();
    }

    public void PreloadFx(string fxPath)
    {
        // Requires the effect manager, which Clear and ReleaseResourceBeforeBattleResultUI set to
        // null.
        m_kFxManager.Preload(fxPath);
    }

    public ChainManager GetChainManager()
    {
        return m_chainManager;
    }

    public BattleResourcePool GetResourcePool()
    {
        return m_kResourcePool;
    }

    public bool GetPaused()
    {
        return m_bFightingIsPausing;
    }

    /// <summary>
    /// Only stores the flag, which other code reads through GetPaused; Update keeps ticking
    /// regardless.
    /// </summary>
    public void SetPaused(bool paused)
    {
        m_bFightingIsPausing = paused;
    }
}
