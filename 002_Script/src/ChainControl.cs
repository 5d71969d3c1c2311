/*
 * Drives a chain-lightning effect that hops from a start point through a list of targets, one hop
 * every jump_interval seconds. SetParams must run first: it loads the effect resource twice into
 * two FxControl slots, and the private SetPath ignores paths until both slots exist. The public
 * SetPath overloads turn warrior ids or ground coordinates into transforms, queue them and
 * activate the object. Update picks the next target, shows that hop on a free slot using values
 * adjusted by the battlefield's chain manager, and moves the start on. Once no targets remain and
 * both slots are inactive, the object deactivates itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChainControl : MonoBehaviour
{
    public string res_path { get; set; }
    /// <summary>
    /// Seconds between hops; Update starts a hop only once Time.time passes the last hop time plus
    /// this value.
    /// </summary>
    public float jump_interval = 0.5f;//链接的根部跳跃时间
    //fx
    private float _delayTime = 0f;//开始延时时间
    private float detail = 1f;//特效细节
    /// <summary>
    /// SetParams never sets this; it is only the base value that GetRecaculateValue may change for
    /// each hop.
    /// </summary>
    private float displacement = 7.5f;//偏离长度
    /// <summary>
    /// When true, Update always takes the first remaining target, so targets are hit in list order
    /// instead of nearest first.
    /// </summary>
    private bool jump_by_index = false;
    private float _duration = 2f;//持续时间
    private float updateInterval = 0.1f;//特效移动范围更新频率
    private float yOffset = 5f;//y方向自定义偏移量，负为下，正为上，下为靠近地面
    private float width_scale = 1f;

    /// <summary>
    /// One loaded copy of the effect, whose ChainLighting children are placed and toggled together
    /// as one unit.
    /// </summary>
    private class FxControl
    {
        public GameObject go;
        public List<ChainLighting> chains = new List<ChainLighting>();
        public void Set(Transform start, Transform target, float displacement, float width_scale)
        {
            for (int i = 0; i < chains.Count; ++i )
            {
                chains[i].start = start;
                chains[i].target = target;
                chains[i].displacement = displacement;
                chains[i].width_scale = width_scale;
            }
        }
        /// <summary>
        /// A slot counts as busy while any child is still active; Update uses this both to find a
        /// free slot and to decide when to deactivate.
        /// </summary>
        public bool IsActive()
        {
            for (int i = 0; i < chains.Count; ++i)
            {
                if(chains[i].gameObject.activeSelf)
                    return true;
            }
            return false;
        }
        public void SetActive(bool active)
        {
            if (active)
            {
                for (int i = 0; i < chains.Count; ++i)
                {
                    // Reset runs before activation so a reused child starts its effect afresh.
                    chains[i].Reset();
                    chains[i].gameObject.SetActive(active);
                }
                    
            }
            else
            {
                for (int i = 0; i < chains.Count; ++i)
                {
                    chains[i].gameObject.SetActive(active);
                }
            }
            
        }
    }

    /// <summary>
    /// Two slots, so at most two hops are visible at the same time.
    /// </summary>
    private FxControl[] fxs = new FxControl[2];

    private Transform start = null;//上一段链接起点
    private float _last_jump_time = 0f;//上一次断裂时间
    private List<Transform> paths = new List<Transform>();//后续链接点
    /// <summary>
    /// Helper transforms created on first use by the coordinate overloads, then reused and moved on
    /// later calls.
    /// </summary>
    private Transform start_pos = null;
    private Transform end_pos = null;
    private int chain_id = 0;
    /// <summary>
    /// Targets are collected first and handed on only if every lookup succeeds, so one missing
    /// warrior queues nothing.
    /// </summary>
    public void SetPath(int start_warrior, List<int> target_warriors)
    {
        Battlefield battlefield = Game.Instance().GetBattlefield();
        if (battlefield == null)
            return;

        GameObject start_obj = battlefield.GetWarriorCommander(start_warrior);
        if (start_obj == null)
            return;

        Transform new_start = start_obj.transform;
        List<Transform> new_paths = new List<Transform>();
        foreach (int target_warrior in target_warriors)
        {
            GameObject obj = battlefield.GetWarriorCommander(target_warrior);
            if (obj == null)
                return;
            new_paths.Add(obj.transform);
        }
        SetPath(new_start, new_paths);
    }

    public void SetPath(float start_x, float start_y, List<int> target_warriors)
    {
        Battlefield battlefield = Game.Instance().GetBattlefield();
        if (battlefield == null)
            return;

        if (start_pos == null)
            start_pos = new GameObject().transform;

        // The input y becomes world z, at height 0.
        start_pos.position = new Vector3(start_x, 0f, start_y);
        Transform new_start = start_pos;
        List<Transform> new_paths = new List<Transform>();
        foreach (int target_warrior in target_warriors)
        {
            GameObject obj = battlefield.GetWarriorCommander(target_warrior);
            if (obj == null)
                return;
            new_paths.Add(obj.transform);
        }
        SetPath(new_start, new_paths);
    }

    public void SetPath(float start_x, float start_y, float end_x, float end_y)
    {
        if (start_pos == null)
            start_pos = new GameObject().transform;

        start_pos.position = new Vector3(start_x, 0f, start_y);

        if (end_pos == null)
            end_pos = new GameObject().transform;

        end_pos.position = new Vector3(end_x, 0f, end_y);
        Transform new_start = start_pos;
        List<Transform> new_paths = new List<Transform>();
        new_paths.Add(end_pos);
        SetPath(new_start, new_paths);
    }

    /// <summary>
    /// Targets are appended, so a call before the chain finishes extends the pending path, while
    /// start is replaced.
    /// </summary>
    void SetPath(Transform start, List<Transform> paths)
    {
        if (fxs[0] == null || fxs[1] == null)
            return;
        this.start = start;
        this.paths.AddRange(paths);
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the first call takes effect; once res_path is non-empty, later calls return at once.
    /// </summary>
    public void SetParams( string resPath, float jump_time, float detail, float delay, float duration, float interval, float offset_y, float width_scale, bool jump_by_index )
    {
        //已经初始化了 
        if (!string.IsNullOrEmpty(res_path))
            return;
        this.jump_interval = jump_time;
        this.detail = detail;
        this._duration = duration;
        this.updateInterval = interval;
        this.yOffset = offset_y;
        this.width_scale = width_scale;
        this.jump_by_index = jump_by_index;
        res_path = resPath;
        fxs[0] = InitFxControl(resPath);
        fxs[1] = InitFxControl(resPath);
    }

    FxControl InitFxControl(string resPath)
    {
        GameObject go = VALSANEX.ResourceMgr.SyncLoadResource(resPath, true, true) as GameObject;
        if (go == null)
            return null;
        // The loaded copy becomes a child of this object, so it moves and hides with it.
        go.transform.parent = this.transform;
        FxControl control = new FxControl();
        control.go = go;
        ChainLighting[] chains = go.GetComponentsInChildren<ChainLighting>(true);
        foreach (var chain in chains)
        {
            // Children start hidden; FxControl.SetActive(true) shows them when a hop is drawn.
            chain.gameObject.SetActive(false);
            control.chains.Add(chain);
            chain.detail = this.detail;
            chain._delayTime = this._delayTime;
            chain.updateInterval = this.updateInterval;
            chain.yOffset = this.yOffset;
        }
        return control;
    }

    /// <summary>
    /// After this Update finds no targets and no active slot, so it deactivates the object.
    /// </summary>
    public void Clear()
    {
        paths.Clear();
        fxs[0].SetActive(false);
        fxs[1].SetActive(false);
    }
    //用于外部检测是否空闲
    public bool Idle()
    {
        return paths.Count == 0;
    }

    public int GetID()
    {
        return chain_id;
    }

    public void SetID(int chain_id)
    {
        this.chain_id = chain_id;
    }
    // Update is called once per frame
    void Update()
    {
        var chain_manager = Game.Instance().GetBattlefield().GetChainManager();
        if (chain_manager == null)
            return;
        if (paths.Count > 0)
        {
            // Example: with jump_interval 0.5 and the last hop at 10.0, the next hop happens on
            // the first frame after 10.5.
            if (_last_jump_time + jump_interval < Time.time)
            {
                _last_jump_time = Time.time;
                int index = 0;
                if (!jump_by_index)
                {
                    //获取链接跳跃的下一个目标下标
                    float min_sqrt_dis = float.MaxValue;
                    // Squared distances give the same nearest target without a square root;
                    // targets 3 and 5 away compare as 9 and 25, so index 0 wins.
                    for (int i = 0; i < paths.Count; ++i)
                    {
                        float sqrt_dis = (paths[i].position - start.position).sqrMagnitude;
                        if (sqrt_dis < min_sqrt_dis)
                        {
                            min_sqrt_dis = sqrt_dis;
                            index = i;
                        }
                    }
                }
                // The first inactive slot draws the hop. If both are busy, nothing is drawn for
                // this hop, but start and paths still advance below.
                for(int i = 0; i < fxs.Length; ++i)
                {
                    if(!fxs[i].IsActive())
                    {
                        float new_displacement = displacement;
                        float new_width_scale = width_scale;
                        // The chain manager may adjust displacement and width for this resource
                        // and hop length, starting from the class defaults.
                        chain_manager.GetRecaculateValue(res_path, (start.position - paths[index].position).magnitude, ref new_displacement, ref new_width_scale);
                        fxs[i].Set(start, paths[index], new_displacement, new_width_scale);
                        fxs[i].SetActive(true);
                        break;
                    }
                }
                //下一个链接的起点
                start = paths[index];
                // Removing the reached target means each queued entry is hit once, and the loop
                // ends when the list is empty.
                paths.RemoveAt(index);
            }
        }
        else
        {
            // No targets remain, so the object stays active until both slots have finished.
            bool idle = true;
            for(int i = 0; i < fxs.Length; ++i)
            {
                if (fxs[i].IsActive())
                {
                    idle = false;
                    break;
                }
            }
            if(idle)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
