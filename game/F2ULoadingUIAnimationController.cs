/*
 * Plays the loading overlay's fade-in or fade-out segment and reports when it has finished. A
 * GotoFade call stores the callback, jumps to the labelled segment and sets the state. Update
 * polls every frame, and once the animation stops during a fade it returns to Idle and invokes the
 * stored callback. Only one callback per direction is held, so a second call before the first fade
 * ends replaces the earlier callback.
 */
using UnityEngine;
using System;

public class F2ULoadingUIAnimationController : F2UUIComponent
{
	private const string FADE_IN_LABEL = "fade_in";
	private const string FADE_OUT_LABEL = "fade_out";
	
	private LoadingAnimationState _state = LoadingAnimationState.Idle;
	
	public Action<F2ULoadingUIAnimationController> OnFadeInComplete;
	public Action<F2ULoadingUIAnimationController> OnFadeOutComplete;
	
	public override bool IsSelectable { get { return false; } }
	public override bool BlockTouches { get { return false; } }
	
	protected override void Initialize ()
	{
		base.Initialize ();
		// The overlay's animations are made not pausable, so they keep playing while the scene
		// loader pauses the rest of the UI.
		F2UUIUtils.SetAllAnimationsIsPausableRecursively(_animation.transform,false);
		F2UUIUtils.SetUpdateHierarchyColorEnableRecursively(_animation.transform, true);
	}
	
	public void GotoFadeIn(Action<F2ULoadingUIAnimationController> onFadeInComplete)
	{
		OnFadeInComplete = onFadeInComplete;
		
		_animation.GotoAndPlay(FADE_IN_LABEL,false);
		_state = LoadingAnimationState.FadingIn;
	}
	
	public void GotoFadeOut(Action<F2ULoadingUIAnimationController> onFadeOutComplete)
	{
		OnFadeOutComplete = onFadeOutComplete;
		
		_animation.GotoAndPlay(FADE_OUT_LABEL,false);
		_state = LoadingAnimationState.FadingOut;
	}
		
	void Update ()
	{
		if(!_animation.IsPlaying)
		{
			switch(_state)
			{
			case LoadingAnimationState.FadingIn:
				// Idle is set before notifying, so a callback that starts the next fade keeps the
				// state it sets.
				_state = LoadingAnimationState.Idle;
				NotifyOnFadeInComplete();
				break;
			case LoadingAnimationState.FadingOut:
				_state = LoadingAnimationState.Idle;
				NotifyOnFadeOutComplete();
				break;
			}
		}
	}
	
	protected void NotifyOnFadeInComplete()
	{
		if(OnFadeInComplete!=null)
		{
			Action<F2ULoadingUIAnimationController> onFadeInComplete = OnFadeInComplete;
			// Cleared before the call, so each callback fires only once and may start the next fade
			// with its own callback.
			OnFadeInComplete = null;
			onFadeInComplete(this);
		}
	}
	protected void NotifyOnFadeOutComplete()
	{
		if(OnFadeOutComplete!=null)
		{
			Action<F2ULoadingUIAnimationController> onFadeOutComplete = OnFadeOutComplete;
			OnFadeOutComplete = null;
			onFadeOutComplete(this);
		}
	}
	
	enum LoadingAnimationState
	{
		Idle,
		FadingIn,
		FadingOut,
	}
}
