/*
 * Pools visual effect objects and shows them on warriors or at fixed points. Each active effect is
 * keyed by effect name plus warrior global id and is reference-counted, so repeated adds of one
 * key share one object. When the count reaches zero, the object is hidden and moved to a free list
 * for its name, and later adds reuse it before loading a new one. Add only prepares and hides the
 * object. LateUpdate shows it, makes followed effects track their commander each frame, expires
 * timed ones and finishes delayed loads one at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using VALSANEX;

public class FxManager : MonoBehaviour
{
    private struct FxID
    {
        public string name;
        public int gid;
        public FxID(string name, int gid)
        {
            this.name = name;
            this.gid = gid;
        }
    }
    /// <summary>
    /// use_count is the number of outstanding adds; remove_time is an absolute Time.time deadline,
    /// with 0 meaning no expiry; position and forward are applied only when is_static.
    /// </summary>
    private class FxInfo
    {
        public GameObject fx;
        public bool is_static;
        public bool delay_load;
        public int index;
        public int use_count;
        public float remove_time;
        public Vector3 position;
        public Vector3 forward;
    }

    //Using
    private Dictionary<FxID, FxInfo> m_kUsingFx = new Dictionary<FxID, FxInfo>();
    //Free
    private Dictionary<string, List<FxInfo>> m_kFreeFx = new Dictionary<string, List<FxInfo>>();

    private bool mDestroyAllFx = false;
    public bool DestroyAll {
        get {
            return mDestroyAllFx;
        }
        // Setting true destroys every pooled and active object at once and turns Add and Remove
        // into no-ops; setting false lets them work again on empty pools.
        set {
            mDestroyAllFx = value;
            if(mDestroyAllFx) {
                OnDestroy();
            }
        }
    }
    
    private void OnDestroy()
    {
        foreach (FxInfo fx_info in m_kUsingFx.Values)
        {
            if (fx_info.fx != null)
            {
                Destroy(fx_info.fx);
                fx_info.fx = null;
            }
        }
        foreach (List<FxInfo> fx_list in m_kFreeFx.Values)
        {
            foreach (FxInfo fx_info in fx_list)
            {
                Destroy(fx_info.fx);
            }
        }
        m_kUsingFx.Clear();
        m_kFreeFx.Clear();
    }

    private const int DELAY_LOAD_PER_UPDATE = 1;    
    
    /// <summary>
    /// Returns the object's BattleFxTime start value, or 0 when the object has none, is still
    /// waiting for a delayed load, or could not be loaded.
    /// </summary>
    private float Add(FxID key, bool is_static, bool delay_load, int fxIndex, float remove_time, Vector3 position, Vector3 forward)
    {
        if (mDestroyAllFx) {
            return 0f;
        }    
        float start_time = 0f;
        FxInfo info;
        if (!m_kUsingFx.TryGetValue(key, out info))
        {        
            info = popFreeFx(key.name, delay_load);
            if (info == null) {
                return start_time;
            }
            m_kUsingFx.Add(key, info);
        }
        var fx = info.fx;
        if (fx != null)
        {
            BattleFxTime fxtime = fx.GetComponent<BattleFxTime>();
            if (fxtime != null)
            {
                start_time = fxtime.m_kStart;
            }
            // Hidden here so that LateUpdate, which only enables inactive objects, shows it again
            // at its stored placement.
            fx.SetActive(false);
            if (is_static)
            {
                fx.transform.position = position;
                fx.transform.forward = forward;
            }
        }
        info.is_static = is_static;
        info.delay_load = delay_load;
        info.index = fxIndex;
        // A remove_time of 2 at Time.time 10 gives a deadline of 12, so the first LateUpdate after
        // 12 removes it.
        info.remove_time = remove_time == 0 ? 0 : UnityEngine.Time.time + remove_time;
        // Each call adds one reference, so each Add needs its own Remove before the object goes
        // back to the pool.
        ++info.use_count;
        info.position = position;
        info.forward = forward;
        SetFxIndex(fx, fxIndex);

        return start_time;
    }

    public float AddBuff(string fx_name, int gid, bool follow, float remove_time, bool delay_load, int fxIndex = 0)
    {
        Warrior warrior = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(gid);
        if(warrior != null) {            
            var key = new FxID(fx_name, gid);            
            // A followed buff is made non-static so LateUpdate moves it with the commander;
            // otherwise it stays where the warrior is now, facing the commander's forward.
            return Add(key, !follow, delay_load, fxIndex, remove_time, warrior.GetPos(), warrior.GetCommander().GetTransform().forward);
        }
        return 0;
    }
    
    public float AddBuff(string fx_name, float remove_time, bool delay_load, Vector3 pos)
    {
        var key = new FxID(fx_name, 0);            
        return Add(key, true, delay_load, 0, remove_time, pos, Vector3.forward);
    }
    private void Remove(FxID key)
    {
        if (mDestroyAllFx) {
            return;
        }        
        FxInfo info;
        if (m_kUsingFx.TryGetValue(key, out info))
        {
            // A count at or below zero is logged, and the entry is dropped without pooling its
            // object.
            if (info.use_count <= 0)
            {
                Debug.LogError("RemoveBuff count is 0 fx:" + key.name + " gid:" + key.gid);
                m_kUsingFx.Remove(key);
                return;
            }
            --info.use_count;

            // Only the last reference hides the object and moves it to the free list for its name.
            if (info.use_count == 0)
            {
                if (info.fx != null)
                {
                    info.fx.SetActive(false);
                }
                List<FxInfo> fxlist = null;
                if (m_kFreeFx.ContainsKey(key.name))
                {
                    fxlist = m_kFreeFx[key.name];
                }
                else
                {
                    fxlist = new List<FxInfo>();
                    m_kFreeFx.Add(key.name, fxlist);
                }
                fxlist.Add(info);
                m_kUsingFx.Remove(key);
            }
        }
        else
        {
            Debug.Log("RemoveBuff don't have fx:" + key.name + " gid;" + key.gid);
        }
    }
    
    public void Remove(string name, int gid, bool follow)
    {
        FxID key = new FxID(name, gid);
        Remove(key);
    }

    private FxInfo popFreeFx(string fx_name, bool delay_load)
    {
        if (m_kFreeFx.ContainsKey(fx_name) && m_kFreeFx[fx_name].Count > 0)
        {
            FxInfo info = m_kFreeFx[fx_name][0];
            m_kFreeFx[fx_name].RemoveAt(0);

            if (info != null)
            {
                info.use_count = 0;
                info.remove_time = 0;
            }
            return info;
        }
        return loadFx(fx_name, delay_load);
    }
    
    /// <summary>
    /// With delay_load the entry has no object yet and LateUpdate loads it later; otherwise a
    /// failed synchronous load returns null, and Add then registers nothing.
    /// </summary>
    private FxInfo loadFx(string fx_name, bool delay_load)
    {
        FxInfo info = new FxInfo();
        if (delay_load)
        {
            info.fx = null;
        }
        else
        {
            info.fx = ResourceMgr.SyncLoadResource(fx_name, true, true);
            if (info.fx != null)
            {
                HideSelfAfterTime hideSelfTime = info.fx.GetComponent<HideSelfAfterTime>();
                // Removing HideSelfAfterTime leaves the pool alone in control of when the object
                // is shown.
                Object.Destroy(hideSelfTime);
            }
        }
        if (!delay_load && info.fx == null)
        {            
            return null;
        }
        return info;
    }
    
    public void LateUpdate()
    {
        // Keys are collected and removed after the loop because Remove changes m_kUsingFx, which
        // cannot be modified while it is being enumerated.
        List<FxID> remove_list = new List<FxID>();
        int delay_load_count = 0;
        foreach (KeyValuePair<FxID, FxInfo> buff in m_kUsingFx)
        {
            FxID key = buff.Key;
            FxInfo info = buff.Value;
            if (info.remove_time > 0 && info.remove_time < UnityEngine.Time.time)
            {
                remove_list.Add(key);
            }
            else if (info.delay_load && info.fx == null)
            {
                // At most DELAY_LOAD_PER_UPDATE (1) pending load runs per frame; the others wait
                // for later frames.
                if (delay_load_count < DELAY_LOAD_PER_UPDATE)
                {
                    FxInfo load_info = loadFx(key.name, false);
                    if(load_info != null) {
                        info.fx = load_info.fx;                    
                    }                    
                    // Cleared even if the load fails, so a failed delayed load is not retried and
                    // the entry stays without an object until it is removed.
                    info.delay_load = false;
                    ++delay_load_count;
                    SetFxIndex(info.fx, info.index);
                    if (info.fx != null)
                    {
                        info.fx.SetActive(false);
                    }
                }
            }

            if (!info.is_static && info.fx != null)
            {
                Warrior warrior = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(key.gid);
                if (warrior != null)
                {
                    info.fx.transform.position = warrior.GetCommander().GetPos();
                    info.fx.transform.LookAt(warrior.GetCommander().GetPos() + warrior.GetCommander().GetTransform().forward);
                    if (!info.fx.activeSelf)
                    {
                        info.fx.SetActive(true);
                    }
                }
                else
                {
                    remove_list.Add(key);
                }
            }
            else if (info.is_static && info.fx != null)
            {
                // Placement is reapplied only when the object is inactive, which is the state Add
                // leaves it in.
                if (!info.fx.activeSelf)
                {
                    info.fx.transform.position = info.position;
                    info.fx.transform.forward = info.forward;
                    info.fx.SetActive(true);
                }
            }
        }
        foreach (FxID name in remove_list)
        {
            // Remove takes off one reference, so an expired entry added twice keeps its object
            // and, with its deadline still in the past, is removed again next frame.
            Remove(name);
        }
    }
    
    private void SetFxIndex(GameObject fx, int newIndex)
    {
        if (fx != null && newIndex != 0)
        {
            CP_FxHelper fxHelper = fx.GetComponent<CP_FxHelper>();
            if (fxHelper != null)
            {
                fxHelper.SetIndex(newIndex);
            }
        }
    }
    
    /// <summary>
    /// Keeps one hidden instance in the free list for the name, and does nothing if one is already
    /// pooled.
    /// </summary>
    public void Preload(string fx)
    {
        if(!m_kFreeFx.ContainsKey(fx)) {
            m_kFreeFx.Add(fx, new List<FxInfo>());    
        }
        if (m_kFreeFx[fx].Count > 0)
        {
            return;
        }        
        FxInfo info = loadFx(fx, false);
        if(info != null) {
            info.fx.SetActive(false);
            m_kFreeFx[fx].Add(info);
        }
    }

   
}
