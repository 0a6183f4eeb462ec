/// <summary>
/// Plays the disabled label when entered and leaves only for idle, once the button's IsDisabled
/// turns false.
/// </summary>
public class F2UUIAnimatedButtonDisabledState: F2UUIAnimatedButtonState
{
    public F2UUIAnimatedButtonDisabledState(F2UUIAnimatedButton button)
        : base(button)
    {

    }

    public override void OnEnter()
    {
        base.OnEnter();
        _button.Animation.GotoAndPlay(F2UUIAnimatedButton.DISABLED_LABEL_NAME);
    }

    public override bool GoToIdleState()
    {
        return !_button.IsDisabled;
    }
}
