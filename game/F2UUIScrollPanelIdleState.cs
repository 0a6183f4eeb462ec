/*
 * Idle state with no behaviour of its own; its transitions come from F2UUIScrollPanelState.
 */
using UnityEngine;

public class F2UUIScrollPanelIdleState : F2UUIScrollPanelState
{
	
    public F2UUIScrollPanelIdleState(F2UUIScrollPanel scrollPanel) : base(scrollPanel){}
	
}
