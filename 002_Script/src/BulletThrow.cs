/*
 * Runs a repeating throw effect on an animated object: a trail rests on the "Dummy" child until
 * the throw animation event fires, then a reusable BulletBase flies it to m_kTarget. On arrival
 * the trail is hidden and, m_kHideTime later, moved back to the dummy and shown for the next
 * throw. Update does nothing until Start has found the dummy node and loaded the trail.
 */
using UnityEngine;

public class BulletThrow : MonoBehaviour 
{
	public string m_kTrailFxPath;	//弹头ParticleSystem
	public string m_kHitFxPath;	//hitPs
	public string m_kCurvePath;	//curve动画

	public Transform m_kTarget;		//目标

	public Vector3 m_kOffset;	//目标相对偏移
	//ps
	public float m_kHideTime = 0.3f;	//到达等待时间
	//curve
	public float m_kFlyTime;	//飞行时间
	public float m_kFlyHeight;	//飞行高度

	/// <summary>
	/// Targets closer than m_kMinRange are aimed at a point m_kMinOffset short of them rather than
	/// at the target itself.
	/// </summary>
	public float m_kMinRange = 40;
	public float m_kMinOffset = 9;

	//	internal stuff
	private GameObject m_kTrailFx;
	private GameObject m_kHitFx;
	private GameObject m_kCurve;
	private Transform m_kTrans;
    private Transform m_kDummyNode;
	private AnimationEventBroadcaster m_kBroadcaster;
	
	private BulletBase m_kBullet = new BulletBase();
	/// <summary>
	/// Time at which the trail reappears after an arrival; 0 means no reappearance is pending.
	/// </summary>
	private float m_fActiveTime = 0f;
	private bool  m_bFollowing  = true;
	/// <summary>
	/// Set by the throw event so the bullet is re-aimed exactly once per throw.
	/// </summary>
	private bool m_bOnce = false;
	#region Unity hooks
	
	void Start () 
	{
		m_kTrailFx = VALSANEX.ResourceMgr.SyncLoadResource(m_kTrailFxPath, true, false);
		m_kHitFx = VALSANEX.ResourceMgr.SyncLoadResource(m_kHitFxPath, true, false);
		m_kCurve = VALSANEX.ResourceMgr.SyncLoadResource(m_kCurvePath, true, false);
		
		m_kTrailFx.SetActive(false);
		m_kHitFx.SetActive(false);

        GameObject _flyDummy = UnityTools.FindRecursive(gameObject, "Dummy");
        if (_flyDummy != null)
        {
            m_kDummyNode = _flyDummy.transform;
        }

		m_kTrans = transform;
		// The bullet is set up not to auto-destroy, so arrival only hides the trail and the same
		// objects serve every throw.
		m_kBullet.ArrivedCallback += new BulletBase.OnArrived(OnArrive);

		m_kBroadcaster = GetComponentInChildren<AnimationEventBroadcaster>(true);
		if (m_kBroadcaster != null)
		{
			m_kBroadcaster.events += OnAnimationThrowEnd;
		}
		
		// The initial setup below aims at this object's own transform; the real target is applied
		// through SetNewTarget when the throw event fires.
		if (m_kTarget != null) 
		{
			m_kTrans.LookAt(m_kTarget);
		}
		//bullet init
		m_kBullet.SetTrackingBullet(m_kDummyNode.position, m_kTrans, 
			                       	m_kFlyTime, m_kFlyHeight, 
			                       	m_kTrailFx, m_kCurve, m_kHitFx,
			                        null, false, 0, true, m_kOffset);
	}
	
	void Update () 
	{
        if (m_kDummyNode == null || m_kTrailFx == null)
		{
			return;
		}

		// A pending reappearance takes priority: the trail returns to the dummy and following
		// resumes.
		if (m_fActiveTime > 0 && Time.time > m_fActiveTime)
		{
			m_fActiveTime = 0;
            m_kTrailFx.transform.position = m_kDummyNode.position;
			if(!m_kTrailFx.activeSelf)
			{
				m_kTrailFx.SetActive(true);
			}
			m_bFollowing = true;
			if (m_kTarget != null) 
			{
				m_kTrans.LookAt(m_kTarget);
			}
		}
		else if (m_bFollowing) 
		{
            m_kTrailFx.transform.position = m_kDummyNode.position;
			if(!m_kTrailFx.activeSelf)
			{
				m_kTrailFx.SetActive(true);
			}
		}
		else if (m_kTarget != null) 
		{
			// Example: a target 30 units away with m_kMinRange 40 and m_kMinOffset 9 aims at a
			// fixed point 21 units out. A target 50 units away is tracked directly.
			if(m_bOnce)
			{
				 m_bOnce = false;
				float _diff = (m_kDummyNode.position - m_kTarget.position).magnitude;
				if(_diff < m_kMinRange)
				{
					m_kBullet.SetNewTarget(m_kDummyNode, Vector3.MoveTowards(m_kDummyNode.position,m_kTarget.position,_diff - m_kMinOffset));
				}
				else
				{
					m_kBullet.SetNewTarget(m_kDummyNode, m_kTarget);
				}
			}
			// Between arrival and reappearance this call returns at once, because the finished
			// bullet has cleared m_bInited.
			m_kBullet.Update();
		}
	}
	
	void OnDestroy () 
	{
		if (m_kBroadcaster != null)
		{
			m_kBroadcaster.events -= OnAnimationThrowEnd;
		}
		if(m_kTrailFx) Destroy(m_kTrailFx);
		if (m_kHitFx != null) Destroy(m_kHitFx);
		if (m_kCurve != null) Destroy(m_kCurve);
	}

	/// <summary>
	/// Animation event: release the trail from the dummy and request one re-aim on the next Update.
	/// </summary>
	void OnAnimationThrowEnd()
	{
		m_fActiveTime = 0;
		m_bFollowing = false;
		m_bOnce = true;
	}

	/// <summary>
	/// Called by the bullet on arrival; schedules the trail's return m_kHideTime seconds later.
	/// </summary>
	void OnArrive()
	{
		m_fActiveTime = Time.time + m_kHideTime;
		m_kTrailFx.SetActive(false);
	}
	
	#endregion

	public void SetTarget(Transform tar)
	{
		if (tar != m_kTarget) m_kTarget = tar;
	}

	public void Pause()
	{
		m_kBullet.Pause();
	}
	
	public void Resume()
	{
		m_kBullet.Resume();
	}
}
