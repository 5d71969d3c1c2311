/*
 * Reuse of battle objects between warriors: whole formation model groups by their key, and loaded
 * resources (audio prefab, zhanfa fx, textures) by path. What comes back to the pool is hidden
 * and handed out again before anything is loaded anew.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleResourcePool
{
    public class PairInfo
    {
        public string path;
        public Object obj;

        public PairInfo(string path, Object obj)
        {
            this.path = path;
            this.obj = obj;
        }
    }

    private readonly Dictionary<string, Stack<GameObject>> m_kWarriors = new Dictionary<string, Stack<GameObject>>();
    private readonly Dictionary<string, Stack<Object>> m_kRes = new Dictionary<string, Stack<Object>>();

    public GameObject get_warrior_from_pool(string key)
    {
        Stack<GameObject> s;
        while (m_kWarriors.TryGetValue(key, out s) && s.Count > 0)
        {
            GameObject go = s.Pop();
            if (go != null)
            {
                go.SetActive(true);
                return go;
            }
        }
        return null;
    }

    public void return_warrior_to_pool(string key, GameObject go)
    {
        if (go == null)
        {
            return;
        }
        go.SetActive(false);
        Stack<GameObject> s;
        if (!m_kWarriors.TryGetValue(key, out s))
        {
            s = new Stack<GameObject>();
            m_kWarriors.Add(key, s);
        }
        s.Push(go);
    }

    /// <summary>A pooled object of that path, else a load (an instance of it when inst).</summary>
    public T get_res_from_pool<T>(string path, bool inst) where T : Object
    {
        Stack<Object> s;
        while (m_kRes.TryGetValue(path, out s) && s.Count > 0)
        {
            T obj = s.Pop() as T;
            if (obj != null)
            {
                GameObject go = obj as GameObject;
                if (go != null)
                {
                    go.SetActive(true);
                }
                return obj;
            }
        }
        return VALSANEX.ResourceMgr.SyncLoadResourceBase<T>(path, inst);
    }

    public void return_res_to_pool(PairInfo pair)
    {
        if (pair == null || pair.obj == null)
        {
            return;
        }
        GameObject go = pair.obj as GameObject;
        if (go != null)
        {
            go.SetActive(false);
        }
        Stack<Object> s;
        if (!m_kRes.TryGetValue(pair.path, out s))
        {
            s = new Stack<Object>();
            m_kRes.Add(pair.path, s);
        }
        s.Push(pair.obj);
    }
}
