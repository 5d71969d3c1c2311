/*
 * Moves ground tiles along x so the ground seems endless. SetCenter compares each tile with the
 * current and the target center. Tiles more than one tile length (plus 1) from both centers are
 * split by which side of the target they lie on. If no tile lies ahead, or more than one lies
 * behind, the farthest tile behind jumps forward by the total span of all tiles. Start and Update
 * do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainControl : MonoBehaviour {

	//每个地形包含的地表物体
	public Transform[] m_kTerrains;
	
	//每块地形的一条边的长度
	public float m_kLength = 100.0f;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	//根据当前中心和目标中心，把最远的地形块移到前方
	public void SetCenter(float now_x, float tar_x)
	{
	    Vector3 now_pos = new Vector3(now_x, 0, 0);
	    Vector3 tar_pos = new Vector3(tar_x, 0, 0);
	    // 两个中心点只在方向，不需要计算z
	    List<Transform> first = new List<Transform>();
	    List<Transform> second = new List<Transform>();
	    for(int i = 0; i < m_kTerrains.Length; i++)
	    {
	        Vector3 center = m_kTerrains[i].position;
	         // A tile near either center is never moved, so the ground under the current and
	         // target positions stays in place.
	         if((center - now_pos).magnitude > m_kLength + 1.0f && (center - tar_pos).magnitude > m_kLength + 1.0f)
	         {
	            // A positive dot product means the tile lies on the same side of the target as the
	            // current center, that is, behind the direction of travel.
	            if(Vector3.Dot(tar_pos - center, tar_pos - now_pos) > 0)
	            {
	                second.Add(m_kTerrains[i]);
	            }
	            else
	            {
	                first.Add(m_kTerrains[i]);
            	}
	        }
	    }
	
	    // Example with three tiles of length 100 at x = 0, 100 and 200, now = 150 and tar = 200:
	    // only the tile at 0 is far from both centers, and it lies behind, so first is empty and
	    // that tile moves by 300 to x = 300.
	    if(first.Count == 0 || second.Count > 1)
	    {
	        // 排序找到距离now_pos最远的transform，
	        Transform max = null;
	        // Distances are compared as squared magnitudes, which keeps the same order without a
	        // square root.
	        float max_dis = 0;
	        foreach (var t in second)
	        {
	            if((t.position - now_pos).sqrMagnitude > max_dis)
	            {
	                max = t;
	                max_dis = (t.position - now_pos).sqrMagnitude;
	            }
	} 
	
	        if(max != null)
	        {
	            // Moving by the tile count times the length puts the tile just past the far end of
	            // the row. Only one tile moves per call.
	            max.position += new Vector3(m_kTerrains.Length * m_kLength * (tar_x > now_x ? 1 : -1), 0, 0);
	        }
	    }
	}
}
