/*
 * Waits after a touch begins until it has moved far enough to count as a drag. OnEnter records the
 * start point, and GotoDraggingState returns true while the touch is still pressed and more than
 * StartDragMovement from it, for example 0.1 against the default 0.07.
 */
using UnityEngine;

public class F2UUIScrollPanelCheckingForStartDraggingState : F2UUIScrollPanelState
{
	
	public F2UUIScrollPanelCheckingForStartDraggingState (F2UUIScrollPanel scrollPanel) : base(scrollPanel)
	{
	}
	
	public override void  OnEnter ()
	{
		base.OnEnter();
		_scrollPanel.StartDragPosition = _scrollPanel.GetTouchWorldPosition();
	}
	
	public override void OnExecute ()
	{
		base.OnExecute();
	}
	
	public bool GotoDraggingState() 
	{
		Vector3 currentMousePos = _scrollPanel.GetTouchWorldPosition();		
		float dis = Vector2.Distance(currentMousePos, _scrollPanel.StartDragPosition);
		return dis>_scrollPanel.StartDragMovement && _scrollPanel.IsTouchPressed();
	}
}
