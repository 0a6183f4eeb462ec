/*
 * The resting state shows the visited text color once the link has been opened. Otherwise it shows
 * the text color captured at construction during InitializeFSM.
 */
using UnityEngine;

public class F2UUIHyperlinkButtonIdleState : F2UUIHyperlinkButtonState
{
	private Color _releasedColor;
	private Color _releasedTextColor;

	public F2UUIHyperlinkButtonIdleState(F2UUIHyperlinkButton hyperlinkButton)
		: base(hyperlinkButton)
	{
		if (hyperlinkButton.Text)
		{
			_releasedTextColor = hyperlinkButton.Text.Color;
		}
	}
	
	// overrides

	public override void OnEnter()
	{
		base.OnEnter();

		if(_hyperlinkButton.Text != null)
		{
			if(_hyperlinkButton.IsVisited)
			{
				_hyperlinkButton.Text.Color = _hyperlinkButton.VisitedTextColor;
			}
			else
			{
				_hyperlinkButton.Text.Color = _releasedTextColor;
			}
		}
	}
}
