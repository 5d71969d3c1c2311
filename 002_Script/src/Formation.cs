/*
 * Places a formation's soldiers in world space: each local offset, given relative to the
 * commander, is rotated from +Z to the commander's heading, moved to the commander's position and
 * cached per slot for GetPosG. Slots are recomputed only by the constructor and by
 * SetCammanderPosAndDir, and only while an offset table is set, so SetOverridePos takes effect at
 * the next commander update.
 */
#define _ENABLE_PROFILE

using UnityEngine;

public class Formation
{
	/// <summary>
	/// 阵位数量，如果阵位数量为0，则会强行增加一个阵位
	/// </summary>
	public Formation( Vector3 vPos, Vector3 vDir, int nPosInUse, Vector3 [] overridePos )
	{
		m_nPosInUse = nPosInUse;
		m_kCommanderPosG = vPos;
		m_kCommanderDirG = vDir;
		m_lsOverridePosL = overridePos;
		m_lsSoldirePosG = new Vector3[Mathf.Max( nPosInUse, 1 )];
		if( m_lsOverridePosL != null )
		{
			UpdateOverrideGlobalData();
		}
	}
	
	public void SetCammanderPosAndDir( Vector3 kPos, Vector3 kDir )
	{
		m_kCommanderPosG = kPos;
		m_kCommanderDirG = kDir;
		if( m_lsOverridePosL != null )
		{
			UpdateOverrideGlobalData();
		}
	}
	
	private void UpdateOverrideGlobalData()
	{
		m_kQ.SetFromToRotation( Vector3.forward, m_kCommanderDirG );
		m_kMat.SetTRS( m_kCommanderPosG, m_kQ, Vector3.one );
		
		// Slots past the end of the table reuse its last offset: with 3 offsets and 5 slots in
		// use, slots 3 and 4 both take offset 2.
		int nLastPos = m_lsOverridePosL.Length - 1;
		for( int n = 0; n < m_nPosInUse; ++n )
		{
			m_lsSoldirePosG[n] = m_kMat.MultiplyPoint( m_lsOverridePosL[Mathf.Min( n, nLastPos )] );
		}
	}
	
	public Vector3 GetPosG( int nIndex )
	{
		if( nIndex < 0 )
		{
			nIndex = 0;
		}
		else if( nIndex >= m_lsSoldirePosG.Length )
		{
			nIndex = m_lsSoldirePosG.Length - 1;
		}
		return m_lsSoldirePosG[nIndex];
	}
	
	public void SetOverridePos( Vector3[] overridePos )
	{
		m_lsOverridePosL = overridePos;
	}
	
	
	
	private Vector3 m_kCommanderPosG;
	private Vector3 m_kCommanderDirG;
	private int m_nPosInUse;
	
	// 外部传入的阵表，左手坐标系，以前方为Z正向，右方为X正向，参考坐标为战将坐标，坐标已转换
	// 在这之前，阵形必须已经对位置值和数量做过转换，例如容量不足或者过量
	// 最后一项即为最后一个阵位的偏移坐标，可以用于扩展阵型的容量
	private Vector3 [] m_lsOverridePosL;
	
	private Vector3 [] m_lsSoldirePosG;
	
	private Matrix4x4 m_kMat = new Matrix4x4();
	private Quaternion m_kQ = new Quaternion();
}
