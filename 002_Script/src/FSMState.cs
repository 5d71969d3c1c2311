/*
 * Base state holding its ID and owning controller, with virtual hooks that do nothing unless a
 * subclass overrides them.
 */
using UnityEngine;

//
// 时间线一切，时间是线，状态是点，状态不会彼此相交，直至死亡永不
//
public class FSMState
{
	protected FSMControl	m_kControl;
	protected StateID		m_eID;
	
	public FSMState (StateID eID, FSMControl kControl)
	{
		m_eID 		= eID;
		m_kControl	= kControl;
	}
	
	/// <summary>
	/// The default CheckTransitions returns this ID, so a state that does not override it never
	/// asks to switch.
	/// </summary>
	public StateID		GetID			() { return m_eID; }
	//
	// 消息传递到状态里面，状态先检查消息是否可以改变自己或者告诉状态机，
	// 状态机检查之后确发到另外的状态，
	// 总之，消息只进入当前状态，告诉状态机结果，状态机也只用当前状态就可以了
	//
	public virtual	StateID		CheckTransitions()	{ return m_eID; }
	//
	// 检查完后消息通知状态机，状态机如果发现非同一类型状态，相应该进行状态的改变了
	// 状态机主管切换所有状态
	// 状态机检查状态切换是否符合规矩,符合则切换
	//
	public virtual	void		Update			(float fDelta) {}
	public virtual	void		Enter			() {}
	public virtual	void		Exit			() {}
	
}
