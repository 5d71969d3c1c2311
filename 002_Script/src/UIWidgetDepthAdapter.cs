/*
 * Once at Start, adds this object's own widget depth to every descendant widget's depth, so
 * children keep their order offset from the parent. A parent at depth 10 and a child at depth 2
 * give 12. Nothing changes if this object has no UIWidget.
 */
using UnityEngine;

internal class UIWidgetDepthAdapter : MonoBehaviour {
    private int mBaseDepth;

    void Start()
    {
        UIWidget widgetParent = this.GetComponent<UIWidget>();
        if (widgetParent == null)
            return;

        mBaseDepth = widgetParent.depth;
        UIWidget[] widgetChilds = this.gameObject.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < widgetChilds.Length;i++ )
        {
            if (widgetChilds[i] == widgetParent)
                continue;
            widgetChilds[i].depth += mBaseDepth;
        }
        return;
    }
}
