/*
 * A battlefield unit wraps one GameObject, its Animation and optional projectile helpers, and is
 * driven each frame through Update: the state machine runs first, then, unless the current state
 * holds the unit in place, position and facing advance from the stored velocity on the XZ plane,
 * and finally a timed ranged-attack callback may fire. In multiplayer, units of warriors out of
 * view move only one frame in four, with the skipped time added to that step. PlayAnim is the one
 * place that sets the current clip name and arms the ranged-attack timer that UpdateLongDistAttack
 * reads. Many members only store flags and values for other code, such as knockback data and skill
 * timing.
 */
using UnityEngine;
using System.Collections.Generic;

// 战斗单元
public class Unit : FSMControl
{
	protected GameObject m_kGameObject;
	protected Transform m_kTransform;
	protected Warrior m_kWarrior;
	protected int m_nIndex;
	protected int m_nLockedIndex;
	Animation m_kAnimation;
	string m_strAnimation;
	/// <summary>
	/// Found on the model at construction; while non-null, Update runs the ranged-attack timer and
	/// LongDistanceAttack hands targets to it.
	/// </summary>
	public ArrowAnimEvent m_kAE = null;
	/// <summary>
	/// When non-null, PlayAnim skips the random start offset, and pause and resume are forwarded to
	/// it.
	/// </summary>
	public BulletThrow m_kThrow = null;
	private bool m_bDeath;
	private Vector3 m_kVel;
	protected Vector3 m_kTargetPos;
	protected bool m_bTargetTower;
    protected Vector3 m_kKickBackPos;
	private bool m_bPaused;
    EMILITYPE m_eMilitype = EMILITYPE.MT_COUNT;
	bool m_bSufferTuji;
	Vector3 m_kBeTujiDir;
    bool m_bSufferTrap;		// 是否被拒马困住
    Vector3 m_kBeTrapDir;	// 被拒马反弹方向
    float m_kBackTime;		// 被拒马反弹时间
    float m_kBackDist;		// 反弹的距离
    bool m_bDancing;
    float m_fCastingPeriod; // 队长技能，冲刺周期
    float m_fCastingRotateAngle;	// 队长技能冲刺转弯角度
    bool m_bSufferYingji;	// 用于标记部队收到英雄影击

	/// <summary>
	/// Ranged-attack timer: Elapse is the position in a cycle of Length seconds, the callback fires
	/// when Elapse crosses Time, and Once stops the timer after one firing.
	/// </summary>
	protected bool m_bLongDistAttackOnce = false;
	protected bool m_bLongDistAttacking = false;
	protected float m_bLongDistAttackElapse = 0.0f;
	protected float m_bLongDistAttackTime = 0.6f;
	protected float m_bLongDistAttackLength = 0.0f;

    Quaternion m_kQtRotation = new Quaternion();
	float m_fLastAnimSpeedScale = 1f;
	public Vector3 m_kLastAttackPos = Vector3.zero;
	public Vector3 m_kCurAttackPos = Vector3.zero;

    bool m_CanSetPosRot = true;

	// 分帧逻辑
	private int m_nFrameCount = 0;
	/// <summary>
	/// _UpdateFrameLOD cycles the counter through 1, 2, 3, 0, so reduced-rate work keyed to one
	/// value runs once in four frames.
	/// </summary>
	private const int FRAME_LOD_COUNT = 2;
	private const float UPDATE_LOD_SQRT_DIST = 640000f;
	/// <summary>
	/// Time from frames that did not move the unit, applied in a single step when movement next
	/// runs.
	/// </summary>
	private float m_fLODMoveDelta = 0f;

