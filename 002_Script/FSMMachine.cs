/*
 * State machine of a unit: holds its states by ID and runs the current one. Each UpdateMachine asks
 * the current state for its next ID; a different ID that names a registered state makes the machine
 * Exit the old state and Enter the new one, then the current state updates. An ID with no state
 * registered leaves the machine where it is.
 */
using System.Collections.Generic;

public class FSMMachine
{
    private readonly Dictionary<StateID, FSMState> m_kStates = new Dictionary<StateID, FSMState>();
    private FSMState m_kCurrentState;

    public void AddState(FSMState kState)
    {
        m_kStates[kState.GetID()] = kState;
    }

    /// <summary>Makes the state current and enters it.</summary>
    public void SetDefaultState(FSMState kState)
    {
        m_kCurrentState = kState;
        m_kCurrentState.Enter();
    }

    public FSMState GetCurrentState()
    {
        return m_kCurrentState;
    }

    public StateID GetCurrentStateID()
    {
        return m_kCurrentState.GetID();
    }

    public void UpdateMachine(float fDelta)
    {
        if (m_kCurrentState == null)
        {
            return;
        }
        StateID eNext = m_kCurrentState.CheckTransitions();
        FSMState kNext;
        if (eNext != m_kCurrentState.GetID() && m_kStates.TryGetValue(eNext, out kNext))
        {
            m_kCurrentState.Exit();
            m_kCurrentState = kNext;
            m_kCurrentState.Enter();
        }
        m_kCurrentState.Update(fDelta);
    }
}
