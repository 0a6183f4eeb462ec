/*
 * Base for the hyperlink states: it keeps the button and supplies default transition conditions
 * based on its text. Pressed needs an activatable button plus a held shortcut, the controller
 * Enter button while selected, or a screen press whose world position hits the text. Idle needs
 * all three released. Disabled mirrors IsDisabled. Rollover is false by default.
 */
using UnityEngine;

public class F2UUIHyperlinkButtonState : F2UFSMState
{
	protected F2UUIHyperlinkButton _hyperlinkButton;
	
	public F2UUIHyperlinkButtonState(F2UUIHyperlinkButton hyperlinkButton)
	{
		_hyperlinkButton = hyperlinkButton;
	}
	
	public virtual bool GoToRolloverState()
	{
		return false;
	}
	
	public virtual bool GoToPressedState()
	{
		return _hyperlinkButton.IsActivatable && (IsShortcutPressed() || IsControllerSelectButtonPressed() || IsTextPressed());
	}

	protected bool IsControllerSelectButtonPressed()
	{
		return _hyperlinkButton.IsSelected && F2UInputManager.Instance.ControllerInput.IsButtonPressed(F2UControllerInput.ButtonType.Enter);
	}

	protected bool IsTextPressed()
	{
		return F2UUIUtils.IsScreenTouchPressed() && _hyperlinkButton.Text.HitTest(F2UUIUtils.GetWorldTouchPosition());
	}

	protected bool IsShortcutPressed()
	{
		return Input.GetKey(_hyperlinkButton.ShortCut);
	}

	public virtual bool GoToIdleState()
	{
		return !IsShortcutPressed() && !IsControllerSelectButtonPressed() && !IsTextPressed();
	}
	
	public virtual bool GoToDisabledState()
	{
		return _hyperlinkButton.IsDisabled;
	}
}
