/*
 * Base holder of a state machine, which is created at construction for subclasses.
 */
using UnityEngine;
public class FSMControl
{	
	protected FSMMachine	m_kMachine;

	public	FSMControl()
	{
		m_kMachine = new FSMMachine();
	}

}
