/*
 * Base for the scroll panel states, holding the panel and the transition checks. It reports idle
 * once the touch is released, which also deactivates the panel. It reports returning when the
 * touch is released with ScrollingOffset outside 0 to GetScrollingSize().
 */
using UnityEngine;
public class F2UUIScrollPanelState : F2UFSMState
{
	protected F2UUIScrollPanel _scrollPanel;
	
    public F2UUIScrollPanelState(F2UUIScrollPanel scrollPanel){
    	_scrollPanel = scrollPanel;
    }

    public virtual bool GotoIdleState()
    {
        if( !_scrollPanel.IsTouchPressed()) {
            _scrollPanel.Deactivate();
            return true;
        }
        return false;
    }
	
	public virtual bool GotoCheckForDraggingState(){
		return _scrollPanel.IsHitAreaPressed(false);
	}

    public bool GotoReturningState(){
    	return !_scrollPanel.IsTouchPressed() && (_scrollPanel.ScrollingOffset < 0 ||_scrollPanel.ScrollingOffset > _scrollPanel.GetScrollingSize());
	}
    public bool GotoScrollingToItemState(){
        return _scrollPanel.SelectedItem != null;
	}
}
