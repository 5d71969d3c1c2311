/*
 * Places a half-transparent black square texture behind each character of the NGUI label on the
 * same object, one second after start.
 */
using UnityEngine;

public class LabelShadow : MonoBehaviour {
	public void ShowShadow () 
	{
		UILabel label = GetComponent<UILabel>();
		if(label != null)
		{
			label.UpdateNGUIText();
			Vector3[] positions = label.PrintCharList();
			int fontSize = label.fontSize;
			// The offset is half the font size. For example, fontSize 20 gives 20x20 squares moved
			// 10 units left and 10 units up from each character position.
			float shadowX = fontSize/2f;
			float shadowY = fontSize/2f;
			// The label is switched to a top-left pivot so the character positions line up with
			// the textures' top-left pivots.
			label.pivot = UIWidget.Pivot.TopLeft;
			
			for( int i = 0; i < positions.Length; ++i)
			{
				GameObject shadow = new GameObject();
				shadow.transform.parent = gameObject.transform ;
				shadow.transform.localScale = new Vector3(1,1,1);
				shadow.name = "shadow"+i;
				shadow.layer = gameObject.layer;
				UITexture texture = shadow.AddComponent<UITexture>();
				RenderUtility.LoadUITexture(texture,"UI/Tools/icon_blackshadow_tex", RenderUtility.MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED);	
				texture.pivot = UIWidget.Pivot.TopLeft;
				texture.alpha= 0.75f;
				// One depth below the label, so the shadows draw under the text.
				texture.depth = label.depth - 1;
				shadow.transform.localPosition = new Vector3(positions[i].x - shadowX,positions[i].y + shadowY,positions[i].z);
				texture.width = fontSize; 
				texture.height = fontSize; 
				shadow.SetActive(true);
			}
		}
		
	}
	// Use this for initialization
	void Start () 
	{
		// Each call adds a new set of child objects, so repeated calls stack more shadows.
		Invoke("ShowShadow",1f);
	}
}
