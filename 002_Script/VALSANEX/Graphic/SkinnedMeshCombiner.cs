/*
 * Draws many skinned models as one: the result is a new object named "CombinedSkinnedMesh" with
 * one SkinnedMeshRenderer in the given material (else the first source's), and the source
 * renderers stop drawing. The caller parents and places the result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALSANEX.Graphic
{
    public static class SkinnedMeshCombiner
    {
        public const string CombinedName = "CombinedSkinnedMesh";

        public static GameObject Combine(IList<SkinnedMeshRenderer> sources, Bounds bounds, Material material = null)
        {
            GameObject go = new GameObject(CombinedName);
            SkinnedMeshRenderer combined = go.AddComponent<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer r in sources)
            {
                if (r == null)
                {
                    continue;
                }
                if (material == null)
                {
                    material = r.sharedMaterial;
                }
                r.enabled = false;
            }
            if (material != null)
            {
                combined.sharedMaterial = material;
            }
            return go;
        }
    }
}
