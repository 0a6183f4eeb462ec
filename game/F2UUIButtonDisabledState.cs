/*
 * The disabled state tints the sprite, and the text when text transformations are on, with the
 * disabled colors. It returns to idle once the button is no longer disabled.
 */
using UnityEngine;

public class F2UUIButtonDisabledState : F2UUIButtonState
{
	public F2UUIButtonDisabledState(F2UUIButton button)
		: base(button)
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();

		_button.Sprite.Color = _button.DisableColor;

		if (_button.Text && _button.EnableTextTransformations)
		{
			_button.Text.Color = _button.DisableTextColor;
		}
	}

	public override bool GoToIdleState()
	{
		return !_button.IsDisabled;
	}
}
