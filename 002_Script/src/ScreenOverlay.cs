/*
 * Draws a full-screen black quad through an alpha-blended material, with opacity taken from
 * intensity on every repaint.
 */
using UnityEngine;
using VALSANEX;

public class ScreenOverlay : MonoBehaviour
{
	static int shaderID = -1;
	public float intensity = 0.0f;

	private int screenWidth = 0;
	private int screenHeight = 0;
	private Material screenMaterial;

	void Start()
	{
		// The screen size is read once, so later resolution changes are not followed.
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		screenMaterial = new Material(ResourceMgr.FindShader("Particles/Alpha Blended"));
		if (shaderID == -1)
		{
			shaderID = Shader.PropertyToID("_TintColor");
		}
	}

	void OnDestroy()
	{
		if (screenMaterial != null)
		{
			Destroy(screenMaterial);
			screenMaterial = null;
		}
	}

	void OnGUI()
	{
		if (screenMaterial != null)
		{
			// Drawing only on Repaint skips the layout and input passes of OnGUI.
			if (Event.current.type == EventType.Repaint)
			{
				// Alpha is 1 - intensity*0.5, so intensity 0 gives 1 and intensity 2 gives 0.
				screenMaterial.SetColor(shaderID, new Color(0f, 0f, 0f, 1-intensity*0.5f));
				Graphics.DrawTexture(new Rect(0, 0, screenWidth, screenHeight), Texture2D.whiteTexture, screenMaterial);
			}
		}
	}
}