	/// <summary>
	/// m_bLongDistAttackTime keeps 0.6 unless the Animation's object carries a UnitDataConfig with
	/// exactly one float; initPosRot false makes SetPosAndRotate do nothing.
	/// </summary>
	public Unit(GameObject kGo, Warrior kGroup, int nIndex,EMILITYPE miliType, bool initPosRot = true)
    {
        m_kGameObject = kGo;
        m_eMilitype = miliType;
        m_kTransform = m_kGameObject.transform;
        m_kWarrior = kGroup;
        m_nIndex = nIndex;
        m_kVel = Vector3.zero;
        m_kAE = m_kGameObject.GetComponentInChildren<ArrowAnimEvent>();
        m_kAnimation = m_kGameObject.GetComponentInChildren<Animation>();
		if(m_kAnimation != null)
		{
			UnitDataConfig dc = m_kAnimation.GetComponent<UnitDataConfig>();
			if(dc != null && dc.m_kFloatData.Length == 1)
			{
				m_bLongDistAttackTime = dc.m_kFloatData[0];
			}
		}
        m_CanSetPosRot = initPosRot;
    }

    public GameObject GetGameObject()
    {
        return m_kGameObject;
    }

    public bool GetEnemyPos(out Vector3 kPos)
    {
        return GetWarrior().GetAttackTargetMgr().GetUnitAttackTarget(m_nIndex, out kPos);
    }

    public int GetIndex()
    {
        return m_nIndex;
    }

	public int GetLockedIndex()
	{
		return m_nLockedIndex;
	}

	public void SetLockedIndex(int index)
	{
		m_nLockedIndex = index;
	}

    public Transform GetTransform()
    {
        return m_kTransform;
    }

    /// <summary>
    /// Not in view gives false; beyond the distance threshold it is true only when the frame
    /// counter is 0, which outside multiplayer it always is, since only multiplayer advances the
    /// counter.
    /// </summary>
    public bool ShouldUpdateMesh()
    {
        if (m_kWarrior.GetCullState() == eWarriorCullState.Cull_Not_In_View_Field)
            return false;
        if (m_kWarrior.GetSqrtCullDist() > UPDATE_LOD_SQRT_DIST)
        {
            if (m_nFrameCount == 0)
                return true;
            return false;
        }
        return true;
    }

	/// <summary>
	/// Trace: m_nFrameCount++ &gt; 2 is false for 0, 1 and 2, giving 1, 2, 3; at 3 it is true and
	/// the counter resets, so the cycle is 1, 2, 3, 0. Near, in-view warriors keep it at 0.
	/// </summary>
	private void _UpdateFrameLOD()
	{
		if (m_kWarrior.GetCullState() == eWarriorCullState.Cull_Not_In_View_Field)
		{
			if (m_nFrameCount++ > FRAME_LOD_COUNT)
				m_nFrameCount = 0;
		} 
		else if (m_kWarrior.GetSqrtCullDist() > UPDATE_LOD_SQRT_DIST)
		{
			if (m_nFrameCount++ > FRAME_LOD_COUNT)
				m_nFrameCount = 0;
		} 
		else
		{
			m_nFrameCount = 0;
		}
	}

	/// <summary>
	/// Attack, attack-idle, long-distance attack and idle states hold the unit still; with no
	/// current state, or in any other state, movement and rotation run.
	/// </summary>
	virtual protected bool _ShouldChangePosRot()
    {
        if (m_kMachine.GetCurrentState() == null)
        {
            return true;
        }
        StateID kID = m_kMachine.GetCurrentStateID();
        if ( kID == StateID.UNIT_SID_ATTACK_LONGDISTANCE || kID == StateID.UNIT_SID_ATTACK_IDLE 
            || kID == StateID.UNIT_SID_ATTACK || kID == StateID.UNIT_SID_IDLE)
        {
			return false;
        }

        return true;
    }

