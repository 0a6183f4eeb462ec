/*
 * The held state records whether the press came from the shortcut key or from the controller Enter
 * button. It then activates the button and applies the pressed colors. The click completes when
 * that same input is released, or, for touch, when the hit area reports a release over it.
 */
using UnityEngine;

public class F2UUIButtonPressedState : F2UUIButtonState
{
	private bool _isShortcut;
	private bool _isControllerInput;

	public F2UUIButtonPressedState(F2UUIButton button)
		: base(button)
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();

		_isShortcut = Input.GetKey(_button.ShortCut);
		_isControllerInput = IsControllerSelectButtonPressed();

		_button.Activate();

		_button.Sprite.Color = _button.PressedColor;

		if (_button.Text && _button.EnableTextTransformations)
		{
			_button.Text.Color = _button.PressedTextColor;
		}
	}

	public override void OnExit()
	{
		base.OnExit();

		_button.Deactivate();
	}

	public bool GoToNotifyEventState()
	{
		if (_button.ThrowEventOnPress)
		{
			return true;
		}

		if (_isShortcut)
		{
			return !IsShortcutPressed();
		}

		if ( _isControllerInput )
		{
			return !IsControllerSelectButtonPressed();
		}

		return _button.IsTouchReleasedOverHitArea();
	}

	public override bool GoToRolloverState()
	{
		return !_isShortcut && base.GoToRolloverState();
	}

	public override bool GoToIdleState()
	{
		// IsActive being false ends the press whatever the input. A shortcut press never passes
		// the base rollover or idle checks, so only releasing the key or disabling ends it.
		return !_button.IsActive || (!_isShortcut && base.GoToIdleState());
	}
}
