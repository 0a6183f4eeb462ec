/*
 * The resting state restores the sprite and text colors captured when it was built in
 * InitializeFSM, before any other state had tinted them.
 */
using UnityEngine;

public class F2UUIButtonIdleState : F2UUIButtonState
{
	private Color _releasedColor;
	private Color _releasedTextColor;

	public F2UUIButtonIdleState(F2UUIButton button)
		: base(button)
	{
		_releasedColor = button.Sprite.Color;
		if (button.Text)
		{
			_releasedTextColor = button.Text.Color;
		}
	}

	// overrides

	public override void OnEnter()
	{
		base.OnEnter();

		_button.Sprite.Color = _releasedColor;

		if (_button.Text && _button.EnableTextTransformations)
		{
			_button.Text.Color = _releasedTextColor;
		}
	}
}
