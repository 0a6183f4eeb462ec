/// <summary>
/// Held-down state; on entry it records whether the shortcut key or the controller select button
/// caused the press, then activates the button and plays the down label. That source decides when
/// the press completes. With ThrowEventOnPress it completes at once. Otherwise it completes when
/// the shortcut key or controller button is released, or when a touch is released over the hit
/// area. The shortcut check takes priority over the controller check. During a shortcut press the
/// rollover and input-based idle checks are suppressed, but losing the active slot always returns
/// to idle.
/// </summary>
public class F2UUIAnimatedButtonPressedState : F2UUIAnimatedButtonState
{
    private bool _isShortcut = false;
    private bool _isControllerInput = false;

    public F2UUIAnimatedButtonPressedState(F2UUIAnimatedButton button)
        : base(button)
    {

    }

    public override void OnEnter()
    {
        base.OnEnter();
        _isShortcut = IsShortcutPressed();
        _isControllerInput = IsControllerSelectButtonPressed();
        _button.Activate();
        _button.Animation.GotoAndPlay(F2UUIAnimatedButton.DOWN_LABEL_NAME);
    }

    public override void OnExit()
    {
        base.OnExit();
        _button.Deactivate();
    }

    public bool GoToNotifyEventState()
    {
        if (_button.ThrowEventOnPress)
        {
            return true;
        }

        if (_isShortcut)
        {
            return !IsShortcutPressed();
        }
        else if (_isControllerInput)
        {
            return !IsControllerSelectButtonPressed();
        }
        else
        {
            return _button.IsTouchReleasedOverHitArea();
        }
    }

    public override bool GoToRolloverState()
    {
        return !_isShortcut && base.GoToRolloverState();
    }

    public override bool GoToIdleState()
    {
        return !_button.IsActive || (!_isShortcut && base.GoToIdleState());
    }
}
