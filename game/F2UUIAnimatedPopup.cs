/*
 * A popup whose appearance is driven by labelled animation segments. Show and hide play the "show"
 * or "hide" segment. If a "hidden" label exists, the popup counts as animated and passes through
 * Showing or Hiding, which Update turns into Shown or Hidden once playback stops; otherwise the
 * final state is set at once. Entering Shown or Hidden fires the base popup's notifications. The
 * Goto methods set the final state immediately, without waiting for playback.
 */
using UnityEngine;


[ExecuteInEditMode]
public class F2UUIAnimatedPopup : F2UUIBasePopup
{
	protected const string SHOW_LABEL = "show";
	protected const string SHOWN_LABEL = "shown";
	protected const string HIDE_LABEL = "hide";
	protected const string HIDDEN_LABEL = "hidden";
	
	protected PopupState _state = PopupState.Hidden;
	public virtual PopupState State { get { return _state; } }
	
	/// <summary>
	/// A "hidden" label is taken as the sign that the full four-segment set exists.
	/// </summary>
	public virtual bool IsAnimated { get { return _animation.Labels.ContainsKey(HIDDEN_LABEL); } }

	
	// Initialization
	protected override void Initialize()
	{
		base.Initialize();
		if(_animation!=null && _state==PopupState.Hidden)
		{
			if(IsAnimated)
			{
				_animation.GotoAndPlay(HIDDEN_LABEL,false);
			}
			else
			{
				// Without a "hidden" label, the "hide" segment serves as the resting hidden pose.
				_animation.GotoAndPlay(HIDE_LABEL,false);
			}
		}
	}
	
	protected virtual void Update()
	{
		CheckForAnimationState();
	}
	
	protected virtual void CheckForAnimationState()
	{
		switch(_state)
		{
		case PopupState.Showing:
			if(!_animation.IsPlaying)
			{
				SetPopupState(PopupState.Shown);
			}
			break;
		case PopupState.Hiding:
			if(!_animation.IsPlaying)
			{
				SetPopupState(PopupState.Hidden);
			}
			break;
		}
	}
	
	// Pop-Up Stuffs
	protected override void OnShow()
	{
		_animation.GotoAndPlay(SHOW_LABEL,false);
		SetPopupState(IsAnimated ? PopupState.Showing : PopupState.Shown);
	}
	
	protected override void OnHide ()
	{
		_animation.GotoAndPlay(HIDE_LABEL,false);
		SetPopupState(IsAnimated ? PopupState.Hiding : PopupState.Hidden);
	}
	
	public void GotoHidden()
	{
		_animation.GotoAndPlay(HIDDEN_LABEL,false);
		SetPopupState(PopupState.Hidden);
	}
	public void GotoShown()
	{
		_animation.GotoAndPlay(SHOWN_LABEL,false);
		SetPopupState(PopupState.Shown);
	}
	public void GotoHide(System.Action<F2UAdvancedAnimation> onHideCompleted = null)
	{
		_animation.GotoAndPlay(HIDE_LABEL,false);
		SetPopupState(PopupState.Hidden);
		// The callback runs at once, before the hide segment has played.
		if(onHideCompleted!=null) onHideCompleted(_animation as F2UAdvancedAnimation);
	}
	public void GotoShow()
	{
		_animation.GotoAndPlay(SHOW_LABEL,false);
		SetPopupState(PopupState.Shown);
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
		
	public enum PopupState
	{
		Hidden,
		Shown,
		Hiding,
		Showing
	}
}
