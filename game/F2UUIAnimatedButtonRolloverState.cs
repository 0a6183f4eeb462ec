/// <summary>
/// Hover state: it plays the over label and activates the button on entry, and deactivates it on
/// exit. It returns to idle when the touch leaves the hit area or another component is on top at
/// that point.
/// </summary>
public class F2UUIAnimatedButtonRolloverState : F2UUIAnimatedButtonState
{
    public F2UUIAnimatedButtonRolloverState(F2UUIAnimatedButton button) : base(button)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _button.Animation.GotoAndPlay(F2UUIAnimatedButton.OVER_LABEL_NAME);
        _button.Activate();
    }

    public override void OnExit()
    {
        base.OnExit();
        _button.Deactivate();
    }

    public override bool GoToIdleState()
    {
        return !_button.IsTouchOverHitArea(true);
    }
}
