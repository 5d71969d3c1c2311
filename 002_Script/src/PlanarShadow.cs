/*
 * Adds a planar-shadow material to every child renderer while the quality level is at or above the
 * chosen threshold, and strips it off below that or when the object is disabled. All instances
 * share one lazily created prototype, and each clones it so LateUpdate can set its own shadow
 * height and colour. _shadowEnabled keeps enabling and disabling from repeating.
 */
using UnityEngine;
using System.Collections.Generic;
using VALSANEX;

public class PlanarShadow : QualitySetterBehavior
{
	private static Material _shadowMaterialPrototype = null;
	private Material _shadowMaterial;
	private bool _shadowEnabled = false;

	public float SHADOW_ATTITUDE_OFFSET = 0.01f;
	public Color ShadowColor = new Color(0.2f, 0.2f, 0.2f, 0.4f);
	public QualityLevel qualityLevel = QualityLevel.High;

	public override void UseQualityLevel(QualityLevel quality)
	{
		// Enum values compare by order, so a High threshold turns the shadow on only at High or
		// above.
		if (quality >= qualityLevel)
		{
			EnableShadow();
		}
		else
		{
			DisableShadow();
		}
	}

	void EnableShadow()
	{
		if (!_shadowEnabled)
		{
			if (_shadowMaterialPrototype == null)
			{
				_shadowMaterialPrototype = new Material(ResourceMgr.FindShader("PPSG/PlanarShadow"));
				_shadowMaterialPrototype.renderQueue = 3010;	
			}

			if (_shadowMaterial == null)
			{
				_shadowMaterial = new Material(_shadowMaterialPrototype);
			}
			var renderers = gameObject.GetComponentsInChildren<Renderer>();
			for (int i = 0,length = renderers.Length; i < length; i++)
			{
				var r = renderers[i];
				var mats = r.sharedMaterials;
				var newMats =new List<Material>();
				for (int j = 0; j < mats.Length; j++)
				{
					// Materials are matched by shader name, and existing shadow materials are
					// dropped before one is appended, so each renderer keeps exactly one.
					if (mats[j].shader.name != _shadowMaterialPrototype.shader.name)
					{
						newMats.Add(mats[j]);
					}
				}
				newMats.Add(_shadowMaterial);
				r.sharedMaterials = newMats.ToArray();
			}
			_shadowEnabled = true;
		}
	}

	void OnEnable()
	{
		if (Singleton<QualityManager>.Instance().GetQualityLevel() >= qualityLevel)
		{
			EnableShadow();
		}
	}

	void LateUpdate()
	{
		if (_shadowMaterial != null)
		{
			// The shadow plane sits just above the object's world height, so y = 1 gives 1.01.
			_shadowMaterial.SetFloat("_ShadowAttitude" , gameObject.transform.position.y + SHADOW_ATTITUDE_OFFSET);
			_shadowMaterial.SetColor("_ShadowColor" , ShadowColor);
		}
	}

	void DisableShadow()
	{
		if (_shadowEnabled)
		{
			var renderers = gameObject.GetComponentsInChildren<Renderer>();
			for (int i = 0,length = renderers.Length; i < length; i++)
			{
				var r = renderers[i];
				var mats = r.sharedMaterials;
				var newMats =new List<Material>();
				for (int j = 0; j < mats.Length; j++)
				{
					if (mats[j].shader.name != _shadowMaterialPrototype.shader.name)
					{
						newMats.Add(mats[j]);
					}
				}
				r.sharedMaterials = newMats.ToArray();
			}
			_shadowEnabled = false;
		}
	}
	/// <summary>
	/// OnEnable adds the shadow back if the quality level still allows it.
	/// </summary>
	void OnDisable()
	{
		DisableShadow();
	}

	void OnDestroy()
	{
		if (_shadowMaterial != null)
		{
			Destroy(_shadowMaterial);
			_shadowMaterial = null;
		}
	}
}
