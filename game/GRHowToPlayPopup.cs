/*
 * Wires the how-to-play popup to its scene objects: after base initialization it looks up the
 * close, next and back buttons and the message and page-counter texts by child path under this
 * transform.
 */
using UnityEngine;

public class GRHowToPlayPopup : F2UUIAnimatedPopup
{
	public F2UUIBaseButton closeButton;

	public F2UUIBaseButton nextButton;

	public F2UUIBaseButton backButton;

	public F2UText messageText;

	public F2UText pagesText;

	protected override void Initialize()
	{
		base.Initialize();

		closeButton = F2UUIUtils.Find<F2UUIBaseButton>("popup/close_button", transform);
		nextButton = F2UUIUtils.Find<F2UUIBaseButton>("popup/next_button", transform);
		backButton = F2UUIUtils.Find<F2UUIBaseButton>("popup/back_button", transform);
		messageText = F2UUIUtils.Find<F2UText>("popup/main_text", transform);
		pagesText = F2UUIUtils.Find<F2UText>("popup/page_counter_text", transform);
	}
}