	/// <summary>
	/// Paused units skip everything, including the attack timer; the state machine runs first so
	/// movement uses the velocity its states just set.
	/// </summary>
	virtual public void Update(float fDelta)
	{
        if (m_bPaused)
        {
            return;
        }

		if (m_kMachine != null && Game.Instance().GetBattlefield().m_bUnitFSMEnabled)
		{
			m_kMachine.UpdateMachine(fDelta);
		}

		if (Game.Instance().GetBattlefield().IsMultiPlayer())
		{
			_UpdateFrameLOD();
		}

		if (_ShouldChangePosRot())
		{
			eWarriorCullState eCull = m_kWarrior.GetCullState();
			if (eCull == eWarriorCullState.Cull_Not_In_View_Field || eCull == eWarriorCullState.Cull_In_Frustum)
			{
				m_fLODMoveDelta += fDelta;
			}
			// In-frustum units move every frame; units not in view move only when the counter
			// reaches 2, consuming the accumulated time; other cull states neither accumulate nor
			// move.
			if ((eCull == eWarriorCullState.Cull_Not_In_View_Field && m_nFrameCount == FRAME_LOD_COUNT)
				|| eCull == eWarriorCullState.Cull_In_Frustum)
			{
				UpdateMove(m_fLODMoveDelta);
				UpdateRotation(m_fLODMoveDelta);
				m_fLODMoveDelta = 0f;
			}
		}

		if (m_kAE != null)
		{
			UpdateLongDistAttack(fDelta);
		}
	}

	private void UpdateLongDistAttack(float delta)
	{
		if(m_bLongDistAttacking)
		{
			// Example with Time 0.6 and Length 1.0: Elapse 0.55 plus 0.1 crosses 0.6 and fires;
			// later 0.95 plus 0.1 gives 1.05, which wraps to 0.05.
			if(m_bLongDistAttackElapse < m_bLongDistAttackTime && m_bLongDistAttackElapse + delta > m_bLongDistAttackTime)
			{
				m_kAE.Callback(0);
				if(m_bLongDistAttackOnce)
				{
					m_bLongDistAttacking = false;
					m_bLongDistAttackOnce = false;
					m_bLongDistAttackElapse = 0.0f;
				}
			}
			m_bLongDistAttackElapse += delta;
			if(m_bLongDistAttackElapse > m_bLongDistAttackLength)
			{
				m_bLongDistAttackElapse -= m_bLongDistAttackLength;
			}
		}
	}

    public void SetPosAndRotate(Vector3 lookAtPos)
    {
        if (!m_CanSetPosRot)
            return;
        // Uses the stored target position, and lookAtPos serves as a forward direction, not a
        // point to face.
        m_kTransform.position = m_kTargetPos;
        m_kQtRotation.SetLookRotation(lookAtPos);
        m_kTransform.rotation = m_kQtRotation;
    }

    // 更新位置
    virtual public void UpdateMove(float fDelta)
    {
        if (m_bDeath)
        {
            return;
        }
		if (!m_kGameObject.activeSelf)
		{
			return;
		}

        // Only x and z advance, so height, including the drop made by Hide, is kept.
        Vector3 curPos = m_kTransform.position;
        curPos.z += GetVel().z * fDelta;
        curPos.x += GetVel().x * fDelta;
        m_kTransform.position = curPos;
    }

    // 更新方向
    virtual public void UpdateRotation(float fDelta)
    {
        if (m_bDeath)
        {
            return;
        }

        Vector3 kDir = Vector3.zero;
        kDir.x = GetVel().x;
        kDir.z = GetVel().z;
        // A stopped unit normalizes to zero and fails the check below, so it keeps its last
        // facing.
        kDir.Normalize();

        if (kDir.magnitude > 0.01)
        {
			m_kQtRotation.SetLookRotation(kDir);
            m_kTransform.rotation = m_kQtRotation;
        }
    }

    public void Revive(Vector3 targetPos, Vector3 dir)
    {
        SetTargetPos(targetPos);
        // Placing the unit at targetPos also undoes the height drop made by Hide.
        m_kTransform.position = targetPos;
		m_kQtRotation.SetLookRotation(dir);
        m_kTransform.rotation = m_kQtRotation;
        m_bDeath = false;
        m_bSufferTrap = false;
        m_bSufferTuji = false;
    }

