/*
 * Merges the child skinned meshes on Start into one combined object per shared material and
 * parents each under this object at local zero. Each combined object gets a planar shadow with the
 * configured quality, color and height; only the first also gets a FakeShadow.
 */
using UnityEngine;

public class CP_SkinnedMeshCombiner : MonoBehaviour
{
	public QualityLevel m_planarShadowLevel = QualityLevel.Medium;
	public Color m_planarShadowColor = Color.gray;
	public float m_planarShadowHeight = 0.1f;

	void Start ()
	{
		SkinnedMeshRenderer[] childSkinned = GetComponentsInChildren<SkinnedMeshRenderer>();

		Material[] materials = UnityTools.FindAllSharedMaterials(childSkinned);
		
		//scene gameobject need zero po
		Vector3 obPosition = transform.position;
		// Combining runs with the root at world zero; the saved position is restored after the
		// loop.
		transform.position = Vector3.zero;

		for (int m = 0; m < materials.Length; ++m)
		{
			GameObject go = VALSANEX.Graphic.SkinnedMeshCombiner.Combine(childSkinned, new Bounds(new Vector3(0, 1, 0), Vector3.one * 2), materials[m]);
			go.transform.parent = this.gameObject.transform;
			go.transform.localPosition = Vector3.zero;

            PlanarShadow ps = PlanarShadows.EnableShadowOnGameObject(go, true, m_planarShadowLevel);
            if (ps != null)
            {
                ps.ShadowColor = m_planarShadowColor;
                ps.SHADOW_ATTITUDE_OFFSET = m_planarShadowHeight;
            }

            if (m == 0)
            {
				FakeShadow fs = go.AddComponent<FakeShadow>();
				// Takes one off the planar level's underlying enum value for the fake shadow.
				fs.qualityLevel = (QualityLevel)(m_planarShadowLevel - 1);
            }
		}

		transform.position = obPosition;
	}
}
