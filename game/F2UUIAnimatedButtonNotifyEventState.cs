/// <summary>
/// Entered from pressed; it activates the button, plays the up label, and fires NotifyEvent exactly
/// once per visit. The event fires on entry unless WaitForAnimation is set and ThrowEventOnPress is
/// not; in that case it fires in OnExit, after deactivation. Moving to rollover or idle waits until
/// the animation stops playing, so the up label finishes first. Moving to disabled does not wait.
/// </summary>
public class F2UUIAnimatedButtonNotifyEventState : F2UUIAnimatedButtonState
{
    private bool _isEventThrownOnEnter = false;

    public F2UUIAnimatedButtonNotifyEventState(F2UUIAnimatedButton button) : base(button)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _button.Activate();
        _button.Animation.GotoAndPlay(F2UUIAnimatedButton.UP_LABEL_NAME);

        _isEventThrownOnEnter = !_button.WaitForAnimation || _button.ThrowEventOnPress;

        if (_isEventThrownOnEnter)
        {
            _button.NotifyEvent();
        }
    }

    public override void OnExecute()
    {
        base.OnExecute();
    }

    public override void OnExit()
    {
        base.OnExit();
        _button.Deactivate();

        if (_isEventThrownOnEnter == false)
        {
            _button.NotifyEvent();
        }
    }

    public override bool GoToRolloverState()
    {
        return !_button.Animation.IsPlaying && base.GoToRolloverState();
    }

    public override bool GoToIdleState()
    {
        return !_button.Animation.IsPlaying && base.GoToIdleState();
    }
}
