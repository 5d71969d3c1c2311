/*
 * Applies the chosen kingdom's texture to one shared material and assigns that material to every
 * listed skinned mesh renderer.
 */
using UnityEngine;
using System.Collections.Generic;
public class FiefKingdomControl : MonoBehaviour {

    public Material material;
    public List<Texture> textureList;
    public List<SkinnedMeshRenderer> meshRendererList;
	// Use this for initialization
	void Start () {
	}

    public void SetKingdom(int index)
    {
        // index is 1-based: 1 selects textureList[0], and out-of-range values change nothing.
        if (index < 1 || index > textureList.Count)
        {
            return;
        }
        material.mainTexture = textureList[index - 1];
        for (int i = 0; i < meshRendererList.Count; i++)
        {
            meshRendererList[i].material = material;
        }
    }
}
