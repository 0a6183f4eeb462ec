/*
 * The hyperlink's disabled state tints the text, if any, with the disabled text color. It goes
 * back to idle once the button is enabled again.
 */
using UnityEngine;

public class F2UUIHyperlinkButtonDisabledState : F2UUIHyperlinkButtonState
{
	public F2UUIHyperlinkButtonDisabledState(F2UUIHyperlinkButton hyperlinkButton)
		: base(hyperlinkButton)
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();

		if (_hyperlinkButton.Text != null)
		{
			_hyperlinkButton.Text.Color = _hyperlinkButton.DisableTextColor;
		}
	}

	public override bool GoToIdleState()
	{
		return !_hyperlinkButton.IsDisabled;
	}
}
