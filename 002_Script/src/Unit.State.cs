/*
 * Unit state-machine states: each casts its FSMControl owner to Unit, starts an animation or idles
 * the unit in Enter, and in CheckTransitions returns the ID of the state to switch to, or its own
 * ID to stay. Idle and Move switch to Death as soon as the unit's death flag is set; Death returns
 * to Idle once the flag is cleared, as Revive and SetAlive do. Move drops to Idle when speed falls
 * below 0.01.
 */
using UnityEngine;

// 攻击状态
public class UnitFSMStateAttack : FSMState
{
	public UnitFSMStateAttack(StateID eID, FSMControl kControl) : base(eID, kControl)
	{}

	public override void Enter()
	{
		Unit kUnit = (Unit)m_kControl;

		kUnit.PlayAnim("attack");
		
		base.Enter();
	}
};

// 死亡状态
public class UnitFSMStateDeath : FSMState
{
	public UnitFSMStateDeath(StateID eID, FSMControl kControl) : base(eID, kControl)
	{}
	
	public override StateID CheckTransitions()
	{
		Unit kUnit = (Unit)m_kControl;
		
		if (!kUnit.GetDeath())
		{
			return StateID.UNIT_SID_IDLE;
		}
		
		return m_eID;
	}

    protected float m_fTime = 0.0f;

	public override void Enter()
	{
		Unit kUnit = (Unit)m_kControl;

		// Passing true as bDie clamps the clip on its last frame and gives the body a random yaw.
		kUnit.PlayAnim("die", true);

        // The body stays visible for 5 seconds of Update time before Hide lowers it; each Enter
        // rearms the countdown.
        m_fTime = 5.0f;
		
		base.Enter();
	}
	
	public override void Exit()
	{
		base.Exit();
	}

	public override void Update(float fDelta)
	{
        // Once the countdown has passed zero the state does nothing, not even base.Update, so Hide
        // runs only once per entry.
        if (m_fTime < 0.0f)
		{
			return;
		}

        m_fTime -= fDelta;

        if (m_fTime < 0.0f)
        {
            Unit kUnit = (Unit)m_kControl;

            kUnit.Hide();
        }


		base.Update(fDelta);
	}
};

// 待机状态
public class UnitFSMStateIdle : FSMState
{
	public UnitFSMStateIdle(StateID eID, FSMControl kControl) : base(eID, kControl)
	{}
	
	public override StateID CheckTransitions()
	{
		Unit kUnit = (Unit)m_kControl;
		
		if (kUnit.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
		}
		
		return m_eID;
	}


	public override void Enter()
	{
		Unit kUnit = (Unit)m_kControl;

        kUnit.Idle();
		
		base.Enter();
	}
	
	public override void Exit()
	{
		base.Exit();
	}
	
	public bool IsFarFromTarget()
	{
		Unit kUnit = (Unit)m_kControl;

        // ArriveTarget also reports arrival when the warrior has won, so this returns false then.
        if(kUnit.ArriveTarget())
        {
            return false;
        }

		return true;
	}
};

// 行走状态
public class UnitFSMStateMove : FSMState
{
	public UnitFSMStateMove(StateID eID, FSMControl kControl) : base(eID, kControl)
	{}

	public override void Enter()
	{
		Unit kUnit = (Unit)m_kControl;

		kUnit.PlayAnim("run");
		
		base.Enter();
	}
	
	public override void Exit()
	{
		base.Exit();
	}
	
	public override StateID CheckTransitions()
	{
		Unit kUnit = (Unit)m_kControl;
		
		if (kUnit.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
		}

		if (kUnit.GetVel().magnitude < 0.01f)
		{
			return StateID.UNIT_SID_IDLE;
		}

		return m_eID;
	}
};

// 胜利状态
public class UnitFSMStateWin : FSMState
{
	public UnitFSMStateWin(StateID eID, FSMControl kControl) : base(eID, kControl)
	{}
	
	public override StateID CheckTransitions()
	{
		return m_eID;
	}
	
	public override void Enter()
	{
		Unit kUnit = (Unit)m_kControl;

        kUnit.Idle();

        // Entering Win also refreshes the formation of the battlefield's warriors.
        Game.Instance().GetBattlefield().GetWarriors().RefreshFormation();
			
		base.Enter();
	}
};
