/*
 * Drag state of the scroll panel. While the touch is held, each frame's touch movement along the
 * panel's axis is added to ScrollingOffset, and the last few moved touch positions are kept. On
 * release, GotoDeceleratingState turns the largest recent displacement into a per-frame speed for
 * deceleration. OnEnter seeds LastTouchPosition so the first frame adds no jump.
 */
using UnityEngine;
using System.Collections.Generic;

public class F2UUIScrollPanelDraggingState : F2UUIScrollPanelState
{
    private const float LAST_FRAMES_FOR_DECELERATION = 3f;
  	private const float REQUIRED_DECELERATION_OFFSET = 0.07f;

	private List<Vector3> _framesForDeceleration = new List<Vector3>();


    public F2UUIScrollPanelDraggingState(F2UUIScrollPanel scrollPanel) : base(scrollPanel){}
	
	public override void OnEnter(){
		base.OnEnter();
		_scrollPanel.LastTouchPosition = _scrollPanel.GetTouchWorldPosition();
        _scrollPanel.Activate(true);
        _framesForDeceleration.Clear();
    }
	
	public override void OnExecute(){
		base.OnExecute();
        UpdateDragging();
    }

    public override void OnExit(){
		base.OnExit();
		_scrollPanel.Deactivate();
	}

    private void UpdateDragging(){
        Vector2 newPosition = _scrollPanel.GetTouchWorldPosition();
        if(_scrollPanel.LastTouchPosition != newPosition ){
            Vector2 offset = _scrollPanel.LastTouchPosition - newPosition;
            // Vertical adds new.y − last.y; horizontal adds last.x − new.x.
            _scrollPanel.ScrollingOffset += _scrollPanel._orientation == F2UUIScrollPanel.Orientation.Vertical ? -offset.y : offset.x;

            // Checking Count > 3 before adding keeps at most four positions. Only frames where the
            // touch moved are recorded.
            if(_framesForDeceleration.Count > LAST_FRAMES_FOR_DECELERATION){
                _framesForDeceleration.RemoveAt(0);
            }
            _framesForDeceleration.Add(newPosition);
        }
        _scrollPanel.LastTouchPosition = newPosition;
    }

    public bool GotoDeceleratingState()
    {
        Vector2 newPosition = _scrollPanel.GetTouchWorldPosition();
        if(!_scrollPanel.IsTouchPressed()){
            _scrollPanel.CurrentDecelerationOffset = 0;
            for(int i=0;i < _framesForDeceleration.Count;i++){
                Vector3 previous = _framesForDeceleration[i];
                // Uses the same sign convention as UpdateDragging, measured between the release
                // position and each stored position; the offset with the largest magnitude wins.
                float offset = _scrollPanel._orientation == F2UUIScrollPanel.Orientation.Vertical ? newPosition.y - previous.y : previous.x - newPosition.x;
                _scrollPanel.CurrentDecelerationOffset = Mathf.Abs(offset) > Mathf.Abs(_scrollPanel.CurrentDecelerationOffset) ?
                    offset :
                    _scrollPanel.CurrentDecelerationOffset;                
            }
            if(Mathf.Abs(_scrollPanel.CurrentDecelerationOffset) > REQUIRED_DECELERATION_OFFSET){
                // Example, vertical: stored y values run from 1.0 to 1.3 and the release is at
                // 1.35. The largest offset, 0.35, exceeds 0.07 and is divided by 3 to about 0.117.
                _scrollPanel.CurrentDecelerationOffset *= 1 / LAST_FRAMES_FOR_DECELERATION;
                return true;
            }
        }
        return false;
    }
}
