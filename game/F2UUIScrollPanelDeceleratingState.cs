/*
 * Continues a swipe after release: each frame the speed is scaled by SwipeDeceleration and added
 * to the offset. It stops when the offset passes either end or the speed falls below
 * MIN_ACCELERATION. For example, 0.01 at 0.96 per frame takes about 74 frames.
 */
using UnityEngine;

public class F2UUIScrollPanelDeceleratingState : F2UUIScrollPanelState
{
	private const float MIN_ACCELERATION = 0.0005f;
	
	public F2UUIScrollPanelDeceleratingState (F2UUIScrollPanel scrollPanel) : base(scrollPanel)
	{
	}
	
	public override void OnExecute ()
	{
		base.OnExecute();		
		UpdateDecelerating();
	}
	
	private void UpdateDecelerating()
	{		
		_scrollPanel.CurrentDecelerationOffset*=_scrollPanel.SwipeDeceleration;
		_scrollPanel.ScrollingOffset+= _scrollPanel.CurrentDecelerationOffset;
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
		// Every exit, including one into check-for-drag, clamps the offset back into
		// 0..GetScrollingSize() and deactivates the panel.
		if(_scrollPanel.ScrollingOffset > _scrollPanel.GetScrollingSize())
		{
			_scrollPanel.ScrollingOffset = _scrollPanel.GetScrollingSize();
		}
		else if(_scrollPanel.ScrollingOffset < 0)
		{
			_scrollPanel.ScrollingOffset = 0;
		}
		_scrollPanel.Deactivate();
	}
	
	public override bool GotoIdleState() 
	{
		return _scrollPanel.ScrollingOffset > _scrollPanel.GetScrollingSize() ||
			_scrollPanel.ScrollingOffset < 0 ||
			Mathf.Abs(_scrollPanel.CurrentDecelerationOffset)<MIN_ACCELERATION;
	}
}