	public void SetDeath()
	{
		m_bDeath = true;
	}

	public void SetAlive()
	{
		m_bDeath = false;
	}
	
	public bool GetDeath()
	{
		return m_bDeath;
	}

	public Vector3 GetPos()
	{
		return m_kTransform.position;
	}

	public float GetPosX()
	{
		return m_kTransform.position.x;
	}
	
	public float GetPosZ()
	{
		return m_kTransform.position.z;
	}

	public Vector3 GetDir()
	{
		return m_kTransform.forward;
	}

    Vector3 hideHeight = new Vector3(0, 2, 0);

	public void Hide()
	{
        // Lowers by 2 only from y at or above 0: a unit at y 0 goes to -2, and a second call
        // leaves it there.
        if (m_kTransform.position.y >= 0f)
        {
            m_kTransform.position = m_kTransform.position - hideHeight;
        }

		if (m_kAnimation != null)
		{
			m_kAnimation.Stop();
		}
	}

	public void SetTargetPos(Vector3 kPos)
	{
		m_kTargetPos = kPos;
	}

	public Vector3 GetTargetPos()
	{
		return m_kTargetPos;
	}

	public void SetTargetTower(bool bTower)
	{
		m_bTargetTower = bTower;
	}

	public bool GetTargetTower()
	{
		return m_bTargetTower;
	}

    public void SetKickBackTarget(Vector3 kPos)
    {
        m_kKickBackPos = kPos;
    }

    public Vector3 GetKickBackTarget()
    {
        return m_kKickBackPos;
    }

    public Vector3 GetVel()
    {
        return m_kVel;
    }

    /// <summary>
    /// The vertical value maps to z and the horizontal one to x; y is always 0.
    /// </summary>
    public void SetVel(float fVert, float fHori)
    {
        m_kVel.Set(fHori, 0, fVert);
    }

    public void SetVel(Vector3 kVel)
    {
        m_kVel = kVel;
    }

	public void SetAnimScale(float scale)
	{
		m_fLastAnimSpeedScale = scale;
		if (m_kAnimation != null)
		{ 
			// Only the clip currently named by m_strAnimation gets the new speed.
			AnimationState animStat = m_kAnimation[m_strAnimation];
			if (animStat != null)
			{
				animStat.speed = scale;
			}
		}
	}

	public float GetAnimScale()
	{
		if (m_kAnimation != null)
		{ 
			AnimationState animStat = m_kAnimation[m_strAnimation];
			if (animStat != null)
			{
				return animStat.speed;
			}
		}
		return 1f;
	}

    public float GetAnimLength(string strAnim)
    {
        if (m_kAnimation != null)
        {
            AnimationState animStat = m_kAnimation[strAnim];
            if (animStat != null)
            {
                return animStat.length;
            }
        }
        return 0f;
    }

    public string GetAnimationName()
    {
        return m_strAnimation;
    }

