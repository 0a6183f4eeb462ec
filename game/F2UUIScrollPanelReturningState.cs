/*
 * Springs the panel back after an overscroll. OnEnter picks the end to return to, and each frame
 * the remaining distance shrinks by the factor ReturningDeceleration until it is under 0.0005.
 */
using UnityEngine;

public class F2UUIScrollPanelReturningState : F2UUIScrollPanelState
{    
	private const float MIN_RETURNING_OFFSET = 0.0005f;
	
	private float _currentReturningOffset;
	private float _returningDestination;
	
    public F2UUIScrollPanelReturningState(F2UUIScrollPanel scrollPanel) : base(scrollPanel){}
	
	public override void OnEnter(){
		base.OnEnter();
        _returningDestination = _scrollPanel.HasContentToScroll && _scrollPanel.ScrollingOffset >_scrollPanel.GetScrollingSize() ?
            _scrollPanel.GetContentSize() - _scrollPanel.GetVisibleAreaSize() :
            0;
    	_currentReturningOffset = _scrollPanel.ScrollingOffset - _returningDestination;
	}
	
	public override void OnExecute(){
		base.OnExecute();
		_scrollPanel.ScrollingOffset = _returningDestination + _currentReturningOffset;
        // Example: an overshoot of 0.1 with a factor of 0.8 goes 0.1, 0.08, 0.064 and so on. The
        // override of GotoIdleState skips the base touch check, so idle depends on distance alone.
        _currentReturningOffset *= _scrollPanel.ReturningDeceleration;
	}

    public override bool GotoIdleState()
    {
        return Mathf.Abs(_currentReturningOffset) < MIN_RETURNING_OFFSET;
    }
}
