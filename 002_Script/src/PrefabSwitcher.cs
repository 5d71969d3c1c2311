/*
 * Holds groups of prefabs and instantiates every non-null prefab in the group chosen by index.
 */
using UnityEngine;

[System.Serializable]
public class PrefabItem
{
	public GameObject[] prefabs = new GameObject[0];
}

public class PrefabSwitcher : MonoBehaviour
{
	//可切换的组
	public PrefabItem[] items = new PrefabItem[0];
	public void SwitchPrefab(int prefabIndex)
	{
		// An index at or past the group count does nothing.
		if(items.Length > prefabIndex)
		{
			GameObject[] gos = items[prefabIndex].prefabs;
			foreach(GameObject item in gos)
			{
				if(item != null)
				{
					// Instances are neither kept nor parented here.
					GameObject go = GameObject.Instantiate(item) as GameObject;	
				}
			}
		}
	}
}
