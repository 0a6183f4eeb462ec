/*
 * A popup that shows and hides in one step, with no intermediate states. UpdateVisibility plays
 * the "show" or "hide" segment when an animation exists, and otherwise toggles every direct
 * child's active flag. The state then changes and the shown or hidden notification fires
 * immediately.
 */
using UnityEngine;

[ExecuteInEditMode]
public class F2UUIPopup : F2UUIBasePopup
{
	protected const string SHOW_LABEL = "show";
	protected const string HIDE_LABEL = "hide";
	
	protected PopupState _state = PopupState.Hidden;
	public virtual PopupState State { get { return _state; } }

	protected bool HasAnimation { get { return _animation!=null; } }
	
	// Initialization
	protected override void Initialize()
	{
		base.Initialize();
    
		if(_state==PopupState.Hidden)
		{
			UpdateVisibility(false);
		}
	}
		
	// Pop-Up Stuffs
	protected override void OnShow()
	{
		UpdateVisibility(true);
		SetPopupState(PopupState.Shown);
	}
	
	protected override void OnHide ()
	{
		UpdateVisibility(false);
		SetPopupState(PopupState.Hidden);
	}
	
	protected virtual void SetPopupState(PopupState state)
	{
		_state = state;
		switch(state)
		{
		case PopupState.Shown:
			NotifyShown();
			break;
		case PopupState.Hidden:
			NotifyHidden();
			break;
		}
	}
	
	private void UpdateVisibility(bool visible)
	{
		if(HasAnimation)
		{
			_animation.GotoAndPlay(visible ? SHOW_LABEL : HIDE_LABEL,false);
		}
		else
		{
		    for (int i = 0; i < transform.childCount; i++)
			{
		        // Only children are toggled, so the popup's own object stays active and can show
		        // them again.
		        transform.GetChild(i).gameObject.SetActive(visible);
			}
		}
	}
	
	public enum PopupState
	{
		Hidden,
		Shown
	}
}
