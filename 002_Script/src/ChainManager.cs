/*
 * Pools ChainControl components, gives each an id chosen by the caller, and routes path commands
 * to the first chain with a matching id. It also stores one Lua function per resource path, used
 * to recompute a chain's displacement and width from a distance.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class ChainManager
{
    private List<ChainControl> mChains = new List<ChainControl>();

    public ChainManager()
    {
    }

    /// <summary>
    /// A pooled chain is reused only when it is idle and built from the same res_path. Only newly
    /// created chains receive jump_time and the other parameters, while every returned chain gets
    /// the new id.
    /// </summary>
    public void get_free_chain(int chain_id, string res_path, float jump_time, float detail, float delay, float duration, float interval, float offset_y, float width_scale, bool jump_by_index)
    {
        ChainControl chain = null;
        // Walks backwards so RemoveAt does not skip the entry after a removed one; destroyed
        // components compare equal to null and are pruned here.
        for (int i = mChains.Count - 1; i >= 0; --i)
        {
            if (mChains[i] == null)
                mChains.RemoveAt(i);
            else if (mChains[i].Idle() && mChains[i].res_path == res_path)
            {
                chain = mChains[i];
                break;
            }
        }

        if (chain == null)
        {
            GameObject go = new GameObject("chain_" + System.IO.Path.GetFileName(res_path));
            chain = go.AddComponent<ChainControl>();
			chain.SetParams(res_path, jump_time, detail, delay, duration, interval, offset_y, width_scale, jump_by_index);
            mChains.Add(chain);
        }
        chain.SetID(chain_id);
    }

    /// <summary>
    /// Only the first chain with the id is cleared and taken out of the pool, so it is never handed
    /// out again.
    /// </summary>
    public void ClearChain(int chain_id)
	{
		for (int i = 0; i < mChains.Count; i++) 
		{
			if (mChains[i].GetID() == chain_id)
			{
				mChains[i].Clear ();
				mChains.RemoveAt (i);
				break;
			}
		}
    }

    //设置特效的路径，会从一个单位释放到其他单体
    //参数列表：特效的ID;起始单位的ID;目标单位的ID列表
    public void SetPath(int chain_id, int start_warrior, List<int> target_warriors)
    {
        // Only the first chain with this id receives the path; an unknown id is ignored.
        foreach (ChainControl i in mChains)
        {
            if (i.GetID() == chain_id)
            {
                i.SetPath(start_warrior, target_warriors);
                break;
            }
        }
    }

    //设置特效的路径，从一个地点释放到一个单体
    //参数列表：特效的ID;起始点的X坐标;起始点的Y坐标;目标单位的ID列表
    public void SetPath(int chain_id, float start_x, float start_y, List<int> target_warriors)
    {
        foreach (ChainControl i in mChains)
        {
            if (i.GetID() == chain_id)
            {
                i.SetPath(start_x, start_y, target_warriors);
                break;
            }
        }
    }

    //设置特效的路径，从一个地点释放到另外一个地点
    //参数列表：特效的ID;起始点的X坐标;起始点的Y坐标;终点的X坐标;终点的Y坐标
    public void SetPath(int chain_id, float start_x, float start_y, float end_x, float end_y)
    {
        foreach (ChainControl i in mChains)
        {
            if (i.GetID() == chain_id)
            {
                i.SetPath(start_x, start_y, end_x, end_y);
                break;
            }
        }
    }

    private Dictionary<string, LuaFunction> mRecalcFunctions = new Dictionary<string, LuaFunction>();
	public void SetRecalculateFunc(string res_path, LuaFunction lf)
    {
        // Dictionary.Add throws if a function is already stored for this res_path.
        mRecalcFunctions.Add(res_path, lf);
    }

	public void GetRecaculateValue(string res_path, float distance, ref float displacement, ref float width)
	{
        LuaFunction lf = null;
        if (mRecalcFunctions.TryGetValue(res_path, out lf))
        {
            // The current displacement and width are passed in. The results replace them only when
            // exactly two values come back, and each must be a boxed double, since unboxing to
            // double fails for other types. An unknown res_path leaves both values unchanged.
            object[] result = lf.Call(new object[] {distance, displacement, width});
            if (result != null && result.Length == 2)
			{
				displacement = (float)((double)(result[0]));
				width = (float)((double)(result[1]));
			}
        }
    }
}
