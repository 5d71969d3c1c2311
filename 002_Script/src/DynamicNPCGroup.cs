/*
 * Instantiates each prefab listed in m_resources under this object, placing it at the entry's
 * stored local position and Euler rotation. A coroutine started in Start does the work, creating
 * one prefab per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALSANEX;
using HRGUI;



public class DynamicNPCGroup : MonoBehaviour
{
    [System.Serializable]
    public class NPCResourceInfo
    {
        public GameObject go;
        public Vector3 position;
        public Vector3 rotation;
    }

    public List<NPCResourceInfo> m_resources;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(_loadNpc());
    }

    IEnumerator _loadNpc()
    {
        foreach (NPCResourceInfo info in m_resources)
        {
           GameObject go = GameObject.Instantiate(info.go);
           if (go != null)
           {
               go.transform.parent = this.transform;
               go.transform.localPosition = info.position;
               go.transform.localEulerAngles = info.rotation;
               // A failed instantiate skips this yield, so the next entry is tried in the same
               // frame.
               yield return null;
           }
        }
    }
}
