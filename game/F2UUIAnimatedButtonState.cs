/*
 * Base for the button states; it keeps the owning button and supplies default transition checks
 * that subclasses override. A press starts when the button is activatable and any of these holds:
 * the shortcut key is held, Enter is pressed on the controller while the button is selected, or
 * the hit area is pressed with this component on top. Idle is allowed only when none of those
 * three inputs holds; here the hit area is tested without the top check. Rollover defaults to
 * false, and disabled follows IsDisabled.
 */
using UnityEngine;

public class F2UUIAnimatedButtonState: F2UFSMState
{
    protected F2UUIAnimatedButton _button;

    public F2UUIAnimatedButtonState(F2UUIAnimatedButton button)
    {
        _button = button;
    }

    public virtual bool GoToRolloverState()
    {
        return false;
    }

    public virtual bool GoToPressedState()
    {
        return _button.IsActivatable && (IsShortcutPressed() || IsControllerSelectButtonPressed() || _button.IsHitAreaPressed(true));
    }

    protected bool IsControllerSelectButtonPressed()
    {
        return _button.IsSelected && F2UInputManager.Instance.ControllerInput.IsButtonPressed(F2UControllerInput.ButtonType.Enter);
    }

    protected bool IsShortcutPressed()
    {
        return Input.GetKey(_button.ShortCut);
    }

    public virtual bool GoToIdleState()
    {
        return !IsShortcutPressed() && !IsControllerSelectButtonPressed() && !_button.IsHitAreaPressed(false);
    }

    public virtual bool GoToDisabledState()
    {
        return _button.IsDisabled;
    }
}
