// Stand-in for NGUI (plug-in): the widgets UIWidget, UIBasicSprite, UISprite, UITexture, UILabel and UIRoot, keeping their state (the root scales itself to its manual height).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    // The order is NGUI's, so numbers passed from Lua keep their meaning.
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int depth;
    public int width = 100;
    public int height = 100;

    // Not stock NGUI: the game's build marks widgets drawn greyed out.
    public bool Greyed;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    // The pivot as fractions of the size, from the bottom-left corner: TopLeft is (0, 1).
    public Vector2 pivotOffset
    {
        get { return NGUIMath.GetPivotOffset(pivot); }
    }

    // The widget's rectangle in its own local space, bottom-left and top-right.
    internal void GetLocalRect(out Vector3 min, out Vector3 max)
    {
        Vector2 po = pivotOffset;
        min = new Vector3(-po.x * width, -po.y * height, 0f);
        max = new Vector3((1f - po.x) * width, (1f - po.y) * height, 0f);
    }
}

public class UIBasicSprite : UIWidget
{
    private float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    public Material material;
}

public class UILabel : UIWidget
{
    // The order is NGUI's, so numbers passed from Lua keep their meaning.
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    private static readonly Regex sColorCode = new Regex(@"\[([0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-)\]");

    public string text = string.Empty;
    public int fontSize = 16;
    public Font trueTypeFont;
    public Overflow overflowMethod = Overflow.ShrinkContent;

    private string mPrinted = string.Empty;
    private int mPrintedSize;
    private Vector2 mPrintedPivot;

    // Takes the label's current text, size and pivot as the layout that PrintCharList reads.
    public void UpdateNGUIText()
    {
        mPrinted = sColorCode.Replace(text ?? string.Empty, string.Empty);
        mPrintedSize = fontSize;
        mPrintedPivot = pivotOffset;
    }

    // Not stock NGUI: the centre of every printed character in the label's local space, from the
    // layout UpdateNGUIText took. Lines are fontSize high; wide (CJK) characters advance fontSize,
    // the others half of it; colour codes such as [ff0000] and [-] print nothing.
    public Vector3[] PrintCharList()
    {
        List<Vector3> list = new List<Vector3>();
        float left = -mPrintedPivot.x * width;
        float top = (1f - mPrintedPivot.y) * height;
        float x = left;
        float y = top;
        foreach (char c in mPrinted)
        {
            if (c == '\n')
            {
                x = left;
                y -= mPrintedSize;
                continue;
            }
            float advance = c >= 0x1100 ? mPrintedSize : mPrintedSize * 0.5f;
            list.Add(new Vector3(x + advance * 0.5f, y - mPrintedSize * 0.5f, 0f));
            x += advance;
        }
        return list.ToArray();
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualWidth = 1280;
    public int manualHeight = 720;

    // manualHeight units fill the UI camera's view, 2 units high, as the root is scaled each frame.
    private void Update()
    {
        if (manualHeight > 0)
        {
            transform.localScale = Vector3.one * (2f / manualHeight);
        }
    }
}
