/*
 * The hover state tints the sprite, enlarges the button and activates it. Exit undoes all three.
 */
using UnityEngine;

public class F2UUIButtonRolloverState : F2UUIButtonState
{
	private Vector3 _initialScale;

	public F2UUIButtonRolloverState(F2UUIButton button) : base(button) {}

	public override void OnEnter()
	{
		base.OnEnter();

		_button.Sprite.Color = _button.RolloverColor;

		// get initial scale
		Vector3 scale = _button.transform.localScale;
		_initialScale = scale;
		// apply the scale
		scale.Scale(_button.RolloverScale);
		// The scale is multiplied component by component. For example, localScale (2, 2, 1) with
		// RolloverScale (1.1, 1.1, 1) gives (2.2, 2.2, 1). The scale saved on entry is restored on
		// exit.
		_button.transform.localScale = scale;

		_button.Activate();
	}

	public override void OnExit()
	{
		base.OnExit();

		// restore the scale
		_button.transform.localScale = _initialScale;

		_button.Deactivate();
	}

	public override bool GoToIdleState()
	{		
		return !_button.IsTouchOverHitArea(true);
	}
}
