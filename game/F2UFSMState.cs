using System.Collections.Generic;

/// <summary>
/// A state of an F2UFSM. Subclasses override OnEnter, OnExecute and OnExit; the transitions are
/// checked in the order they were added.
/// </summary>
public class F2UFSMState
{
    private List<F2UFSMTransition> _transitions = new List<F2UFSMTransition>();

    public List<F2UFSMTransition> Transitions
    {
        get { return _transitions; }
    }

    /// <summary>
    /// Runs once when the state machine enters this state, before its first OnExecute.
    /// </summary>
    public virtual void OnEnter()
    {
    }

    /// <summary>
    /// Runs on every update of the state machine while this is the current state.
    /// </summary>
    public virtual void OnExecute()
    {
    }

    /// <summary>
    /// Runs once when a transition or a new current state leaves this state.
    /// </summary>
    public virtual void OnExit()
    {
    }

    public void AddTransition(F2UFSMState toState, F2UFSMTransition.OnTransitionDelegate delegateFunction)
    {
        _transitions.Add(new F2UFSMTransition(toState, delegateFunction));
    }
}