	/// <summary>
	/// once and bDie clamp the clip on its last frame instead of looping; longDistAttack arms the
	/// attack timer; queuedLast queues the previous clip to play after strAnim.
	/// </summary>
	public void PlayAnim(string strAnim, bool bDie = false, bool once = false, bool longDistAttack = false, bool queuedLast = false)
	{
		string lastAnim = string.Empty;
		if(queuedLast)
		{
			lastAnim = m_strAnimation;
		}

		m_strAnimation = strAnim;

		// Every call resets this flag, so a plain PlayAnim such as Idle stops the attack timer.
		m_bLongDistAttacking = longDistAttack;
		bool hasSetLength = false;

		// 播放动画
		if (m_kAnimation != null)
		{
			AnimationState animStat = m_kAnimation[strAnim];


			if (animStat != null)
			{
				// Non-death clips start at a random 0 to 0.5 of their length, so units starting
				// the same clip are offset from each other.
				if (!bDie)
				{
					if (m_kThrow == null)
						animStat.normalizedTime = Random.Range(0.0f, 0.5f);
				}

				if (once || bDie)
				{
					animStat.wrapMode = WrapMode.ClampForever;
				}
				else
				{
					animStat.wrapMode = WrapMode.Loop;
				}

				// 设置动画播放持续时间

				if(m_bLongDistAttacking)
				{
					// Read after the random start, so the timer begins where the clip actually is.
					m_bLongDistAttackLength = animStat.length;
					m_bLongDistAttackElapse = animStat.time;
					hasSetLength = true;
				}
							
				m_kAnimation.CrossFade(strAnim);

				// The current name reverts to the queued previous clip, and Once makes the attack
				// callback fire a single time before the timer stops.
				if(queuedLast)
				{
					m_kAnimation.CrossFadeQueued(lastAnim);
					m_strAnimation = lastAnim;
					m_bLongDistAttackOnce = true;
				}
			}
		}

		// Without a matching clip the timer cycle is a random 1 to 2 seconds starting from zero.
		if(m_bLongDistAttacking && !hasSetLength)
		{
			m_bLongDistAttackLength = Random.Range(1.0f, 2.0f);
			m_bLongDistAttackElapse = 0.0f;
		}

		// 死掉动画
		if (bDie)
		{
			// 随机角度
			float fRandomAngle = Random.Range(1.0f, 360.0f);
			Quaternion kRot = Quaternion.Euler(0.0f, fRandomAngle, 0.0f);
			m_kTransform.rotation *= kRot;
		}
	}

	public Warrior GetWarrior()
	{
		return m_kWarrior;
	}

    /// <summary>
    /// Distance is measured in 3D, so a height difference of 0.1 or more counts as not arrived.
    /// </summary>
    public bool ArriveTarget()
    {
        if(GetWarrior().IsWin())
        {
            return true;
        }
        if ((m_kTransform.position - m_kTargetPos).magnitude < 0.1f)
        {
            return true;
        }
        return false;
    }


	public StateID GetCurrentStateID()
	{
		return m_kMachine.GetCurrentStateID();
	}

	void SetAnimSpeed(GameObject kGo, float fSpeed)
	{
		Animation kAnim = kGo.GetComponent<Animation>();
		if (kAnim == null)
		{
			kAnim = kGo.GetComponentInChildren<Animation>();

			if (kAnim == null)
			{
				return;
			}
		}

		foreach (AnimationState state in kAnim)
		{
			state.speed = fSpeed * Random.Range(0.75f, 1f);
		}
	}

    Dictionary<string, float> m_pause_speed = new Dictionary<string, float>();

    /// <summary>
    /// Enabled states have their speed saved by clip name and set to 0; ResumeAnimation restores
    /// only saved names and clears the map.
    /// </summary>
    public void PauseAnimation()
    {
        if (m_kAnimation != null)
        {
            foreach (AnimationState state in m_kAnimation)
            {
                if (state.enabled)
                {
                    m_pause_speed[state.name] = state.speed;
                    state.speed = 0;
                }
            }
        }

		if(m_kThrow != null)
		{
			m_kThrow.Pause();
		}
    }

    public void ResumeAnimation()
    {
        if (m_kAnimation != null)
        {
            foreach (AnimationState state in m_kAnimation)
            {
                if (m_pause_speed.ContainsKey(state.name))
                {
                    state.speed = m_pause_speed[state.name];
                }
            }
            m_pause_speed.Clear();
        }

		if(m_kThrow != null)
		{
			m_kThrow.Resume();
		}
    }

    public void Pause()
    {
        m_bPaused = true;

		// Only military types ordered before MT_HERO freeze their animation; all types stop
		// updating through m_bPaused.
		if(m_eMilitype < EMILITYPE.MT_HERO)
		{
			PauseAnimation();
		}

    }

