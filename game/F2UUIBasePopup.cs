/*
 * Base popup that pauses the rest of the game while it is open. Show stores a one-shot hidden
 * callback, pauses sound, animations and UI, then calls OnShow. Hide restores the selection saved
 * by SelectComponent, resumes, then calls OnHide. Subclasses override OnShow and OnHide and call
 * NotifyShown or NotifyHidden when their transition ends; the base versions notify at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class F2UUIBasePopup : F2UUIComponent
{
	public System.Action<F2UUIBasePopup> OnPopupShown;
	public System.Action<F2UUIBasePopup> OnPopupHidden;
	protected System.Action<F2UUIBasePopup> _onPopupHidden;
	
	protected IF2UUISelectable _previousSelectedComponent;
	
	public override bool BlockTouches { get { return false; } }
	public override bool IsSelectable { get { return false; } }
	
	protected override void Initialize ()
	{
		base.Initialize ();
		// The popup's own animations and components are exempt from pausing, so they keep running
		// after Show pauses everything else.
		F2UUIUtils.SetAllAnimationsIsPausableRecursively(transform,false);
		F2UUIUtils.SetAllComponentsIsPausableRecursively(transform, false);
		F2UUIUtils.SetUpdateHierarchyColorEnableRecursively(transform, true);
	}
	
	protected virtual void NotifyShown()
	{
		if(OnPopupShown!=null)
		{
			OnPopupShown(this);
		}
	}
	
	protected virtual void NotifyHidden()
	{
		if(OnPopupHidden!=null)
		{
			OnPopupHidden(this);
		}
		if(_onPopupHidden!=null)
		{
			_onPopupHidden(this);
			// Cleared after the call, so the callback passed to Show fires for one hide only,
			// while OnPopupHidden fires on every hide.
			_onPopupHidden = null;
		}
	}
	
	public virtual void Show(System.Action<F2UUIBasePopup> onPopupHidden = null)
	{
		_onPopupHidden = onPopupHidden;
		Pause();
		OnShow();
	}
	
	protected virtual void SelectComponent(IF2UUISelectable selectableComponent)
	{
		// The selection held before the popup took focus is saved so Hide can hand it back.
		_previousSelectedComponent = F2UUISelectionManager.Instance.SelectedComponent;
		F2UUISelectionManager.Instance.SelectComponent(selectableComponent,true);
	}
	
	public virtual void Hide()
	{
		F2UUISelectionManager.Instance.SelectComponent(_previousSelectedComponent,true);
		Resume();
		OnHide();
	}
	
	protected virtual void OnShow()
	{
		NotifyShown();
	}
	
	protected virtual void OnHide()
	{
		NotifyHidden();
	}
	
	protected virtual void Pause()
	{
		if(F2USoundManager.Instance)
		{
			F2USoundManager.Instance.PauseAllPlayingChannels();
		}
		if(F2UAnimationManager.Instance)
		{
			F2UAnimationManager.Instance.PauseAll();
		}
		F2UUIPauseManager.Instance.PauseAll();
	}
	
	protected virtual void Resume()
	{
		if(F2USoundManager.Instance)
		{
			F2USoundManager.Instance.ResumeAllChannels();
		}
		if(F2UAnimationManager.Instance)
		{
			F2UAnimationManager.Instance.ResumeAll();
		}
		if(F2UUIManager.Instance!=null)
		{
			F2UUIPauseManager.Instance.ResumeAll();
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
	}
	
	protected override void Uninitialize ()
	{
		base.Uninitialize ();
	}
}
