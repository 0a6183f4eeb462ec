/*
 * A reusable two-button popup: Initialize looks up the cancel and accept buttons and the title and
 * message texts by child path, and UpdatePopup then fills them with the caller's click handlers
 * and strings.
 */
using System;
using UnityEngine;

public class GRMessagePopup : F2UUIAnimatedPopup
{
	private F2UUIBaseButton _cancelButton;

	private F2UUIBaseButton _acceptButton;

	private F2UText _titleText;

	private F2UText _messageText;

	protected override void Initialize()
	{
		base.Initialize();

		_cancelButton = F2UUIUtils.Find<F2UUIBaseButton>("popup/cancel_button", transform);
		_acceptButton = F2UUIUtils.Find<F2UUIBaseButton>("popup/accept_button", transform);
		_titleText = F2UUIUtils.Find<F2UText>("popup/confirmation_title", transform);
		_messageText = F2UUIUtils.Find<F2UText>("popup/confirmation_text", transform);
	}

	/// <summary>
	/// Must run after Initialize, since it writes through the references cached there; closeText
	/// labels the cancel button.
	/// </summary>
	public void UpdatePopup(Action<F2UUIBaseButton> onAcceptButtonClick, Action<F2UUIBaseButton> onCloseButtonClick, string acceptText, string closeText, string titleText, string messageText)
	{
		_acceptButton.OnClick = onAcceptButtonClick;
		_cancelButton.OnClick = onCloseButtonClick;

		_acceptButton.Text.Text = acceptText;
		_cancelButton.Text.Text = closeText;

		_titleText.Text = titleText;
		_messageText.Text = messageText;
	}
}
