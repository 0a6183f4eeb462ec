using System.Collections.Generic;

/// <summary>
/// Finite state machine. Setting CurrentState only records the state: it is entered (OnEnter) at
/// the next Update, before its first OnExecute, so it may be set in Awake before other objects are
/// awake. A transition leaves the old state (OnExit) and enters the new one in the same Update.
/// </summary>
public class F2UFSM
{
    private List<F2UFSMState> _states = new List<F2UFSMState>();
    private F2UFSMState _currentState;
    private bool _isCurrentStateEntered;

    public F2UFSMState CurrentState
    {
        get { return _currentState; }
        set
        {
            // Only a state that was entered is exited.
            if (_currentState != null && _isCurrentStateEntered)
            {
                _currentState.OnExit();
            }

            _currentState = value;
            _isCurrentStateEntered = false;
        }
    }

    public void AddState(F2UFSMState state)
    {
        if (!_states.Contains(state))
        {
            _states.Add(state);
        }
    }

    /// <summary>
    /// Enters the current state if it was not entered yet, runs its OnExecute, then takes the
    /// first of its transitions, in the order added, whose check is true (at most one per update).
    /// </summary>
    public void Update()
    {
        if (_currentState == null)
        {
            return;
        }

        F2UFSMState state = _currentState;
        if (!_isCurrentStateEntered)
        {
            _isCurrentStateEntered = true;
            state.OnEnter();
        }

        // OnEnter or OnExecute may set a new current state (or release the machine); the new
        // state runs from the next update.
        if (state == _currentState)
        {
            state.OnExecute();
        }

        if (state != _currentState)
        {
            return;
        }

        List<F2UFSMTransition> transitions = state.Transitions;
        for (int i = 0; i < transitions.Count; i++)
        {
            if (transitions[i].Check())
            {
                state.OnExit();
                _currentState = transitions[i].ToState;
                _isCurrentStateEntered = true;
                _currentState.OnEnter();
                break;
            }
        }
    }

    /// <summary>
    /// Drops the states without exiting the current one; the machine is not used afterwards.
    /// </summary>
    public void Release()
    {
        _states.Clear();
        _currentState = null;
        _isCurrentStateEntered = false;
    }
}
