/*
 * Hides children of a grid that fall outside a visible window along one axis, and optionally those
 * beyond a fixed number of cells. Awake takes the parent as the dragged panel. Update recomputes
 * each child's visibility every frame from the child's, the grid's and the panel's local offsets.
 * SetValidCount sets the cell limit and scrolls the panel back to the start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDragPanelMonitor : MonoBehaviour
{
    public Vector2 m_kRect;

    Transform m_kDragPanel;

    public bool m_bHorizontal = true;

    /// <summary>
    /// A value of -1 means there is no limit on how many cells may show.
    /// </summary>
    private int m_kValidCount = -1;
    void Awake()
    {
        m_kDragPanel = transform.parent; ;
    }

    void Update()
    {
        foreach(Transform child in transform)
        {
            if(m_bHorizontal)
            {
                if(Mathf.Abs(child.localPosition.x + m_kDragPanel.localPosition.x+transform.localPosition.x) < m_kRect.x)
                {
                    // With a limit, a child shows only if its offset is under cellWidth times the
                    // count. With cellWidth 100 and count 3, children at 0, 100 and 200 show, and
                    // one at 300 hides.
                    if(m_kValidCount == -1 || Mathf.Abs(child.localPosition.x) < GetComponent<UIGrid>().cellWidth * m_kValidCount)
                    {
                        if(!child.gameObject.activeSelf)
                        {
                            child.gameObject.SetActive(true);
                        }
                        continue;
                    }
                        
                }

                if(child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                }
            }
            else
            {
                if (Mathf.Abs(child.localPosition.y + m_kDragPanel.localPosition.y+transform.localPosition.y) < m_kRect.y)
                {
                    if (m_kValidCount == -1 || Mathf.Abs(child.localPosition.y) < GetComponent<UIGrid>().cellHeight * m_kValidCount)
                    {
                        if (!child.gameObject.activeSelf)
                        {
                            child.gameObject.SetActive(true);
                        }
                        continue;
                    }
                }

                if (child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }


    public void SetValidCount(int count)
    {
        m_kValidCount = count;
        // Both the panel offset and the clip centre on the scroll axis go back to 0, so the view
        // returns to the first item.
        Vector3 panelposition = m_kDragPanel.localPosition;
        Vector4 cliprange = m_kDragPanel.GetComponent<UIPanel>().clipRange;
        if(m_bHorizontal)
        {
            panelposition.x = 0;
            cliprange.x = 0;
        }
        else
        {
            panelposition.y = 0;
            cliprange.y = 0;
        }
        m_kDragPanel.localPosition = panelposition;
        m_kDragPanel.GetComponent<UIPanel>().clipRange = cliprange;
    }
}
