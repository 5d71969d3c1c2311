/*
 * Labels every active texture and label under a chosen UI root with a clone of a template marker.
 * The marker shows the widget's rounded local position and size, plus either the texture name and
 * any non-white colour or the font name and size. GetUIPrefab picks the first UIRoot that is not
 * the marker prefab. StartMarking walks that root, the info helpers build the text, and ShowMark
 * dresses the template, clones it and moves the clone onto the widget.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIMarkGenerator : MonoBehaviour
{
    /// <summary>
    /// Template marker; the frame and label below are edited before every clone, so each clone
    /// carries the values set last.
    /// </summary>
    public GameObject m_markNode;
    public UITexture m_markNodeFrame;
    public UILabel m_markNodeLabel;

    void Start() 
    {
        
    }

    GameObject GetUIPrefab()
    {
        UIRoot[] uiRoots = FindObjectsOfType<UIRoot>();
        for (int idx = 0; idx < uiRoots.Length; ++idx)
        {
            // Skipping the marker prefab and its instantiated copy keeps the marker's own root
            // from being chosen; null is returned when no other root exists.
            if (uiRoots[idx].gameObject.name != "UI_Mark_Prefab" && uiRoots[idx].gameObject.name != "UI_Mark_Prefab(Clone)")
            {
                return uiRoots[idx].gameObject;
            }
        }
        return null;
    }

    void StartMarking(GameObject prefab)
    {
        // Includes the root itself and inactive children, which the active check drops; a texture
        // takes precedence when an object has both components.
        Transform[] widgets = prefab.GetComponentsInChildren<Transform>();
        for (int idx = 0; idx < widgets.Length; ++idx)
        {
            GameObject obj = widgets[idx].gameObject;
            if (!obj.activeInHierarchy)
                continue;

            UITexture texture = obj.GetComponent<UITexture>();
            if (texture != null)
            {
                string markInfo = "(" + Mathf.RoundToInt(obj.transform.localPosition.x) + ", " + Mathf.RoundToInt(obj.transform.localPosition.y) + ") ";
                markInfo += GetUITextureMarkInfo(texture);
                ShowMark(texture, markInfo);
            }
            else
            {
                UILabel label = obj.GetComponent<UILabel>();
                if (label != null)
                {
                    string markInfo = "(" + Mathf.RoundToInt(obj.transform.localPosition.x) + ", " + Mathf.RoundToInt(obj.transform.localPosition.y) + ") ";
                    markInfo += GetUILabelMarkInfo(label);
                    ShowMark(label, markInfo);
                }
            }
        }
    }

    void ShowMark(UIWidget widget, string info)
    {
        m_markNodeFrame.width = widget.width;
        m_markNodeFrame.height = widget.height;
        m_markNodeLabel.text = info;

        // Cloning comes after resizing and relabelling the template, since Instantiate copies its
        // current state.
        GameObject markObj = GameObject.Instantiate(m_markNode) as GameObject;
        markObj.transform.parent = m_markNode.transform.parent;
		markObj.transform.localScale = widget.transform.localScale;
		// World position is set first to land on the widget, then shifted in the parent's local
		// space by the pivot offset.
		markObj.transform.position = widget.gameObject.transform.position;
        markObj.transform.localPosition = markObj.transform.localPosition + GetPositionOffset(widget);
        markObj.name = "[mark]" + widget.gameObject.name;
        markObj.SetActive(true);
    }

    string GetUITextureMarkInfo(UITexture texture)
    {
        string info = string.Empty;
        if (texture == null)
            return info;

        info = texture.width + "x" + texture.height + "\n";
        if (texture.mainTexture != null)
        {
            info += texture.mainTexture.name + " " + GetColorCode(texture.color);
        }
        else
        {
            info += GetColorCode(texture.color);
        }

        return info;
    }

    string GetColorCode(Color color)
    {
        if (color == Color.white)
            return string.Empty;

        // Example: opaque pure red gives "\n#FF0000"; with alpha below 255 the alpha byte leads,
        // giving eight hex digits.
        Color32 color32 = color;
        string colorCode = "\n" + "#";
        if (color32.a < 255)
        {
            colorCode += string.Format("{0:X2}{1:X2}{2:X2}{3:X2}",color32.a, color32.r, color32.g, color32.b);
        }
        else
        {
            colorCode += string.Format("{0:X2}{1:X2}{2:X2}", color32.r, color32.g, color32.b);
        }
        return colorCode;
    }

    string GetUILabelMarkInfo(UILabel label)
    {
        string info = string.Empty;
        if (label == null)
            return info;

        info = label.width + "x" + label.height + "\n";
        info += label.trueTypeFont != null ? label.trueTypeFont.name : string.Empty;
        info += " " + label.fontSize;
        return info;
    }

    Vector3 GetPositionOffset(UIWidget widget)
    {
        // Example: pivotOffset (0.5, 0.5) on a 100x40 widget gives (50, 20).
        Vector2 offset = new Vector2((1 - widget.pivotOffset.x) * widget.width, (1 - widget.pivotOffset.y) * widget.height);
        return new Vector3(offset.x, offset.y, 0);
    }
}
