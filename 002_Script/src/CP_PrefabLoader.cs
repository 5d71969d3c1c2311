/*
 * Instantiates each PrefabResouce entry under this object from its PrefabPath, in local or world
 * space. Without m_delay_load all entries load in Start; with it, Update loads one entry per
 * frame. m_loaded and m_load_count are shared between Start and Update.
 */
using UnityEngine;
using System;

public class CP_PrefabLoader : MonoBehaviour
{
////#################################################
void Start ()
{
    // Returning early leaves m_loaded false, which hands loading to Update.
    if (m_delay_load)
        return;

    for( int i = 0, count = m_resources.Length; i < count; ++i)
    {
        LoadItem(m_resources[i]);
    }
    m_loaded = true;
    m_load_count = m_resources.Length;
}

void Update()
{
    if (m_loaded)
        return;

    if (m_load_count < m_resources.Length)
    {
        // Example: with three delayed entries, three frames load entries 0, 1 and 2, and the
        // fourth frame sets m_loaded.
        LoadItem(m_resources[m_load_count++]);
    }
    else
    {
        m_loaded = true;        
    }
}

void LoadItem(PrefabResouce pr)
{
    GameObject obj = VALSANEX.ResourceMgr.SyncLoadResource(pr.PrefabPath, true, false);

    obj.transform.parent = this.transform;

    if (pr.LocalSpace)
    {
        obj.transform.localPosition   = pr.Position;
        obj.transform.localRotation   = Quaternion.Euler(pr.Rotation);
        obj.transform.localScale      = pr.Scale;
    }
    else
    {
        obj.transform.position      = pr.Position;
        obj.transform.rotation      = Quaternion.Euler(pr.Rotation);
        Vector3 parentScale = this.transform.lossyScale;
        // Dividing by the parent's lossyScale makes the world size equal pr.Scale. Example: a
        // parent scale of 2 with Scale 1 gives local 0.5.
        obj.transform.localScale    = new Vector3(pr.Scale.x / parentScale.x, pr.Scale.y / parentScale.y, pr.Scale.z / parentScale.z);
    }
}

public bool m_delay_load = false;

bool m_loaded = false;

int m_load_count = 0;
public PrefabResouce[]     m_resources     = new PrefabResouce[0] ;

////#################################################
};

[System.Serializable]
public class PrefabResouce
{
    public GameObject   PrefabResource;
    public bool         LocalSpace;
    public Vector3      Position;
    public Vector3      Rotation;
    public Vector3      Scale;

    /// <summary>
    /// Loading reads PrefabPath, not PrefabResource, so each entry needs this path filled in; the
    /// constructor leaves it empty.
    /// </summary>
    [HideInInspector]
    public string       PrefabPath;


    /// <summary>
    /// Defaults place the prefab at the parent's local origin with no rotation and unit scale.
    /// </summary>
    public PrefabResouce()
    {
        LocalSpace      = true;
        Position        = Vector3.zero;
        Rotation        = Vector3.zero;
        Scale           = Vector3.one;

        PrefabPath      = string.Empty;
    }
};
