/*
 * The hover state applies the rollover text color and activates the link. It returns to idle once
 * the touch position no longer hits the text, and deactivates on exit.
 */
using UnityEngine;

public class F2UUIHyperlinkButtonRolloverState : F2UUIHyperlinkButtonState
{
	public F2UUIHyperlinkButtonRolloverState(F2UUIHyperlinkButton hyperlinkButton)
		: base(hyperlinkButton)
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();

		_hyperlinkButton.Text.Color = _hyperlinkButton.RolloverTextColor;

		_hyperlinkButton.Activate();
	}

	public override void OnExit()
	{
		base.OnExit();

		_hyperlinkButton.Deactivate();
	}

	public override bool GoToIdleState()
	{		
		return !_hyperlinkButton.Text.HitTest(F2UUIUtils.GetWorldTouchPosition());
	}
}
