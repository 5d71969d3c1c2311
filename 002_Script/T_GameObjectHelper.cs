/*
 * Hierarchy helpers: SetDirectChildrenActive turns the children one level below on or off.
 */
using UnityEngine;

public static class T_GameObjectHelper
{
    public static void SetDirectChildrenActive(Transform parent, bool active)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            parent.GetChild(i).gameObject.SetActive(active);
        }
    }
}
