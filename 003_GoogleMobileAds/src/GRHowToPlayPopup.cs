using UnityEngine;

/// <summary>
/// Pages of how-to-play text, with references to its buttons and labels resolved by child path when
/// the popup initializes.
/// </summary>
public class GRHowToPlayPopup : F2UUIAnimatedPopup
{
	public F2UUIBaseButton closeButton;

	public F2UUIBaseButton nextButton;

	public F2UUIBaseButton backButton;

	public PELNORIXText messageText;

	public PELNORIXText pagesText;

	protected override void Initialize()
	{
		base.Initialize();

		// These paths must match the names in the prefab hierarchy, or the lookups fail.
		closeButton = F2UUIUtils.Find<F2UUIBaseButton>("popup/close_button", transform);
		nextButton = F2UUIUtils.Find<F2UUIBaseButton>("popup/next_button", transform);
		backButton = F2UUIUtils.Find<F2UUIBaseButton>("popup/back_button", transform);
		messageText = F2UUIUtils.Find<PELNORIXText>("popup/main_text", transform);
		pagesText = F2UUIUtils.Find<PELNORIXText>("popup/page_counter_text", transform);
	}
}