    public void Resume()
    {
        m_bPaused = false;

        if (m_kGameObject != null)
        {
            ResumeAnimation();
        }
    }

    public void Idle()
    {
        m_kVel = Vector3.zero;
        PlayAnim("idle");
    }

	// 设置被拒马弹开
	public void SetSufferTrap(bool bSuffer)
	{
		m_bSufferTrap = bSuffer;
	}

	public void SetBackDir(Vector3 target_pos, float backTime)
	{
        m_kBeTrapDir = (target_pos - GetPos()).normalized;
        m_kBackDist = (target_pos - GetPos()).magnitude;
        m_kBackTime = backTime;
	}

	public bool GetSufferTrap()
	{
		return m_bSufferTrap;
	}

	public Vector3 GetSufferTrapDir()
	{
		return m_kBeTrapDir;
	}

	public float GetBackTime()
	{
		return m_kBackTime;
	}

	public float GetBackDist()
	{
		return m_kBackDist;
	}

	public void SetSufferTuji(bool bTure)
	{
		m_bSufferTuji = bTure;
	}

	public void SetSufferTujiDir(Vector3 kDir)
	{
		m_kBeTujiDir = kDir;
	}

	public Vector3 GetSufferTujiDir()
	{
		return m_kBeTujiDir;
	}

	public bool GetSufferTuji()
	{
		return m_bSufferTuji;
	}

	// 设置被英雄影击
	public void SetSufferYingji(bool bTrue)
	{
		m_bSufferYingji = bTrue;
	}

	// 获取是否被英雄影击
	public bool GetSufferYingji()
	{
		return m_bSufferYingji;
	}


	// 设置是否起舞
	public void SetDancing(bool isDancing)
	{
		m_bDancing = isDancing;
	}

	// 获取是否起舞
	public bool IsDancing()
	{
		return m_bDancing;
	}

	// 设置旋转跳跳冲刺时间
	public void SetCastingPeriod(float time)
	{
		m_fCastingPeriod = time;
	}

	public float GetCastingPeriod()
	{
		return m_fCastingPeriod;
	}

	// 设置旋转跳跳冲刺转弯角度
	public void SetCastingRotateAngle(float angle)
	{
		m_fCastingRotateAngle = angle;
	}

	public float GetCastingRotateAngle()
	{
		return m_fCastingRotateAngle;
	}

	public void LongDistanceAttack(List<Vector3> targetList)
	{
		if(m_kAE != null)
		{
			List<Vector3> cloneList = new List<Vector3>();
			for(int i=0; i<targetList.Count; ++i)
			{
				// Each target is shifted by half the unit's offset from its commander: a unit 2
				// units right of the commander aims 1 unit right of each given point. The input
				// list is left unchanged.
				cloneList.Add(targetList[i] + (m_kTransform.position - m_kWarrior.GetCommander().GetPos()) * 0.5f);
			}

			m_kAE.SetStartTarget(m_kTransform.position, cloneList);
		}
	}

	public void ThrowAttack(Transform t)
	{
		if(m_kThrow != null)
		{
			m_kThrow.SetTarget(t);
		}
	}

	public void ForceRot(Quaternion qtRot)
	{
		m_kTransform.rotation = qtRot;
	}

	public void ForceRot(Vector3 kDir)
	{
		if (kDir.magnitude > 0.01)
		{
			m_kQtRotation.SetLookRotation(kDir);
			m_kTransform.rotation = m_kQtRotation;
		}
	}

	public Quaternion GetCurRot()
	{
		return m_kTransform.rotation;
	}

	/// <summary>
	/// Runs an extra state-machine step outside Update, with a 5-second delta, only while in the
	/// attack state.
	/// </summary>
	public void RefreshAttackEnemy()
	{
		// 刷新攻击对像
		if(m_kMachine.GetCurrentStateID() == StateID.UNIT_SID_ATTACK)
		{
			m_kMachine.UpdateMachine(5.0f);
		}
	}
};
