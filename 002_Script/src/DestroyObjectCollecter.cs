/*
 * Defers destruction of Unity objects. While both static flags are true, Add queues objects in a
 * static list shared by all instances; otherwise it destroys them at once. Any instance's
 * OnDestroy destroys the queued objects and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyObjectCollecter : MonoBehaviour
{

    static public bool Usable = true;
    static public bool AddToCache = true;

    static List<Object> cacheObjects = new List<Object>();

    static public void Add(Object o)
    {
        if (AddToCache && Usable)
        {
            cacheObjects.Add(o);
            return;
        }

        Object.Destroy(o);
    }

    void OnDestroy()
    {
        if (cacheObjects.Count > 0)
        {
            for (int i = 0; i < cacheObjects.Count; ++i)
            {
                // Unity's null comparison also matches objects already destroyed, so those are
                // skipped.
                if (cacheObjects[i] != null)
                {
                    Object.Destroy(cacheObjects[i]);
                }
                else if (Application.isEditor)
                {
                    Debug.LogError("DestroyObjectCollecter null object.");
                }
            }
            cacheObjects.Clear();
        }
    }

}
