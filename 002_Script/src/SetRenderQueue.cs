/*
 * Gives every renderer under this object, including inactive ones, its own copies of its
 * materials. It then sets each copy's render queue to the inherited base value plus this object's
 * offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetRenderQueue : RenderQueueSetter {
    public int mRendererQueue;
    private List<Material> mMtls = new List<Material>();
    
    // Use this for initialization
    void Start () {

        _CollectMaterials();
        SetRenderQueueImpl();
    }

    private void OnDestroy() {
        mMtls.Clear();
    }

    private void _CollectMaterials()
    {
        mMtls.Clear();
        Renderer[] renders = GetComponentsInChildren<Renderer>(true);
        if(renders != null && renders.Length > 0) {
            for(int i = 0, icnt = renders.Length; i < icnt; ++i) {
                Renderer r = renders[i];
                
                if(r != null && r.sharedMaterials != null && r.sharedMaterials.Length > 0) {
                    var mtrs = r.sharedMaterials;
                    List<Material> newMtrs = new List<Material>();
                    for(int j = 0, jcnt = mtrs.Length; j < jcnt; ++j) {
                        // Copies keep the queue change off the shared material assets that other
                        // objects draw with. Null slots are dropped, so the new array can be
                        // shorter.
                        if(mtrs[j] != null) {
                            //这里一定要新创建一个材质出来。
                            newMtrs.Add(new Material(mtrs[j]));
                        }
                    }
                    r.materials = newMtrs.ToArray();
                    mMtls.AddRange(r.materials);
                }
            }
        }
    }

    public override void ResetData() {
        // Makes fresh copies from the renderers' current materials before the queue is applied
        // again.
        _CollectMaterials();
        SetRenderQueueImpl(); 
    }

    public override void SetRenderQueueImpl()
    {
        for(int i = 0, imax = mMtls.Count; i < imax; ++i) {
            // For example, a base of 3000 and an offset of 5 give 3005 on every collected
            // material.
            mMtls[i].renderQueue = mBaseRenderQueue + mRendererQueue;
        }
    }
}
