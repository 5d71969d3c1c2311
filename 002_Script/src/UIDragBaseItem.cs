/*
 * Base class for draggable list items. Subclasses override OnDragSelect and RefreshData, which run
 * when Select is called or Data is assigned. When a script file is named, Awake attaches a
 * UIScript.
 */
using UnityEngine;

public class UIDragBaseItem : MonoBehaviour
{
    public string m_kUiScriptFile;

    private object data;
    public object Data
    {
        get
        {
            return data;
        }
        set
        {
            // Every assignment, even of the same value, triggers RefreshData.
            data = value;
            if (m_kLuaScript != null)
            {
            }
            RefreshData();
        }
    }

    UIScript m_kLuaScript;
    void Awake()
    {
        if (!string.IsNullOrEmpty(m_kUiScriptFile))
        {
            m_kLuaScript = gameObject.AddComponent<UIScript>();
            m_kLuaScript.m_kUiScriptFile = m_kUiScriptFile;
        }
    }

    public void Select(bool selected)
    {
        OnDragSelect(selected);

        if (m_kLuaScript != null)
        {
        }
    }

    // 值变化时触发
	protected virtual void OnDragSelect(bool selected)
    {
    }

    // 被刷新时触发
	protected virtual void RefreshData()
    {
    }
}
