/*
 * Base of the components that put their renderers' materials in a render queue: the base queue they
 * add their own offset to, and the hooks that apply it again when the materials change.
 */
using UnityEngine;

public abstract class RenderQueueSetter : MonoBehaviour
{
    public int mBaseRenderQueue = 3000;

    public virtual void ResetData()
    {
        SetRenderQueueImpl();
    }

    public abstract void SetRenderQueueImpl();
}
