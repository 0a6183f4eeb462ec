/*
 * The held state records whether the shortcut key started the press, activates the button and
 * applies the pressed text color. The click completes when the shortcut is released. For touch, it
 * completes when the screen is no longer pressed and the touch position still hits the text.
 */
using UnityEngine;

public class F2UUIHyperlinkButtonPressedState : F2UUIHyperlinkButtonState
{
	private bool _isShortcut;
	
	public F2UUIHyperlinkButtonPressedState(F2UUIHyperlinkButton hyperlinkButton)
		: base(hyperlinkButton)
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();

		_isShortcut = Input.GetKey(_hyperlinkButton.ShortCut);

		_hyperlinkButton.Activate();

		if (_hyperlinkButton.Text != null)
		{
			_hyperlinkButton.Text.Color = _hyperlinkButton.PressedTextColor;
		}
	}
	
	public override void OnExit()
	{
		base.OnExit();

		_hyperlinkButton.Deactivate();
	}

	public bool GoToNotifyEventState()
	{
		if ( _hyperlinkButton.ThrowEventOnPress )
		{
			return true;
		}

		if ( _isShortcut )
		{
			return !Input.GetKey(_hyperlinkButton.ShortCut);
		}

		return !F2UUIUtils.IsScreenTouchPressed() && _hyperlinkButton.Text.HitTest(F2UUIUtils.GetWorldTouchPosition());
	}
	
	public override bool GoToRolloverState()
	{
		return !_isShortcut && base.GoToRolloverState();
	}

	public override bool GoToIdleState()
	{
		// IsActive being false ends the press at once. A shortcut press ends only on key release
		// or when the button is disabled.
		return !_hyperlinkButton.IsActive || (!_isShortcut && base.GoToIdleState());
	}
}
